// Stand-in for ClockStone Audio Toolkit's AudioController: the scene's one audio controller, with
// its categories (each with a volume, a ducking level and a parent) and their audio items. Play
// makes an AudioObject for an item, which plays until its clip ends or it is stopped; the statics
// pause, resume, stop and set the volume of whole categories, a category's children included.
// A category is named by its path ("Master/Game/Music"); one that the inspector data lacks is made
// when it is first named, and one without a parent in the data goes under the category of its
// path's parent. Nothing is heard.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    static AudioController s_instance;

    // The categories, as the scene holds them.
    public List<AudioCategory> AudioCategories = new List<AudioCategory>();

    void Awake()
    {
        if (s_instance == null)
            s_instance = this;
    }

    void OnDestroy()
    {
        if (s_instance == this)
            s_instance = null;
    }

    static AudioController Controller(string call)
    {
        if (s_instance == null)
            Debug.LogWarning("AudioController." + call + ": no AudioController in the scene");
        return s_instance;
    }

    public static AudioObject Play(string audioID) { return Play(audioID, null); }

    // Plays the item under parentObj (or the controller), one of its sub items picked at random.
    public static AudioObject Play(string audioID, Transform parentObj)
    {
        AudioController c = Controller("Play");
        if (c == null)
            return null;
        AudioItem item = c.FindItem(audioID);
        if (item == null)
        {
            Debug.LogWarning("Audio item with name '" + audioID + "' does not exist");
            return null;
        }
        var go = new GameObject("AudioObject:" + audioID);
        go.transform.parent = parentObj != null ? parentObj : c.transform;
        go.transform.localPosition = Vector3.zero;
        AudioObject obj = go.AddComponent<AudioObject>();
        AudioSubItem sub = item.subItems.Count > 0 ? item.subItems[Random.Range(0, item.subItems.Count)] : null;
        obj.Begin(item, sub);
        return obj;
    }

    public static bool IsPlaying(string audioID)
    {
        foreach (AudioObject o in Playing(audioID, null))
            if (o.IsPlaying())
                return true;
        return false;
    }

    public static bool Stop(string audioID)
    {
        bool any = false;
        foreach (AudioObject o in Playing(audioID, null))
        {
            o.Stop();
            any = true;
        }
        return any;
    }

    // Stops, over fadeOut seconds, what plays in a music category (one whose path ends in "Music").
    public static bool StopMusic(float fadeOut)
    {
        bool any = false;
        foreach (AudioObject o in Playing(null, null))
            for (AudioCategory cat = o.category; cat != null; cat = cat.parentCategory)
                if (cat.Name == "Music" || cat.Name.EndsWith("/Music"))
                {
                    o.Stop(fadeOut);
                    any = true;
                    break;
                }
        return any;
    }

    public static void PauseCategory(string categoryName) { PauseCategory(categoryName, 0f); }

    public static void PauseCategory(string categoryName, float fadeOut)
    {
        AudioCategory cat = Category("PauseCategory", categoryName);
        if (cat != null)
            foreach (AudioObject o in Playing(null, cat))
                o.Pause(fadeOut);
    }

    public static void UnpauseCategory(string categoryName)
    {
        AudioCategory cat = Category("UnpauseCategory", categoryName);
        if (cat != null)
            foreach (AudioObject o in Playing(null, cat))
                o.Unpause();
    }

    public static void StopCategory(string categoryName) { StopCategory(categoryName, 0f); }

    public static void StopCategory(string categoryName, float fadeOut)
    {
        AudioCategory cat = Category("StopCategory", categoryName);
        if (cat != null)
            foreach (AudioObject o in Playing(null, cat))
                o.Stop(fadeOut);
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        AudioCategory cat = Category("SetCategoryVolume", name);
        if (cat != null)
            cat.Volume = volume;
    }

    public static float GetCategoryVolume(string name)
    {
        AudioCategory cat = Category("GetCategoryVolume", name);
        return cat != null ? cat.Volume : 0f;
    }

    // How far the category is ducked: 0 not at all, 1 to silence.
    public static void SetCategoryDucking(string name, float ducking)
    {
        AudioCategory cat = Category("SetCategoryDucking", name);
        if (cat != null)
            cat.Ducking = ducking;
    }

    public static float GetCategoryDucking(string name)
    {
        AudioCategory cat = Category("GetCategoryDucking", name);
        return cat != null ? cat.Ducking : 0f;
    }

    public static void ClearAllDucking()
    {
        AudioController c = Controller("ClearAllDucking");
        if (c != null)
            foreach (AudioCategory cat in c.AudioCategories)
                cat.Ducking = 0f;
    }

    // ---- the controller's data ----

    static AudioCategory Category(string call, string name)
    {
        AudioController c = Controller(call);
        return c != null ? c.GetCategory(name) : null;
    }

    AudioCategory GetCategory(string name)
    {
        foreach (AudioCategory cat in AudioCategories)
            if (cat.Name == name)
                return Linked(cat);
        var made = new AudioCategory { Name = name };
        AudioCategories.Add(made);
        return Linked(made);
    }

    // A category without a parent in the data gets the category of its path's parent.
    AudioCategory Linked(AudioCategory cat)
    {
        int slash = cat.Name.LastIndexOf('/');
        if (cat.parentCategory == null && slash > 0)
            cat.parentCategory = GetCategory(cat.Name.Substring(0, slash));
        return cat;
    }

    AudioItem FindItem(string audioID)
    {
        foreach (AudioCategory cat in AudioCategories)
            foreach (AudioItem item in cat.AudioItems)
                if (item.Name == audioID)
                {
                    item.category = Linked(cat);
                    return item;
                }
        return null;
    }

    // The audio objects not yet stopped: of that item, or in that category or one below it.
    static List<AudioObject> Playing(string audioID, AudioCategory category)
    {
        var found = new List<AudioObject>();
        foreach (AudioObject o in FindObjectsOfType<AudioObject>())
        {
            if (o.IsStopped || (audioID != null && o.audioID != audioID))
                continue;
            if (category != null && !o.category.IsUnder(category))
                continue;
            found.Add(o);
        }
        return found;
    }
}
