// Stand-in for ClockStone Audio Toolkit's AudioCategory: a named group of audio items with a
// volume and a ducking level, under an optional parent category whose volume it takes on.
using System;
using System.Collections.Generic;

[Serializable]
public class AudioCategory
{
    public string Name = "";
    public AudioCategory parentCategory;
    public List<AudioItem> AudioItems = new List<AudioItem>();
    public float Volume = 1f;
    // 0 leaves the volume as it is, 1 ducks it to silence.
    public float Ducking;

    // The volume heard: this category's, ducked, times its parent's.
    public float VolumeTotal
    {
        get { return Volume * (1f - Ducking) * (parentCategory != null ? parentCategory.VolumeTotal : 1f); }
    }

    internal bool IsUnder(AudioCategory other)
    {
        for (AudioCategory c = this; c != null; c = c.parentCategory)
            if (c == other)
                return true;
        return false;
    }
}
