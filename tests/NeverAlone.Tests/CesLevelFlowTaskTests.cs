using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class CesLevelFlowTaskTests
    {
        // Runs a script of the one task in the scene that is loaded now, until the task has ended it
        // or the given seconds have passed; true if another scene was loaded.
        static bool Leaves<T>(System.Action<T> setup) where T : CESActionTask
        {
            CesScript script = new CesScript();
            T task = script.Task<T>();
            if (setup != null)
                setup(task);
            script.Action(task);
            string scene = Application.loadedLevelName;
            return CesScript.RunUntil(() => Application.loadedLevelName != scene, 5f);
        }

        [Fact]
        public void ScriptsGoToTheNextZoneEndTheLevelResetTheGameAndLoadALevel()
        {
            CesScript.Level();
            // The next zone loads behind the loading page, which launches it on the player's
            // button.
            int loaded = -1;
            GameEventManager.Instance.Subscribe((e, s, args) => loaded = ((ZoneEventArgs)args).ZoneID, GameEvent.SceneLoadComplete);
            CesScript script = new CesScript();
            script.Action(script.Task<CES2ActionTaskTraverseZoneConnector>());
            Assert.True(CesScript.RunUntil(() => loaded == 14, 5f));
            ZoneManager.Instance.LaunchScene();
            Boot.Frames(3);
            Assert.Equal(14, Application.loadedLevel);
            Assert.Equal(ZoneManager.Instance.GetChapterIdByIndex(1), ZoneManager.Instance.ActiveZone);

            Assert.True(Leaves<CES2ActionTaskEndLevel>(null));
            Assert.Equal(1, Application.loadedLevel);

            Engine.LoadScene(13);
            Boot.Frames(2);
            Assert.True(Leaves<CES2ActionTaskResetGame>(null));
            Assert.Equal(1, Application.loadedLevel);

            Engine.AddScene("Legacy_Forest", () => new GameObject("Forest"));
            Assert.True(Leaves<CES2ActionTaskLoadLevel>(t => t.m_levelName = "Levels/Forest.unity"));
            Assert.Equal("Legacy_Forest", Application.loadedLevelName);
        }
    }
}
