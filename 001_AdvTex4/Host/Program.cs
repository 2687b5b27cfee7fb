using System;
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
            HostRun run = new HostRun(120);
            string scene = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--scene": scene = value; break;
                    default:
                        if (!run.Option(args[i], value))
                        {
                            Console.Error.WriteLine("unknown option " + args[i]);
                            return 2;
                        }
                        break;
                }
            }

            Scenes.Register();
            if (scene == null)
                Engine.LoadScene(0);
            else
                Engine.LoadScene(scene);
            run.Play(Screen);
            return 0;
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
