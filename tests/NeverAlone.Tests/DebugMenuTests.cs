/*
 * Tests the debug tools. The uGUI debug menu and the touch build's NGUI buttons switch colour
 * correction, depth mode, vignette, control layout and fog, and the quality toggle puts them back.
 * The warp menus list the level's checkpoints and move both players to the one chosen. The menus
 * are built in code: Toggler wires a Button to a named method, MenuPrefabs.Set fills private
 * fields by name, and Text and Click find children by name. Fog, pause and the UI stack are shared
 * state, so each test starts from Pages.ToTitle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.Mobile;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class DebugMenuTests
    {
        static Text Label(GameObject parent, string name)
        {
            // Adds a uGUI Text child with the given name for Text(menu, name) to find later.
            return MenuPrefabs.Child(parent, name).AddComponent<Text>();
        }

        // A button that calls a method of the behaviour beside it, as the debug menu's are wired.
        static T Toggler<T>(GameObject menu, string name, string method = "Toggle") where T : MonoBehaviour
        {
            GameObject go = MenuPrefabs.Child(menu, name);
            T behaviour = go.AddComponent<T>();
            // The listener is persistent so that Instantiate copies it and the copy's button calls
            // the copy's behaviour; a runtime AddListener would not be copied.
            Engine.AddPersistentListener(go.AddComponent<Button>().onClick, behaviour, method);
            return behaviour;
        }

        // The uGUI debug menu: a toggle for each rendering setting and the touch pad's layout,
        // the quality toggle that resets them, and the build and device lines.
        static MenuUIPage DebugMenu()
        {
            // Children are found by name later, so each one gets a distinct name, and the second
            // set of labels ends in "2".
            MenuUIPage menu = Pages.Page<MenuUIPage>("DebugMenu");
            GameObject go = menu.gameObject;
            // m_text is filled by name because it is not public; each toggle writes its mode
            // there.
            MenuPrefabs.Set(Toggler<DebugColorCorrectionToggle>(go, "ColorCorrection"), "m_text", Label(go, "ColorCorrectionText"));
            MenuPrefabs.Set(Toggler<DebugDepthToggleBehavior>(go, "Depth"), "m_text", Label(go, "DepthText"));
            MenuPrefabs.Set(Toggler<DebugVignetteToggleBehavior>(go, "Vignette"), "m_text", Label(go, "VignetteText"));
            MenuPrefabs.Set(Toggler<DebugControlToggleBehavior>(go, "Controls"), "m_text", Label(go, "ControlsText"));
            GameObject fog = MenuPrefabs.Child(go, "Fog");
            Toggle fogToggle = fog.AddComponent<Toggle>();
            // Fog is a Toggle rather than a Button, so SetFogActive receives the toggle's bool
            // each time it changes.
            Engine.AddPersistentListener(fogToggle.onValueChanged, fog.AddComponent<DebugFogToggle>(), "SetFogActive");
            DebugQualityToggleBehavior quality = Toggler<DebugQualityToggleBehavior>(go, "Quality");
            quality.textQuality = Label(go, "QualityText");
            // The quality toggle holds the fog Toggle and its own labels so that it can reset and
            // show every setting.
            quality.toggleFog = fogToggle;
            quality.textVignette = Label(go, "VignetteText2");
            quality.textDepth = Label(go, "DepthText2");
            quality.textColorCorrection = Label(go, "ColorCorrectionText2");
            DebugInfoBehavior info = MenuPrefabs.Child(go, "Info").AddComponent<DebugInfoBehavior>();
            MenuPrefabs.Set(info, "m_versionText", Label(go, "Version"));
            MenuPrefabs.Set(info, "m_systemInfoText", Label(go, "System"));
            return menu;
        }

        static string Text(Component menu, string name)
        {
            // Only direct children are searched; a missing name makes Find return null and the
            // next call throw.
            return menu.transform.Find(name).GetComponent<Text>().text;
        }

        static void Click(Component menu, string name)
        {
            // Invoking onClick runs the persistent listener as a real click would.
            menu.transform.Find(name).GetComponent<Button>().onClick.Invoke();
        }

        static UILabel NguiButton<T>(string name) where T : MonoBehaviour
        {
            // The root is named after the setting and the label sits under it; the test reaches
            // the behaviour through the label's parent.
            GameObject go = new GameObject(name);
            UILabel label = MenuPrefabs.Child(go, "Label").AddComponent<UILabel>();
            go.AddComponent<T>();
            return label;
        }

        [Fact]
        public void TheDebugTogglesSwitchTheirSettingsShowThemAndTheQualityToggleResetsThem()
        {
            Pages.ToTitle();
            // The level's camera has the image effects that the modes switch.
            DepthOfField34 depthOfField = Camera.main.gameObject.AddComponent<DepthOfField34>();
            Miviro.Engine.VignettePostprocessBehavior vignette = Camera.main.gameObject.AddComponent<Miviro.Engine.VignettePostprocessBehavior>();
            // A fixed device model makes the start of the system line predictable.
            SystemInfo.deviceModel = "Tablet 10";

            // The copy, not the built original, is put under the canvas and checked.
            MenuUIPage menu = Object.Instantiate(DebugMenu(), Pages.UI.m_canvasRoot);
            // Starting modes: LinearToGamma, SOFT_FOG, GEOMETRY, Default, Low quality and fog on.
            Assert.Equal("LinearToGamma", Text(menu, "ColorCorrectionText"));
            Assert.Equal("SOFT_FOG", Text(menu, "DepthText"));
            Assert.Equal("GEOMETRY", Text(menu, "VignetteText"));
            Assert.Equal("Default", Text(menu, "ControlsText"));
            Assert.Equal("Low", Text(menu, "QualityText"));
            Assert.True(menu.transform.Find("Fog").GetComponent<Toggle>().isOn);
            Assert.Equal("VERSION: 0.7.744", Text(menu, "Version"));
            Assert.StartsWith("SYSTEM: Model=Tablet 10\nType=", Text(menu, "System"));

            // Each click moves its setting one step: LinearToGamma to LUT, SOFT_FOG to
            // DEPTH_OF_FIELD, GEOMETRY to POSTPROCESS, and Default to Alternate.
            Click(menu, "ColorCorrection");
            Click(menu, "Depth");
            Click(menu, "Vignette");
            Click(menu, "Controls");
            // Setting isOn raises onValueChanged, and turning fog off sets
            // QualityManager.forceFogDisabled.
            menu.transform.Find("Fog").GetComponent<Toggle>().isOn = false;
            Assert.Equal("LUT", Text(menu, "ColorCorrectionText"));
            Assert.Equal("DEPTH_OF_FIELD", Text(menu, "DepthText"));
            Assert.True(depthOfField.enabled);
            Assert.Equal("POSTPROCESS", Text(menu, "VignetteText"));
            Assert.True(vignette.enabled);
            Assert.Equal("Alternate", Text(menu, "ControlsText"));
            Assert.True(QualityManager.forceFogDisabled);

            // The quality toggle puts each back as the quality has it.
            Click(menu, "Quality");
            // Low becomes High. The quality toggle writes its results to the "2" labels, and the
            // depth effect and the forced fog setting go back off.
            Assert.Equal("High", Text(menu, "QualityText"));
            Assert.Equal("SOFT_FOG", Text(menu, "DepthText2"));
            Assert.False(depthOfField.enabled);
            Assert.Equal("GEOMETRY", Text(menu, "VignetteText2"));
            Assert.Equal("LinearToGamma", Text(menu, "ColorCorrectionText2"));
            Assert.True(menu.transform.Find("Fog").GetComponent<Toggle>().isOn);
            Assert.False(QualityManager.forceFogDisabled);

            // The touch build's NGUI buttons do the same.
            UILabel fog = NguiButton<DisableFogButton>("Fog");
            UILabel colour = NguiButton<ToggleColorCorrectionButton>("ColorCorrection");
            UILabel depth = NguiButton<ToggleDepthButton>("Depth");
            UILabel vignetteLabel = NguiButton<ToggleVignetteButton>("Vignette");
            UILabel version = NguiButton<DisplayVersion>("Version");
            UILabel system = NguiButton<DisplaySystemInfo>("System");
            // One frame lets the NGUI behaviours fill their labels when they start.
            Boot.Frames(1);
            Assert.Equal("FOG: +", fog.text);
            Assert.Equal("VERSION: 0.7.744", version.text);
            // Both builds format the system line the same way.
            Assert.Equal(Text(menu, "System"), system.text);
            // Each call flips one setting, in the same steps as the uGUI clicks.
            fog.transform.parent.GetComponent<DisableFogButton>().ToggleDisabled();
            colour.transform.parent.GetComponent<ToggleColorCorrectionButton>().ToggleEnabled();
            depth.transform.parent.GetComponent<ToggleDepthButton>().ToggleEnabled();
            vignetteLabel.transform.parent.GetComponent<ToggleVignetteButton>().ToggleEnabled();
            Assert.Equal("FOG: -", fog.text);
            Assert.True(QualityManager.forceFogDisabled);
            Assert.Equal("COL CRCT: LUT", colour.text);
            Assert.Equal("DOF: DEPTH_OF_FIELD", depth.text);
            Assert.True(depthOfField.enabled);
            Assert.EndsWith("POSTPROCESS", vignetteLabel.text);
        }

        // The level's checkpoints, in the active zone, and the two players somewhere else.
        static List<Checkpoint> Checkpoints(int count)
        {
            // Checkpoints are parented to the active zone, where the warp menus look for them.
            Transform zone = ZoneManager.Instance.ActiveZoneObject.transform;
            var list = new List<Checkpoint>();
            // They are created from the highest index down and each is inserted at the front. With
            // 11, Checkpoint10 is made first at x = 100, yet list[0] is Checkpoint0, so the menus
            // must order by index, not by creation.
            for (int i = count - 1; i >= 0; --i)
            {
                GameObject go = new GameObject("Checkpoint" + i);
                go.transform.SetParent(zone, false);
                go.transform.position = new Vector3(10f * i, 1f, 0f);
                Checkpoint checkpoint = go.AddComponent<Checkpoint>();
                checkpoint.m_index = i;
                list.Insert(0, checkpoint);
            }
            // Both players are registered at the origin, away from any checkpoint.
            PlayerManager.RegisterPlayer(ActorType.Girl, new GameObject("Girl"));
            PlayerManager.RegisterPlayer(ActorType.Companion, new GameObject("Fox"));
            return list;
        }

        static void AssertPlayersAt(Checkpoint checkpoint)
        {
            // Players land two units above the checkpoint; checkpoint 3 at (30, 1, 0) gives (30,
            // 3, 0).
            Vector3 expected = checkpoint.transform.position + new Vector3(0f, 2f, 0f);
            Assert.Equal(expected, PlayerManager.GetPlayer(ActorType.Girl).transform.position);
            Assert.Equal(expected, PlayerManager.GetPlayer(ActorType.Companion).transform.position);
        }

        [Fact]
        public void TheWarpMenusListTheCheckpointsInOrderAndMoveBothPlayersToTheOneChosen()
        {
            Pages.ToTitle();
            // Eleven checkpoints make the indices reach two digits, so 10 must come after 9 in the
            // lists.
            List<Checkpoint> checkpoints = Checkpoints(11);

            // The uGUI menu, over the pause menu: a button a checkpoint; one takes the players
            // there and resumes the game.
            Pages.Press(Pages.Pause);
            MenuUIPage page = Object.Instantiate(Pages.Page<MenuUIPage>("Warp"), Pages.UI.m_canvasRoot);
            DebugWarpButton buttonPrefab = Engine.CreatePrefab("WarpButton").AddComponent<DebugWarpButton>();
            MenuPrefabs.Child(buttonPrefab.gameObject, "Text").AddComponent<Text>();
            GameObject grid = MenuPrefabs.Child(page.gameObject, "Grid");
            GameObject warp = MenuPrefabs.Child(page.gameObject, "WarpList");
            // The list is kept inactive until its private fields are set, so its enable sees them
            // filled.
            warp.SetActive(false);
            DebugWarpBehavior behaviour = warp.AddComponent<DebugWarpBehavior>();
            MenuPrefabs.Set(behaviour, "m_buttonPrefab", buttonPrefab);
            MenuPrefabs.Set(behaviour, "m_buttonGrid", grid.transform);
            Pages.UI.m_uiStack.Push(page);
            // Enabled, disabled and enabled again; the count asserted below shows that re-enabling
            // does not add a second set of buttons.
            warp.SetActive(true);
            warp.SetActive(false);
            warp.SetActive(true);
            DebugWarpButton[] buttons = grid.GetComponentsInChildren<DebugWarpButton>();
            // Button names use a two-digit index, CHECKPOINT_00 to CHECKPOINT_10, in index order.
            Assert.Equal(Enumerable.Range(0, 11).Select(i => "CHECKPOINT_" + i.ToString("D2")), buttons.Select(b => b.name));
            Assert.Equal("Checkpoint3", buttons[3].GetComponentInChildren<Text>().text);
            // A warp moves both players, resumes the game and empties the UI stack.
            buttons[3].onClick.Invoke();
            AssertPlayersAt(checkpoints[3]);
            Assert.False(GamestateManager.Instance.IsGamePaused());
            Assert.Equal(0, Pages.UI.m_uiStack.Count);

            // The touch build's NGUI menu, opened twice: a row a checkpoint each time.
            WarpToCheckpointMenuMobile menuPrefab = Engine.CreatePrefab("WarpMenu").AddComponent<WarpToCheckpointMenuMobile>();
            menuPrefab.gameObject.AddComponent<UIWidget>();
            menuPrefab.gameObject.AddComponent<TweenAlpha>();
            menuPrefab.m_grid = MenuPrefabs.Child(menuPrefab.gameObject, "Grid").AddComponent<UIGrid>();
            WarpToCheckpointButton rowPrefab = Engine.CreatePrefab("WarpRow").AddComponent<WarpToCheckpointButton>();
            rowPrefab.m_label = MenuPrefabs.Child(rowPrefab.gameObject, "Label").AddComponent<UILabel>();
            menuPrefab.m_buttonPrefab = rowPrefab;
            GamestateManager.Instance.SetPaused(true);
            // AddChild instantiates the prefab under the NGUI root; the rows are read from the
            // copy.
            WarpToCheckpointMenuMobile menu = NGUITools.AddChild(Pages.UI.m_root.gameObject, menuPrefab.gameObject).GetComponent<WarpToCheckpointMenuMobile>();
            menu.ResetInitShow();
            // Showing the menu a second time must replace the rows rather than add to them, so
            // eleven remain.
            menu.ResetInitShow();
            WarpToCheckpointButton[] rows = menu.m_grid.GetComponentsInChildren<WarpToCheckpointButton>();
            Assert.Equal(11, rows.Length);
            Assert.Equal("Checkpoint7", rows[7].m_label.text);
            // NGUI delivers clicks as an OnClick message, so SendMessage stands in for a tap.
            rows[7].SendMessage("OnClick");
            AssertPlayersAt(checkpoints[7]);
            // After warping, the menu hides its grid and unpauses.
            Assert.False(menu.m_grid.gameObject.activeSelf);
            Assert.False(GamestateManager.Instance.IsGamePaused());

            // Key 1 warps to the eleventh checkpoint.
            new GameObject("DebugWarpMenu").AddComponent<DebugWarpMenu>();
            // Alpha1 warps to index 10, the last of the eleven.
            Pages.Press(KeyCode.Alpha1);
            AssertPlayersAt(checkpoints[10]);

            // A scene target loads the scene it names.
            GameObject target = new GameObject("Boot");
            MenuPrefabs.Child(target, "Label").AddComponent<UILabel>();
            DebugWarpTarget sceneTarget = target.AddComponent<DebugWarpTarget>();
            // After one frame the target's label shows its object's name, which is also the scene
            // it will load.
            Boot.Frames(1);
            Assert.Equal("Boot", target.GetComponentInChildren<UILabel>().text);
            sceneTarget.GoToScene();
            Boot.Frames(1);
            Assert.Equal("Boot", Application.loadedLevelName);
            // Unity's overloaded == reports the destroyed target as null once the new scene has
            // replaced the old one.
            Assert.True(target == null);
        }
    }
}
