/*
 * Fills the framerate statistics from three stretches of play at 50, 25 and 10 frames a second,
 * then checks that both stats screens list them. The canvas screen builds one panel per checkpoint
 * from a prefab put together in code; the touch build's NGUI menu builds rows and can clear them.
 * A checkpoint is passed by firing CheckpointTriggerFired with an object named after the area,
 * which closes the frames counted so far into that area. The same test then fills the
 * variable-database list and checks its order, values and types.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.Mobile;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class StatsScreenTests
    {
        /// <summary>
        /// Builds a panel whose six text fields are children named after the field without its m_
        /// prefix, e.g. m_frames becomes frames; the Text helper finds them by those names.
        /// </summary>
        static FPSStatsPanelBehavior PanelPrefab()
        {
            GameObject go = Engine.CreatePrefab("StatsPanel");
            FPSStatsPanelBehavior panel = go.AddComponent<FPSStatsPanelBehavior>();
            foreach (string field in new[] { "m_label", "m_frames", "m_pct30Plus", "m_pct20To30", "m_pct12To20", "m_pct0To12" })
                MenuPrefabs.Set(panel, field, MenuPrefabs.Child(go, field.Substring(2)).AddComponent<Text>());
            return panel;
        }

        static string Text(Transform panel, string name)
        {
            return panel.Find(name).GetComponent<Text>().text;
        }

        // Plays frames of that length, then passes a checkpoint of that area.
        static void PlayTo(string area, float frame, int frames)
        {
            for (int i = 0; i < frames; ++i)
                Engine.Step(frame);
            // The checkpoint object's name is the area, and the frames stepped before it count for
            // that area.
            GameObject checkpoint = new GameObject(area);
            GameEventManager.Instance.FireEvent(GameEvent.CheckpointTriggerFired, checkpoint);
        }

        [Fact]
        public void TheStatsScreensShowEachAreasFramerateBandsInOrderAndTheVariablesAreListed()
        {
            Pages.ToTitle();
            // With no analytics tracker, which would take each checkpoint's frames first, the
            // stats service keeps them.
            Analytics.gua = null;
            // Through area B at 50 frames a second, area A at 25, then on at 10.
            PlayTo("AreaB", 0.02f, 40);
            // At 0.04 seconds a frame, 25 a second, all 30 frames fall in the 20-30 band, so that
            // band reads 100 percent; AreaB's 0.02-second frames, 50 a second, all fall in 30+.
            PlayTo("AreaA", 0.04f, 30);
            // These ten frames at 10 a second come after the last checkpoint, so they fill the
            // current checkpoint's row and its 0-12 band.
            for (int i = 0; i < 10; ++i)
                Engine.Step(0.1f);

            GameObject grid = new GameObject("Grid");
            GameObject screen = new GameObject("FPSStats");
            // Built inactive so the prefab and grid fields are set before activation, which fills
            // the grid.
            screen.SetActive(false);
            FPSStatsBehavior stats = screen.AddComponent<FPSStatsBehavior>();
            MenuPrefabs.Set(stats, "m_statsPrefab", PanelPrefab());
            MenuPrefabs.Set(stats, "m_grid", grid.transform);
            screen.SetActive(true);
            // Rows are named with an ordering prefix: AreaA's comes first though it was played
            // second, and the current checkpoint's prefix puts it last.
            Assert.Equal(new[] { "0000_Boot--AreaA", "0001_Boot--AreaB", "9999Z_CURRENT_CHECKPOINT" },
                Enumerable.Range(0, grid.transform.childCount).Select(i => grid.transform.GetChild(i).name));
            Transform areaA = grid.transform.GetChild(0);
            Assert.Equal("Boot--AreaA", Text(areaA, "label"));
            Assert.Equal("Total Frames: 30", Text(areaA, "frames"));
            Assert.Equal("20-30: " + 1f.ToString("P2"), Text(areaA, "pct20To30"));
            // Each band's colour is checked too: yellow for 20-30 here, green for 30+ below.
            Assert.Equal(Color.yellow, areaA.Find("pct20To30").GetComponent<Text>().color);
            Transform areaB = grid.transform.GetChild(1);
            Assert.Equal("30+: " + 1f.ToString("P2"), Text(areaB, "pct30Plus"));
            Assert.Equal(Color.green, areaB.Find("pct30Plus").GetComponent<Text>().color);
            Transform current = grid.transform.GetChild(2);
            Assert.Equal("Current Checkpoint", Text(current, "label"));
            Assert.Equal("0-12: " + 1f.ToString("P2"), Text(current, "pct0To12"));

            // The touch build's NGUI list shows the same rows; its reset empties them.
            FPSStatsMenuMobile menuPrefab = Engine.CreatePrefab("FPSStatsMenu").AddComponent<FPSStatsMenuMobile>();
            menuPrefab.gameObject.AddComponent<UIWidget>();
            menuPrefab.gameObject.AddComponent<TweenAlpha>();
            menuPrefab.m_grid = MenuPrefabs.Child(menuPrefab.gameObject, "Grid").AddComponent<UIGrid>();
            FPSStatsMenuItem rowPrefab = Engine.CreatePrefab("Row").AddComponent<FPSStatsMenuItem>();
            foreach (string field in new[] { "m_label", "m_frames", "m_pct30Plus", "m_pct20To30", "m_pct12To20", "m_pct0To12" })
                typeof(FPSStatsMenuItem).GetField(field).SetValue(rowPrefab, MenuPrefabs.Child(rowPrefab.gameObject, field).AddComponent<UILabel>());
            menuPrefab.m_itemPrefab = rowPrefab;
            // The menu is added under the UI root from its prefab; ResetInitShow then builds one
            // row per stats entry, in the same order as the canvas screen.
            FPSStatsMenuMobile menu = NGUITools.AddChild(Pages.UI.m_root.gameObject, menuPrefab.gameObject).GetComponent<FPSStatsMenuMobile>();
            menu.ResetInitShow();
            FPSStatsMenuItem[] rows = menu.m_grid.GetComponentsInChildren<FPSStatsMenuItem>();
            Assert.Equal(new[] { "Boot--AreaA", "Boot--AreaB", "Current Checkpoint" }, rows.Select(r => r.m_label.text));
            Assert.Equal("Total Frames: 30", rows[0].m_frames.text);
            // Resetting removes every row and also clears the completed checkpoints kept by
            // FPSStatsService.
            menu.ResetStats();
            Assert.Equal(0, menu.m_grid.transform.childCount);
            Assert.Empty(Game.Acquire<FPSStatsService>().completedCheckpointStats);

            // The variables' list: each key in order with its value and type.
            VariableDatabase variables = Game.Acquire<VariableDatabase>();
            variables.SetInt("Test.Counter", 5);
            VarDbEntryBehavior entryPrefab = Engine.CreatePrefab("Entry").AddComponent<VarDbEntryBehavior>();
            foreach (string field in new[] { "m_nameText", "m_valueText", "m_typeText" })
                MenuPrefabs.Set(entryPrefab, field, MenuPrefabs.Child(entryPrefab.gameObject, field).AddComponent<Text>());
            GameObject panelObject = new GameObject("VarDb");
            VarDbDisplayBehavior display = panelObject.AddComponent<VarDbDisplayBehavior>();
            MenuPrefabs.Set(display, "m_entryPrefab", entryPrefab);
            MenuPrefabs.Set(display, "m_entryGroup", MenuPrefabs.Child(panelObject, "Entries").AddComponent<VerticalLayoutGroup>());
            Button populate = MenuPrefabs.Child(panelObject, "Populate").AddComponent<Button>();
            MenuPrefabs.Set(display, "m_populateButton", populate);
            // Populate adds one entry per key, sorted in the current culture's string order, and
            // hides its own button.
            display.Populate();
            VarDbEntryBehavior[] entries = panelObject.GetComponentsInChildren<VarDbEntryBehavior>();
            string[] keys;
            variables.GetKeys(out keys);
            Assert.Equal(keys.OrderBy(k => k, System.StringComparer.CurrentCulture), entries.Select(e => e.Name));
            // The counter set above shows its value as text and its type as the database reports
            // it.
            VarDbEntryBehavior counter = entries.Single(e => e.Name == "Test.Counter");
            Assert.Equal("5", counter.Value);
            Assert.Equal(variables.GetType("Test.Counter").ToString(), counter.Type);
            Assert.False(populate.gameObject.activeSelf);
        }
    }
}
