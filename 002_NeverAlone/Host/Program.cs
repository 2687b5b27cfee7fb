using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace NeverAlone.Host
{
    // Runs the game as the player would: loads the boot scene, runs frames and prints what each
    // frame shows (GUI controls, the text of NGUI labels, uGUI Texts and GUITexts) and the log.
    //   --frames N      frames to run (default 600)     --dt S        seconds a frame (default 0.02)
    //   --press KEY@F   press a key (a KeyCode name) in frame F
    //   --button NAME@F press an input button (Jump, UI_ENTER, ...) in frame F
    //   --click TEXT@F  click the GUI control with that text in frame F
    //   --data DIR      the folder for the profile and settings (persistentDataPath)
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = 600;
            float dt = 0.02f;
            string data = null;
            var actions = new Dictionary<int, List<Action>>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--frames": frames = int.Parse(value); break;
                    case "--dt": dt = float.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--data": data = value; break;
                    case "--press": At(actions, value, s => Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), s, true))); break;
                    case "--button": At(actions, value, Input.PressButton); break;
                    case "--click": At(actions, value, GUI.Click); break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }

            Scenes.Register(data);
            Engine.LoadScene(0);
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
            var sb = new StringBuilder();
            foreach (GUIControl c in GUI.Controls)
                sb.Append(Line(c.Kind, c.Text)).Append(c.Kind == "Texture" ? " alpha " + c.Color.a.ToString("0.0", CultureInfo.InvariantCulture) : "").Append('\n');
            Texts(sb, "UILabel", UnityEngine.Object.FindObjectsOfType<UILabel>().Select(l => l.text));
            Texts(sb, "Text", UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Select(t => t.text));
            Texts(sb, "GUIText", UnityEngine.Object.FindObjectsOfType<GUIText>().Select(t => t.text));
            return sb.ToString();
        }

        static void Texts(StringBuilder sb, string kind, IEnumerable<string> texts)
        {
            foreach (string text in texts)
                if (text.Length > 0)
                    sb.Append(Line(kind, text)).Append('\n');
        }

        static string Line(string kind, string text)
        {
            return "  " + kind + " \"" + text.Replace("\n", "\\n") + "\"";
        }
    }
}
