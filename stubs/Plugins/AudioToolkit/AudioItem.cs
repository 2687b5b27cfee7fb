// Stand-in for ClockStone Audio Toolkit's AudioItem: a sound that can be played by its name, with
// a volume, its sub items (the clips to pick from), whether it loops, and its category.
using System;
using System.Collections.Generic;

[Serializable]
public class AudioItem
{
    public string Name = "";
    public float Volume = 1f;
    public bool Loop;
    public List<AudioSubItem> subItems = new List<AudioSubItem>();
    [NonSerialized] public AudioCategory category;
}
