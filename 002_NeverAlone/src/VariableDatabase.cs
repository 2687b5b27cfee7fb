// VariableDatabase.cs
// Stores game state information in a variable/key paradigm.

using System;
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;

using Object = UnityEngine.Object;

/// <summary>
/// Keeps named game variables in two ordered tables. m_dictionary is the committed state, the one
/// that is loaded and saved; m_dictionaryUncommitted is the working copy that play-mode reads and
/// writes use. Init loads from disk and copies committed into working; Commit copies working into
/// committed, and RevertUncommitted copies the other way. Each copy makes new Variable instances,
/// so the tables never share them. Changes made through the setters raise VariableChanged after a
/// breakpoint check.
/// </summary>
public class VariableDatabase : GameSystem
{
    public delegate void VariableChangeHandler( VarChangedEvent args );

    /// <summary>
    /// Invoked synchronously by OnVarChanged, so handlers run before the setter returns and the
    /// variable already holds its new value.
    /// </summary>
    public VariableChangeHandler    VariableChanged;

    // To persist changes, call Commit() (to store current state and persist in change revert calls)
    // call Save() to write out to disk

	private bool 		            m_loading;

    /// <summary>
    /// Committed table: Load fills it, Save writes it, and RevertUncommitted restores from it.
    /// OrderedDictionary keeps insertion order, which ToJSON and GetKeys follow.
    /// </summary>
    private OrderedDictionary   m_dictionary = new OrderedDictionary(); 
    private OrderedDictionary   m_dictionaryUncommitted = new OrderedDictionary(); 

    private bool                            m_debugLog = true;

    /// <summary>
    /// Keys whose changes call DebugTools.Break. Because it is a HashSet, adding a name twice has
    /// no effect.
    /// </summary>
    private HashSet< string >               m_breakpoints = new HashSet< string >();


	/// <summary>
	/// Calls Init, so constructing the database reads the variable file immediately.
	/// </summary>
	public VariableDatabase()
	{
        if (Logging.logDebug) {
            DebugLog( "[VARDB] - [VariableDB] CTOR " );
        }

		Init();
	}

    private void DebugLog(string str)
    {
        if (!m_debugLog) {
            return;
        }
        if (UnityEngine.Application.isPlaying && Logging.logWarnings ) {
        }
    }


    /// <summary>
    /// Selects the working table in play mode, except while Load runs, so loaded values land in the
    /// committed table. In edit mode every read and write goes to the committed table directly.
    /// </summary>
    private bool UseUncommittedDictionary()
    {
        return UnityEngine.Application.isPlaying && !m_loading;
    }


    private OrderedDictionary GetDictionary()
    {
        if (UseUncommittedDictionary()) {
            return m_dictionaryUncommitted;
        }
        return m_dictionary;
    }


    /// <summary>
    /// Load must come first, so that RevertUncommitted copies the freshly loaded values into the
    /// working table.
    /// </summary>
    public void Init()
    {
        Load();
        RevertUncommitted();
    }


    /// <summary>
    /// Empties both tables; no change events are raised.
    /// </summary>
    public void Clear()
    {
        if (Logging.logDebug) {
            DebugLog("[VariableDB] Clear");
        }
        m_dictionary.Clear();
        m_dictionaryUncommitted.Clear();
    }


    /// <summary>
    /// Reports which table is active and the sizes as (committed:uncommitted).
    /// </summary>
    public void GetInfo ( out string info )
    {
        info = string.Concat( "VarDB is using the ", UseUncommittedDictionary() ? "Uncommitted Dictionary" : "Dictionary", ". (", m_dictionary.Count, ":", m_dictionaryUncommitted.Count, ")");
    }


    /// <summary>
    /// Replaces the committed table wholesale with copies of the working one, so any committed key
    /// absent from the working table is dropped.
    /// </summary>
    public void Commit()
    {
        if (Logging.logDebug) {
            DebugLog("[VariableDB] Commit");
        }
        m_dictionary.Clear();

        foreach (DictionaryEntry entry in m_dictionaryUncommitted)
        {
            m_dictionary.Add(entry.Key, new Variable(entry.Value as Variable));
        }
    }


    /// <summary>
    /// Copies only one key, and does nothing when the working table lacks it. A fresh Variable is
    /// stored, so later working edits leave the committed value alone.
    /// </summary>
    public void Commit( string key )
    {
        if (Logging.logDebug) {
            DebugLog("[VariableDB] Commit");
        }

        if (!m_dictionaryUncommitted.Contains(key)) {
            return;
        }

        Variable var = new Variable(m_dictionaryUncommitted[key] as Variable);
        if (m_dictionary.Contains(key)) {
            m_dictionary[ key ] = var;
        } else {
            m_dictionary.Add(key, var);
        }
    }


    /// <summary>
    /// Discards every uncommitted change by rebuilding the working table from copies of the
    /// committed one.
    /// </summary>
    public void RevertUncommitted()
    {
        if (Logging.logDebug) {
            DebugLog("[VariableDB] Revert Uncommitted.");
        }

        m_dictionaryUncommitted.Clear();

        foreach (DictionaryEntry entry in m_dictionary )
        {
            m_dictionaryUncommitted.Add(entry.Key, new Variable(entry.Value as Variable));
        }
    }


    /// <summary>
    /// m_loading routes the FromJSON setters into the committed table and silences breakpoints
    /// during the load; change events still fire. When the file text is empty, the existing
    /// contents are kept rather than cleared.
    /// </summary>
    public void Load()
    {
        if (Logging.logDebug) {
            DebugLog("[VariableDB] Load.");
        }

		m_loading = true;

        string info = FileSystem.LoadResourceText( FilePaths.VariableDBPath );

        if(info.Length > 0){
            Clear();
            FromJSON(info);
        }

		m_loading = false;
    }


    /// <summary>
    /// Writes ToJSON's text, which covers only committed edit-time variables, creating or
    /// overwriting the file at VariableDBPath.
    /// </summary>
    public void Save()
    {
        string info = ToJSON();

        using ( StreamWriter writer = new StreamWriter(FilePaths.VariableDBPath)) {
            writer.Write(info);
        }

    }


    /// <summary>
    /// Counts whichever table GetDictionary selects, so the value can differ between edit mode and
    /// play mode.
    /// </summary>
    public int Count
    {
        get {
            return GetDictionary().Count;
        }
        set { }
    }


    /// <summary>
    /// Checks the breakpoint before notifying listeners, so the break happens after the variable
    /// has changed but before any handler runs.
    /// </summary>
    private void OnVarChanged( VarChangedEvent evt )
    {
        if (CheckBreakpoint(evt.key)) {
            DebugTools.Break(" breakpoint hit for variable " + evt.key );
        }

        // Fire a message if anything cares about the change...
        if ( VariableChanged != null ) 
            VariableChanged( evt );
    }

    /// <summary>
    /// The event's type and old value come from the variable's type before the change. For example,
    /// SetInt on a String variable "abc" yields an event of type String with oldStringVal "abc" and
    /// newIntVal set.
    /// </summary>
    private VarChangedEvent NewChangedEventFrom ( string key, Variable v )
    {
        VarChangedEvent evt = new VarChangedEvent( key, v.Type );

        switch (v.Type) {
            case VarType.String :
                evt.oldStringVal = v.String;
                return evt;
            case VarType.Integer:
                evt.oldIntVal = v.Integer;
                return evt;
            case VarType.Float:
                evt.oldFloatVal = v.Float;
                return evt;
        }
        return evt;
    }

    /// <summary>
    /// A new key becomes a String variable. editmode applies only at creation, so existing
    /// variables keep their edit-time flag. For an existing key the variable's type wins: an
    /// Integer or Float parses val and ignores text that fails to parse, raising no event, so
    /// Set("hp","x") leaves an Integer hp unchanged.
    /// </summary>
    public void Set( string key, string val, bool editmode = false )
    {
        Variable var;
        OrderedDictionary dict = GetDictionary();

        if (!dict.Contains(key)) {
            var = Variable.NewString(val, editmode);
            dict[key] = var;

            VarChangedEvent evt = new VarChangedEvent(key, VarType.String);
            evt.newStringVal = val;
            OnVarChanged(evt);

            if (Logging.logDebug) {
                DebugLog("[VariableDB] - New Var: " + key + "='" + val + "' [STRING]");
            }
            return;
        }

        var = dict[ key ] as Variable;

        if ( var.Type == VarType.String && var.String == val) { // no sense in updating the entry.
            return;
        }

        VarChangedEvent evtChanged = NewChangedEventFrom( key, var );

        // Each branch returns early without an event when the parsed value equals the stored one.
        // The default branch covers String and Invalid variables.
        switch( var.Type ) {
            case VarType.Integer :
                if(Logging.logWarnings){ }
                int valInt;
                if (!int.TryParse(val, out valInt)) {
                    if(Logging.logWarnings){ }
                    return;
                }

                if ( var.Integer == valInt ) { // no sense in updating the entry
                    return;
                }

                var.Set(valInt);

                evtChanged.newIntVal = valInt;

                OnVarChanged( evtChanged );
                break;
            case VarType.Float :
                if (Logging.logWarnings) { }
                float valFloat;
                if (!float.TryParse(val, out valFloat)) {
                    if (Logging.logWarnings) { }
                    return;
                }

                if (var.Float == valFloat) { // no sense in updating the entry
                    return;
                }

                var.Set(valFloat);
                evtChanged.newFloatVal = valFloat;

                OnVarChanged(evtChanged);
                break;
            default:
                if (var.String == val) {
                    return;
                }
                var.Set(val);

                evtChanged.newStringVal = val;
                OnVarChanged( evtChanged );
                break;
        }
    }

    /// <summary>
    /// Unlike Set, this always stores an int, switching the variable to Integer if it held a float
    /// or string. Only an Integer with the same value is skipped, so a Float 3.0 given SetInt(3)
    /// still fires an event.
    /// </summary>
    public void SetInt( string key, int val, bool editmode = false )
    {
        Variable var;
        OrderedDictionary dict = GetDictionary();

        if (!dict.Contains(key)) {
            var = Variable.NewInt(val, editmode);
            dict[key] = var;

            VarChangedEvent evt = new VarChangedEvent(key, VarType.Integer);
            evt.newIntVal = val;
            OnVarChanged(evt);

            if (Logging.logDebug) {
                DebugLog("[VariableDB] - New Var: " + key + "='" + val + "' [INT]");
            }
            return;
        }

        var = dict[ key ] as Variable;

        if ( var.Type == VarType.Integer && var.Integer == val) { // no sense in updating since previous is the same
            return;
        }


        VarChangedEvent evtChanged = NewChangedEventFrom( key, var );
        evtChanged.newIntVal = val;

        var.Set(val);

        OnVarChanged( evtChanged );
    }


    /// <summary>
    /// Same rules as SetInt, applied to floats; the equality check is exact, with no tolerance.
    /// </summary>
    public void SetFloat( string key, float val, bool editmode = false )
    {
        Variable var;
        OrderedDictionary dict = GetDictionary();

        if (!dict.Contains(key)) {
            var = Variable.NewFloat(val, editmode);
            dict[key] = var;

            VarChangedEvent evt = new VarChangedEvent(key, VarType.Float);
            evt.newFloatVal = val;
            OnVarChanged(evt);

            if (Logging.logDebug) {
                DebugLog("[VariableDB] - New Var: " + key + "='" + val + "' [FLOAT]");
            }
            return;
        }

        var = dict[ key ] as Variable;

        if ( var.Type == VarType.Float && var.Float == val) {
            return;
        }

        VarChangedEvent evtChanged = NewChangedEventFrom( key, var );
        evtChanged.newFloatVal = val;

        var.Set(val);

        OnVarChanged( evtChanged );
    }


    /// <summary>
    /// Keys come out in insertion order, and the return value equals keys.Length.
    /// </summary>
    public int GetKeys(out string[] keys)
    {
        keys = new string[GetDictionary().Count];
        GetDictionary().Keys.CopyTo(keys, 0);
        return GetDictionary().Count;
    }


    /// <summary>
    /// Returns the live Variable rather than a copy, so changing it directly raises no change
    /// event. OrderedDictionary gives null for an unknown key.
    /// </summary>
    public Variable GetVariable(string key)
    {
        Variable var = GetDictionary()[ key ] as Variable;
        return var;
    }

    /// <summary>
    /// Returns the variable's type, or Invalid when the key is absent from the active table.
    /// </summary>
    public VarType GetType( string key )
    {
        if (!Exists(key)) {
            return VarType.Invalid;
        }

        Variable var = GetDictionary()[ key ] as Variable;

        return var.Type;
    }


    /// <summary>
    /// Numeric variables are converted to text through Variable.String. Absent keys and null
    /// strings give "".
    /// </summary>
    public string GetStringValue(string key)
    {
        if (!Exists(key)) {
            return string.Empty;
        }

        Variable var = GetDictionary()[key] as Variable;
        string outVal = var.String;

        if (!string.IsNullOrEmpty(outVal)) {
            return outVal;
        }

        return string.Empty;
    }


    /// <summary>
    /// Only an Integer variable yields its value; a Float variable gives 0, not a truncated number.
    /// The assert fires only when the key maps to null.
    /// </summary>
    public int GetIntValue(string key)
    {
        if (!Exists(key)) {
            return 0;
        }

        Variable var = GetDictionary()[key] as Variable;

        if (var != null && var.Type == VarType.Integer) {
            return var.Integer;
        }

        DebugTools.Assert(!(var == null), "VariableDB key: " + key + " exists in the DB but the Variable is null.");

        return 0;
    }


    /// <summary>
    /// Mirrors GetIntValue: only a Float variable gives its value, and an Integer gives 0.0f.
    /// </summary>
    public float GetFloatValue( string key )
    {
        if (!Exists(key)) { 
            return 0.0f;
        }

        Variable var = GetDictionary()[key] as Variable;

        if (var != null && var.Type == VarType.Float) {
            return var.Float;
        }

        DebugTools.Assert(!(var == null), "VariableDB key: " + key + " exists in the DB but the Variable is null.");

        return 0.0f;
    }


    public bool Exists( string key )
    {
        return GetDictionary().Contains(key);
    }


    /// <summary>
    /// A missing key is created with delta as its value, so DecrementInt by 2 on a missing "coins"
    /// gives -2. An existing Integer gets delta added, so 5 plus 3 gives 8. Variables of other
    /// types are left alone and raise no event. In C#'s default unchecked context, overflow wraps.
    /// </summary>
    public void IncrementInt( string key, int delta = 1)
    {
        if (!Exists(key)) {
            SetInt(key, delta);
            return;
        }

        Variable var = GetDictionary()[ key ] as Variable;

        if (var.Type == VarType.Integer) {
            VarChangedEvent evt = NewChangedEventFrom(key, var);
            evt.newIntVal = var.Integer + delta;
            var.Set(evt.newIntVal);
            OnVarChanged(evt);
        }
    }


    /// <summary>
    /// Negates delta and reuses IncrementInt, including its rule of creating a missing key.
    /// </summary>
    public void DecrementInt( string key, int delta = 1)
    {
        IncrementInt(key, (0-delta));
    }


    /// <summary>
    /// Float counterpart of IncrementInt: it creates a missing key the same way and leaves
    /// non-Float variables untouched.
    /// </summary>
    public void IncrementFloat( string key, float delta = 1.0f )
    {
        if (!Exists(key)) {
            SetFloat(key, delta);
            return;
        }

        Variable var = GetDictionary()[ key ] as Variable;

        if (var.Type == VarType.Float) {
            VarChangedEvent evt = NewChangedEventFrom(key, var);
            evt.newFloatVal = var.Float + delta;
            var.Set(evt.newFloatVal);
            OnVarChanged(evt);
        }
    }


    public void DecrementFloat( string key, float delta = 1.0f)
    {
        IncrementFloat(key, (0 - delta));
    }


    /// <summary>
    /// Serialises only the committed table, and only its edit-time variables. Each kept entry
    /// stores the key, the value as text and a type name. Every entry is added under the same field
    /// name "entry", and FromJSON reads entries by position rather than by name. Numbers use
    /// ToString, so their formatting follows the current culture.
    /// </summary>
    public string ToJSON()
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

        foreach (DictionaryEntry entry in m_dictionary)
        {
            JSONObject entryJson = new JSONObject(JSONObject.Type.OBJECT);
            entryJson.AddField("key", entry.Key.ToString());
            Variable var = entry.Value as Variable;

            // Only save edit time variables
            if (!var.EditTimeVar) {
                continue;
            }

            switch (var.Type) {
                case VarType.Integer :
                    entryJson.AddField("value", var.Integer.ToString());
                    entryJson.AddField("type", "Integer");
                    break;
                case VarType.Float:
                    entryJson.AddField("value", var.Float.ToString());
                    entryJson.AddField("type", "Float");
                    break;
                default: // case VarType.String:
                    entryJson.AddField("value", var.String);
                    entryJson.AddField("type", "String");
                    break;
            }

            json.AddField("entry", entryJson);
        }
        return json.Print(/*prettyPrint:*/ true);
    }


    /// <summary>
    /// Returns false unless the text parses to a JSON object. Entries go through SetInt, SetFloat
    /// or Set with editmode true, so newly created variables are edit-time and survive the next
    /// Save. An Integer or Float entry whose value fails to parse is skipped silently, and any
    /// other type name is stored as a string.
    /// </summary>
    public bool FromJSON(string json)
    {
        JSONObject dbJson = new JSONObject(json);
        if (dbJson.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < dbJson.list.Count; ++i)
            {
                JSONObject entryJson = dbJson.list[i];

                string key = entryJson[ "key" ].str;
                string valueStr = entryJson[ "value" ].str;
                string type = entryJson[ "type" ].str;

                switch ( type ) {
                    case "Integer" : 
                        try {
                            int val = int.Parse(valueStr);
                            SetInt(key, val, true);
                        } catch(Exception) {
                        }
                        break;
                    case "Float":
                        try{
                            float val = float.Parse(valueStr);
                            SetFloat(key, val, true);
                        } catch(Exception) {
                        }
                        break;
                    default: // VarType.String
                        Set(key, valueStr, true);
                        break;
                }
            }
            return true;
        }
        return false;
    }


    #region Debug

    // For debugging and editing purposes
    private bool CheckBreakpoint( string name )
    {
        // No breakpoint fires while Load runs, so loading values never stops in the debugger.
        if (m_loading) {
            return false;
        }

        if (m_breakpoints.Count == 0) {
            return false;
        }
            
        if (m_breakpoints.Contains(name)) {
            return true;
        }

        return false;
    }

    public void ClearBreakpoints() {
        m_breakpoints.Clear();
    }

    /// <summary>
    /// Copies the names into a new array in HashSet enumeration order and returns its length.
    /// </summary>
    public int GetBreakpoints( out string[] names )
    {
        names = new string[ m_breakpoints.Count ];
        m_breakpoints.CopyTo(names);
        return names.Length;
    }

    public void AddBreakpoint( string name )
    {
        m_breakpoints.Add(name);
    }

    public bool IsBreakpointSet( string name )
    {
        return m_breakpoints.Contains(name);
    }

    public void RemoveBreakpoint( string name )
    {
        m_breakpoints.Remove( name );
    }

	#endregion
}
