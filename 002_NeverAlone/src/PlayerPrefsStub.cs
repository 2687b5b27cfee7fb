/*
 * An in-memory key-value store exposing PlayerPrefs-style static methods. Each call resolves the
 * single instance through Game.Acquire and reaches the dictionary through GetDB, which creates it
 * on first use. Values live only as long as that instance, since Save writes nothing anywhere.
 */
using System.Collections.Generic;

/**
 * Like PlayerPrefs, except it's actually persistent hashtable.
 */
public class PlayerPrefsStub : GameSystem
{
    private Dictionary<string, Variable> m_db;

    private Dictionary<string, Variable> GetDB()
    {
        // Created on first access, so every static method works on a fresh instance.
        if(m_db == null)
            m_db = new Dictionary<string, Variable>();

        return m_db;
    }

    public static void DeleteAll()
    {
        PlayerPrefsStub ps = Game.Acquire<PlayerPrefsStub>();
        ps.GetDB().Clear();
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefsStub ps = Game.Acquire<PlayerPrefsStub>();
        ps.GetDB().Remove(key);
    }

    public static float GetFloat(string key, float defaultValue = 0.0f)
    {
        PlayerPrefsStub ps = Game.Acquire<PlayerPrefsStub>();
        Variable v;
        // A missing key returns defaultValue, and nothing is added to the store.
        if(ps.GetDB().TryGetValue(key, out v))
            return v.Float;
        
        return defaultValue;
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        PlayerPrefsStub ps = Game.Acquire<PlayerPrefsStub>();
        Variable v;
        if(ps.GetDB().TryGetValue(key, out v))
            return v.Integer;
        
        return defaultValue;
    }

    public static string GetString(string key,string defaultValue = "")
    {
        PlayerPrefsStub ps = Game.Acquire<PlayerPrefsStub>();
        Variable v;
        if(ps.GetDB().TryGetValue(key, out v))
            return v.String;
        
        return defaultValue;
    }

    public static bool HasKey(string key)
    {
        PlayerPrefsStub ps = Game.Acquire<PlayerPrefsStub>();
        return ps.GetDB().ContainsKey(key);
    }

    public static void Save()
    {

    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefsStub ps = Game.Acquire<PlayerPrefsStub>();
        Variable v;
        // An existing key is updated through Set on its stored Variable. A new key gets a Variable
        // built by NewFloat with false as the second argument.
        if(ps.GetDB().TryGetValue(key, out v))
            v.Set(value);
        else
            ps.GetDB()[key] = Variable.NewFloat(value, false);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefsStub ps = Game.Acquire<PlayerPrefsStub>();
        Variable v;
        if(ps.GetDB().TryGetValue(key, out v))
            v.Set(value);
        else
            ps.GetDB()[key] = Variable.NewInt(value, false);
    }

    public static void SetString(string key,string value)
    {
        // A null value is ignored, leaving any earlier value for the key in place, so a stored
        // string is never null.
        if(value == null)
            return;

        PlayerPrefsStub ps = Game.Acquire<PlayerPrefsStub>();
        Variable v;
        if(ps.GetDB().TryGetValue(key, out v))
            v.Set(value);
        else
            ps.GetDB()[key] = Variable.NewString(value, false);
    }
}
