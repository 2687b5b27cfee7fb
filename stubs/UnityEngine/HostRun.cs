// Part of the Unity stand-in's driver (no Unity type): the frame loop of a part's host, the console
// program that plays the engine's part. It takes the options that every host has (--frames N,
// --dt S, --press KEY@F, --click TEXT@F), does the inputs due in each frame, and prints what the
// screen shows whenever that changes.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class HostRun
    {
        readonly Dictionary<int, List<Action>> m_actions = new Dictionary<int, List<Action>>();
        int m_frames;
        float m_dt = 0.02f;

        public HostRun(int frames)
        {
            m_frames = frames;
        }

        // Takes one of the common options; false when the name is none of them.
        public bool Option(string name, string value)
        {
            switch (name)
            {
                case "--frames": m_frames = int.Parse(value); return true;
                case "--dt": m_dt = float.Parse(value, CultureInfo.InvariantCulture); return true;
                case "--press": At(value, s => Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), s, true))); return true;
                case "--click": At(value, GUI.Click); return true;
                default: return false;
            }
        }

        // WHAT@F: act on WHAT in frame F.
        public void At(string spec, Action<string> act)
        {
            int at = spec.LastIndexOf('@');
            string what = spec.Substring(0, at);
            int frame = int.Parse(spec.Substring(at + 1));
            if (!m_actions.ContainsKey(frame))
                m_actions[frame] = new List<Action>();
            m_actions[frame].Add(() => act(what));
        }

        // Runs the frames (or until the program quits), then closes it as the player does.
        public void Play(Func<string> screen)
        {
            string last = "";
            for (int frame = 1; frame <= m_frames && !Engine.QuitRequested; ++frame)
            {
                List<Action> due;
                if (m_actions.TryGetValue(frame, out due))
                    due.ForEach(a => a());
                Engine.Step(m_dt);
                string shown = screen();
                if (shown != last)
                    Console.Write("-- frame " + frame + " (" + Application.loadedLevelName + ")\n" + shown);
                last = shown;
            }
            Engine.Quit();
        }
    }
}
