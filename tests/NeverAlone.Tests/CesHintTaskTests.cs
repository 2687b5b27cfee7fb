/*
 * Tests hint and popup actions against a UIManager whose tooltip and co-op popup Popups builds in
 * code. One script shows a tooltip, a world-anchored hint image for 0.3 s and a timed hint for 0.2
 * s. A co-op popup is listed after both hints. The asserts follow that order, from the tooltip
 * text to the popup pausing the game. A second test rolls the credits and expects the action to
 * complete only after their scroll time has passed.
 */
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class CesHintTaskTests
    {
        /// <summary>
        /// Builds a child GameObject with a T component. NGUI's UILabel and UITexture are widgets
        /// themselves, so a separate UIWidget is added only for other types such as TweenAlpha.
        /// </summary>
        static T Widget<T>(Transform parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent;
            if (!typeof(UIWidget).IsAssignableFrom(typeof(T)))
                go.AddComponent<UIWidget>();
            return go.AddComponent<T>();
        }

        // The UIManager's tooltip and co-op popup, as its prefab holds them.
        static UIManager Popups()
        {
            // Fills each tooltip and popup field the actions write to. The tooltip gets two text
            // labels plus three button labels and glyphs; the co-op popup gets a glyph background
            // and text.
            UIManager ui = Game.AcquireComponent<UIManager>();
            Transform root = ui.m_root;
            ui.m_tooltip = Widget<TweenAlpha>(root, "Tooltip");
            Transform tip = ui.m_tooltip.transform;
            ui.m_tooltipTextMouseKey = Widget<UILabel>(tip, "TextMouseKey");
            ui.m_tooltipTextGamepad = Widget<UILabel>(tip, "TextGamepad");
            ui.m_tooltipBtnCText = Widget<UILabel>(tip, "ButtonCText");
            ui.m_tooltipBtnLText = Widget<UILabel>(tip, "ButtonLText");
            ui.m_tooltipBtnRText = Widget<UILabel>(tip, "ButtonRText");
            ui.m_tooltipBtnC = Widget<UITexture>(tip, "ButtonC");
            ui.m_tooltipBtnL = Widget<UITexture>(tip, "ButtonL");
            ui.m_tooltipBtnR = Widget<UITexture>(tip, "ButtonR");
            ui.m_coopPopup = Widget<TweenAlpha>(root, "CoopPopup");
            ui.m_coopGlyphBkgd = Widget<UITexture>(ui.m_coopPopup.transform, "GlyphBackground");
            ui.m_coopGlyphText = Widget<UILabel>(ui.m_coopPopup.transform, "GlyphText");
            return ui;
        }

        [Fact]
        public void AScriptShowsATooltipAHintImageAHintAfterItsTimeAndTheCoopPopup()
        {
            Boot.Start();
            UIManager ui = Popups();
            // The UIManager's NGUI camera draws the HUD; the hint image prefab is on its layer.
            GameObject hud = UICamera.FindCameraForLayer(5).gameObject;
            GameObject imagePrefab = Engine.CreatePrefab("HintImage");
            imagePrefab.layer = 5;
            imagePrefab.AddComponent<UIWidget>();
            imagePrefab.AddComponent<TweenAlpha>();
            imagePrefab.AddComponent<TweenColor>();
            imagePrefab.AddComponent<HintItemInHUD>();
            Transform rock = new GameObject("Rock").transform;
            Boot.Frames(1);

            CesScript script = new CesScript();
            CES2ActionTaskTooltipPopup tooltip = script.Task<CES2ActionTaskTooltipPopup>();
            tooltip.m_tooltipText = "Tutorial.Jump";
            tooltip.m_show = true;
            script.Action(tooltip);
            CES2ActionTaskGameplayHintImg image = script.Task<CES2ActionTaskGameplayHintImg>();
            image.m_imagePrefab = imagePrefab;
            image.m_worldSpaceLocation = rock;
            image.m_duration = 0.3f;
            CES2Action showing = script.Action(image);
            CES2ActionTaskGameplayHint hint = script.Task<CES2ActionTaskGameplayHint>();
            // A Time hint stores how long it ran under m_varKey. With a 0.2 s duration the
            // variable is expected between 0.2 and 0.26; the upper bound leaves room for the frame
            // that ends it.
            hint.m_hintType = CES2ActionTaskGameplayHint.HintType.Time;
            hint.m_varKey = "JumpHintTime";
            hint.m_duration = 0.2f;
            CES2Action hinting = script.Action(hint);
            // The co-op popup pauses the game until the second player answers it: it comes last.
            CES2Action coop = script.Action(script.Task<CES2ActionTaskCoopPopup>(), hinting, showing);

            Boot.Frames(2);
            // The tooltip text is expected on the gamepad label, the variant in use in this setup.
            Assert.Equal("Tutorial.Jump", ui.m_tooltipTextGamepad.text);
            Assert.True(ui.m_tooltipTextGamepad.gameObject.activeSelf);
            // The hint image is expected to be instantiated under the HUD camera and aimed at the
            // rock.
            HintItemInHUD shown = hud.GetComponentInChildren<HintItemInHUD>();
            Assert.NotNull(shown);
            Assert.Same(rock, shown.Target);
            // While the hints show, the Horizontal2 prompt flag is expected to be set on the
            // UIManager.
            Assert.True(InputAction.IsSet(InputAction.Action.Horizontal2, ui.inputActionPromptFlags));
            Assert.False(hinting.IsComplete);

            Assert.True(CesScript.RunUntil(() => hinting.IsComplete, 1f));
            Assert.InRange(Game.Acquire<VariableDatabase>().GetFloatValue("JumpHintTime"), 0.2f, 0.26f);
            Assert.True(CesScript.RunUntil(() => showing.IsComplete, 1f));
            // A frame after the image action completes, its HUD instance is expected to be gone.
            Boot.Frames(1);
            Assert.Null(hud.GetComponentInChildren<HintItemInHUD>());
            Assert.True(coop.IsComplete);
            // The image's prompt is gone; the popup's, for the second player's answer, is shown.
            Assert.Equal(InputAction.Set(InputAction.Action.Toggle, 0), ui.inputActionPromptFlags);
            Assert.False(ui.UICanPause);
            Assert.True(GamestateManager.Instance.IsGamePaused());
        }
        [Fact]
        public void AScriptRollsTheCreditsUntilTheyHaveScrolled()
        {
            Boot.Start();
            UIManager ui = Game.AcquireComponent<UIManager>();
            CesScript script = new CesScript();
            CES2Action rolling = script.Action(script.Task<CES2ActionTaskRollCredits>());

            Boot.Frames(2);
            Assert.True(ui.CreditsShowing);
            Assert.False(rolling.IsComplete);
            // Scroll time scales with screen height against a 1080 base. On a 1080-pixel screen
            // with an m_duration of d, this runs d + 1 seconds in 0.25 s steps, the extra second
            // as margin.
            Engine.Run(ui.m_creditsMenuPrefab.GetComponent<CreditsMenu>().m_duration * Screen.height / 1080f + 1f, 0.25f);
            Assert.True(rolling.IsComplete);
            // The credits stay up until one frame after the action completes.
            Boot.Frames(1);
            Assert.False(ui.CreditsShowing);
        }
    }
}
