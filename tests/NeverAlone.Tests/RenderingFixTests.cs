/*
 * Checks the RenderingFix_ components through both change menus: the uGUI list built by
 * SceneChangesBehavior and the touch build's NGUI SceneChangeMenuMobile. These components move
 * fish renderers to the default layer or keep a fog object off. Level creates the level's objects,
 * PanelPrefab and the inline NGUI prefabs wire the menus' fields by name, and Info reads a panel's
 * status text. Do and Undo act on every object of one type together. An Undo is stored in
 * PlayerPrefs under the type's name so that later instances start undone, and a later Do removes
 * that key.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.Mobile.DebugRendering;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class RenderingFixTests
    {
        /// <summary>
        /// These equal the type names, so they serve both as the expected panel titles and as the
        /// PlayerPrefs keys.
        /// </summary>
        const string Fish = "RenderingFix_FishRendererMovedToDefaultLayer";
        const string Fog = "RenderingFix_TransparentFXFogRendererDisabled";

        // The level's fixed objects: two fish moved to the default layer (one of them left on
        // TransparentFX) and a fog renderer turned off.
        static GameObject[] Level()
        {
            GameObject[] fish = new GameObject[2];
            for (int i = 0; i < 2; ++i)
            {
                fish[i] = new GameObject("Fish" + i);
                // Layer 0 is Unity's Default and layer 1 its TransparentFX. Fish 0 therefore
                // starts done and fish 1 does not, which is why the panel reads PART DONE (1/2).
                fish[i].layer = i;
                fish[i].AddComponent<MeshRenderer>();
                fish[i].AddComponent<RenderingFix_FishRendererMovedToDefaultLayer>();
            }
            GameObject fog = new GameObject("Fog");
            // The fog object is inactive before its component is added; this is the state the menu
            // reports as DONE (1).
            fog.SetActive(false);
            fog.AddComponent<RenderingFix_TransparentFXFogRendererDisabled>();
            return new[] { fish[0], fish[1], fog };
        }

        static SceneChangesPanelBehavior PanelPrefab()
        {
            GameObject go = Engine.CreatePrefab("ChangePanel");
            SceneChangesPanelBehavior panel = go.AddComponent<SceneChangesPanelBehavior>();
            // Child "Name" goes to m_displayName and child "Info" to m_info, each with its own
            // Text.
            foreach (string name in new[] { "Name", "Info" })
                MenuPrefabs.Set(panel, "m_" + (name == "Name" ? "displayName" : "info"), MenuPrefabs.Child(go, name).AddComponent<Text>());
            MenuPrefabs.Set(panel, "m_doButton", MenuPrefabs.Child(go, "Do").AddComponent<Button>());
            MenuPrefabs.Set(panel, "m_undoButton", MenuPrefabs.Child(go, "Undo").AddComponent<Button>());
            return panel;
        }

        static string Info(Transform panel)
        {
            return panel.Find("Info").GetComponent<Text>().text;
        }

        [Fact]
        public void EachFixIsDoneAndUndoneByTypeFromTheMenusAndAnUndoIsRememberedForTheNextLoad()
        {
            Pages.ToTitle();
            GameObject[] level = Level();

            // The uGUI list: a panel a type, with what is done of it.
            GameObject grid = new GameObject("Grid");
            GameObject list = new GameObject("SceneChanges");
            // The list stays inactive while its prefab and grid fields are set, so the start-up
            // Unity defers until activation sees both.
            list.SetActive(false);
            SceneChangesBehavior changes = list.AddComponent<SceneChangesBehavior>();
            MenuPrefabs.Set(changes, "m_panelPrefab", PanelPrefab());
            MenuPrefabs.Set(changes, "m_grid", grid.transform);
            list.SetActive(true);
            Boot.Frames(1);
            // Panels are named by the full type name, one per type, so there are two panels for
            // three objects.
            Transform fishPanel = grid.transform.Find(typeof(RenderingFix_FishRendererMovedToDefaultLayer).ToString());
            Transform fogPanel = grid.transform.Find(typeof(RenderingFix_TransparentFXFogRendererDisabled).ToString());
            Assert.Equal(2, grid.transform.childCount);
            Assert.Equal(Fish, fishPanel.Find("Name").GetComponent<Text>().text);
            Assert.Equal("PART DONE (1/2)", Info(fishPanel));
            Assert.Equal("DONE (1)", Info(fogPanel));
            // With every fog object already done, its Do button is not interactable.
            Assert.False(fogPanel.Find("Do").GetComponent<Button>().interactable);

            // Do moves the remaining fish to layer 0, making both done.
            fishPanel.Find("Do").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("DONE (2)", Info(fishPanel));
            Assert.Equal(0, level[1].layer);
            fogPanel.Find("Undo").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("UNDONE (1)", Info(fogPanel));
            Assert.True(level[2].activeSelf);
            // An undo writes the enum's UNDO value under the type's name.
            Assert.Equal((int)Rendering.DoUndo.UNDO, PlayerPrefs.GetInt(Fog));
            fishPanel.Find("Undo").GetComponent<Button>().onClick.Invoke();
            // Undo puts both fish on layer 1, not back on the layers they started on.
            Assert.Equal(new[] { 1, 1 }, level.Take(2).Select(f => f.layer));
            Assert.Equal((int)Rendering.DoUndo.UNDO, PlayerPrefs.GetInt(Fish));

            // The level loaded again: its fish start undone.
            GameObject again = new GameObject("Fish");
            // A fish made after the undo applies the stored UNDO as soon as it is created, so it
            // starts on layer 1 without any menu action.
            again.AddComponent<RenderingFix_FishRendererMovedToDefaultLayer>();
            Assert.Equal(1, again.layer);

            // The touch build's NGUI menu: a row a type; its Do button does them all again.
            SceneChangeMenuMobile menuPrefab = Engine.CreatePrefab("SceneChangeMenu").AddComponent<SceneChangeMenuMobile>();
            menuPrefab.gameObject.AddComponent<UIWidget>();
            menuPrefab.gameObject.AddComponent<TweenAlpha>();
            menuPrefab.m_grid = MenuPrefabs.Child(menuPrefab.gameObject, "Grid").AddComponent<UIGrid>();
            SceneChangeMenuItem rowPrefab = Engine.CreatePrefab("Row").AddComponent<SceneChangeMenuItem>();
            rowPrefab.m_displayName = MenuPrefabs.Child(rowPrefab.gameObject, "Name").AddComponent<UILabel>();
            rowPrefab.m_info = MenuPrefabs.Child(rowPrefab.gameObject, "Info").AddComponent<UILabel>();
            rowPrefab.m_do = MenuPrefabs.Child(rowPrefab.gameObject, "Do").AddComponent<UIButton>();
            rowPrefab.m_undo = MenuPrefabs.Child(rowPrefab.gameObject, "Undo").AddComponent<UIButton>();
            menuPrefab.m_itemPrefab = rowPrefab;
            SceneChangeMenuMobile menu = NGUITools.AddChild(Pages.UI.m_root.gameObject, menuPrefab.gameObject).GetComponent<SceneChangeMenuMobile>();
            // AddChild instantiates the prefab under the UI root; ResetInitShow plus one frame
            // lets it fill the grid.
            menu.ResetInitShow();
            Boot.Frames(1);
            SceneChangeMenuItem fishRow = menu.m_grid.GetComponentsInChildren<SceneChangeMenuItem>().Single(r => r.m_displayName.text == Fish);
            Assert.Equal(2, menu.m_grid.transform.childCount);
            // Three fish now exist, the two level fish and the one made after the undo, all on
            // layer 1. The row therefore reads UNDONE (3) and its Undo button is disabled.
            Assert.Equal("UNDONE (3)", fishRow.m_info.text);
            Assert.False(fishRow.m_undo.isEnabled);
            // NGUI buttons act on the OnClick message, so sending it is how the test presses Do.
            fishRow.m_do.SendMessage("OnClick");
            Assert.Equal("DONE (3)", fishRow.m_info.text);
            Assert.Equal(0, again.layer);
            // After the Do, the stored undo for the fish is deleted, not overwritten with DO.
            Assert.False(PlayerPrefs.HasKey(Fish));
        }
    }
}
