using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace NeverAlone.Host
{
    // Runs the game as the player would: loads the boot scene, runs frames and prints what each
    // frame shows (GUI controls, the text of NGUI labels that show, uGUI Texts and GUITexts) and
    // the log.
    //   --frames N      frames to run (default 600)     --dt S        seconds a frame (default 0.02)
    //   --press KEY@F   press a key (a KeyCode name) in frame F
    //   --button NAME@F press an input button (Jump, UI_ENTER, ...) in frame F
    //   --click TEXT@F  click the GUI control with that text in frame F
    //   --pad NAME      a controller connected under that name (Input.GetJoystickNames) from the start
    //   --touch X,Y@F   a finger on the screen at that point (pixels from the lower left) in frame F,
    //                   lifted in the next
    //   --data DIR      the folder for the profile and settings (persistentDataPath)
    public static class Program
    {
        public static int Main(string[] args)
        {
            HostRun run = new HostRun(600);
            string data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--data": data = value; break;
                    case "--button": run.At(value, Input.PressButton); break;
                    case "--pad": Input.SetJoystickNames(value); break;
                    case "--touch": Tap(run, value); break;
                    default:
                        if (!run.Option(args[i], value))
                        {
                            Console.Error.WriteLine("unknown option " + args[i]);
                            return 2;
                        }
                        break;
                }
            }

            Scenes.Register(data);
            Engine.LoadScene(0);
            run.Play(Screen);
            return 0;
        }

        // X,Y@F: the finger down in frame F, up in F+1, gone in F+2.
        static void Tap(HostRun run, string spec)
        {
            int at = spec.LastIndexOf('@');
            int frame = int.Parse(spec.Substring(at + 1));
            string[] xy = spec.Substring(0, at).Split(',');
            Vector2 position = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
            foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
            {
                Touch touch = new Touch { position = position, phase = phase };
                run.At("@" + frame++, s => Input.SetTouches(touch));
            }
            run.At("@" + frame, s => Input.SetTouches());
        }

        static string Screen()
        {
            var sb = new StringBuilder();
            foreach (GUIControl c in GUI.Controls)
                sb.Append(Line(c.Kind, c.Text)).Append(c.Kind == "Texture" ? " alpha " + c.Color.a.ToString("0.0", CultureInfo.InvariantCulture) : "").Append('\n');
            Texts(sb, "UILabel", UnityEngine.Object.FindObjectsOfType<UILabel>().Where(Shows).Select(l => l.text));
            Texts(sb, "Text", UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Select(t => t.text));
            Texts(sb, "GUIText", UnityEngine.Object.FindObjectsOfType<GUIText>().Select(t => t.text));
            return sb.ToString();
        }

        // An NGUI widget shows unless it or a rectangle above it is faded out.
        static bool Shows(UILabel label)
        {
            for (Transform t = label.transform; t != null; t = t.parent)
                foreach (UIRect r in t.GetComponents<UIRect>())
                    if (r.alpha <= 0f)
                        return false;
            return true;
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
