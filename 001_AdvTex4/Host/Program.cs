using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace AdvTex4.Host
{
    // Runs the demo as the player would: loads the first scene of the build, runs frames and prints
    // what each frame draws (GUI controls and texts) and what the log says.
    //   --frames N     frames to run (default 120)      --dt S       seconds a frame (default 0.02)
    //   --scene NAME   the scene to start in (default the menu)
    //   --press KEY@F  press a key (a KeyCode name) in frame F
    //   --click TEXT@F click the GUI control with that text in frame F
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = 120;
            float dt = 0.02f;
            string scene = null;
            var actions = new Dictionary<int, List<Action>>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--frames": frames = int.Parse(value); break;
                    case "--dt": dt = float.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--scene": scene = value; break;
                    case "--press": At(actions, value, s => Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), s, true))); break;
                    case "--click": At(actions, value, GUI.Click); break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }

            Scenes.Register();
            if (scene == null)
                Engine.LoadScene(0);
            else
                Engine.LoadScene(scene);
            string last = "";
            for (int frame = 1; frame <= frames && !Engine.QuitRequested; ++frame)
            {
                List<Action> due;
                if (actions.TryGetValue(frame, out due))
                    due.ForEach(a => a());
                Engine.Step(dt);
                string screen = Screen();
                if (screen != last)
                    Console.Write("-- frame " + frame + " (" + Application.loadedLevelName + ")\n" + screen);
                last = screen;
            }
            Engine.Quit();
            return 0;
        }

        static void At(Dictionary<int, List<Action>> actions, string spec, Action<string> act)
        {
            int at = spec.LastIndexOf('@');
            string what = spec.Substring(0, at);
            int frame = int.Parse(spec.Substring(at + 1));
            if (!actions.ContainsKey(frame))
                actions[frame] = new List<Action>();
            actions[frame].Add(() => act(what));
        }

        static string Screen()
        {
            var sb = new System.Text.StringBuilder();
            foreach (GUIControl c in GUI.Controls)
                sb.Append("  ").Append(c.Kind).Append(" \"").Append(c.Text.Replace("\n", "\\n")).Append("\"\n");
            foreach (GUIText t in UnityEngine.Object.FindObjectsOfType<GUIText>())
                if (t.text.Length > 0)
                    sb.Append("  GUIText \"").Append(t.text.Replace("\n", "\\n")).Append("\"\n");
            return sb.ToString();
        }
    }
}
