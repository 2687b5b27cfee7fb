/*
 * Checks the screen-space overlays and camera helpers: letterbox bars, a picture overlay, the
 * dying veil, colour-correction and shader-tools blits, and cameras that copy or follow another
 * camera. Each test sets up a chapter or a bare boot, attaches components to the GUI orthographic
 * camera or the main camera, then advances time with Boot.Frames or Engine.Run. Results are read
 * from materials, GameObject activity, GamestateManager and InputSystem state, the recorded GUI
 * controls and Engine.ScreenBlits. Blitted looks up the material used to blit a given source
 * texture to the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using NeverAlone;
using Xunit;

namespace NeverAlone.Tests
{
    public class OverlayTests
    {
        // A quad in front of the GUI camera, its material showing _Color.
        static GameObject Quad(Camera gui, string name, float alpha)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(gui.transform, false);
            // Each quad gets its own material instance with black colour and the given alpha, so
            // fades can be read from material.color.a.
            go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent")) { color = new Color(0f, 0f, 0f, alpha) };
            return go;
        }

        static Camera GuiCamera()
        {
            // The GUI camera is the orthographic camera held by the AspectRatio component under
            // the main camera.
            return Camera.main.GetComponentInChildren<AspectRatio>().m_orthoCamera;
        }

        [Fact]
        public void TheLetterboxSlidesItsBarsInForACinematicAndOutAgain()
        {
            WorldScene.Chapter();
            Camera gui = GuiCamera();
            Letterbox letterbox = null;
            Engine.Build(() =>
            {
                letterbox = gui.gameObject.AddComponent<Letterbox>();
                letterbox.m_orthoCamera = gui;
                letterbox.m_top = Quad(gui, "Top", 1f);
                letterbox.m_bottom = Quad(gui, "Bottom", 1f);
                // Authored for hiding: from full to none over a second.
                letterbox.m_fadeCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
                letterbox.m_shrinkCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            });
            Boot.Frames(1);
            // Before any Show call, the bars start inactive.
            Assert.False(letterbox.m_top.activeSelf);
            GamestateManager state = GamestateManager.Instance;

            letterbox.Show(true);
            Assert.True(state.CinematicMode);
            Engine.Run(0.5f, Boot.Dt);
            float alpha = letterbox.m_top.GetComponent<Renderer>().material.color.a;
            // Although the curves are authored from 1 down to 0, showing is expected to move alpha
            // upward; half a second in, it sits in the middle band.
            Assert.InRange(alpha, 0.3f, 0.7f);
            Engine.Run(0.6f, Boot.Dt);
            Assert.Equal(1f, letterbox.m_bottom.GetComponent<Renderer>().material.color.a);
            // A fifth of the screen's half height at the top, as much at the bottom.
            Assert.Equal(gui.orthographicSize * 0.2f, letterbox.m_top.transform.localScale.y, 3);

            letterbox.Show(false);
            Engine.Run(0.5f, Boot.Dt);
            Assert.True(state.CinematicMode);
            Engine.Run(0.6f, Boot.Dt);
            // Cinematic mode is still on half way through hiding and goes off only once the 1 s
            // curve has finished.
            Assert.False(state.CinematicMode);
            Assert.False(letterbox.m_top.activeSelf);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void AnOverlayShowsItsPictureThenFadesAwayAndGivesTheInputBack()
        {
            WorldScene.Chapter();
            Camera gui = GuiCamera();
            CameraOverlay overlay = null;
            Engine.Build(() =>
            {
                overlay = Quad(gui, "Overlay", 0f).AddComponent<CameraOverlay>();
                overlay.m_orthoCamera = gui;
            });
            Boot.Frames(1);
            Assert.False(overlay.gameObject.activeSelf);
            Material material = overlay.GetComponent<Renderer>().material;

            // A script puts up a drawing over the screen and holds the player.
            Texture2D drawing = new Texture2D(64, 64) { name = "Scrimshaw" };
            overlay.Overlay = drawing;
            overlay.Alpha = 1f;
            InputSystem.SetPlayerInputIgnored(true);
            Boot.Frames(1);
            Assert.True(overlay.gameObject.activeSelf);
            Assert.Same(drawing, material.mainTexture);
            Assert.Equal(1f, material.color.a);
            // The orthographic size is half the view height, so twice it spans the whole screen.
            Assert.Equal(gui.orthographicSize * 2f, overlay.transform.localScale.y);

            overlay.Fade(AnimationCurve.Linear(0f, 1f, 0.5f, 0f), true);
            Engine.Run(0.25f, Boot.Dt);
            Assert.InRange(material.color.a, 0.3f, 0.7f);
            // Input stays ignored while the fade is still running.
            Assert.True(InputSystem.IsPlayerInputIgnored());
            Engine.Run(0.4f, Boot.Dt);
            Assert.False(overlay.gameObject.activeSelf);
            Assert.False(InputSystem.IsPlayerInputIgnored());
            WorldScene.NoExceptions();
        }

        [Fact]
        public void TheVeilDarkensTheScreenWhileTheGirlDies()
        {
            WorldScene.Chapter();
            Texture2D dying = new Texture2D(8, 8) { name = "DyingVeil" };
            Engine.Build(() =>
            {
                CameraVeil veil = Camera.main.gameObject.AddComponent<CameraVeil>();
                MenuPrefabs.Set(veil, "m_dyingTexture", dying);
                MenuPrefabs.Set(veil, "m_dyingCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
                MenuPrefabs.Set(veil, "m_respawnCurve", AnimationCurve.Linear(0f, 1f, 1f, 0f));
            });
            WorldScene.Player(ActorType.Girl, Vector3.zero);
            Boot.Frames(2);
            // Before the death, no veil control has been drawn.
            Assert.DoesNotContain(GUI.Controls, c => c.Text == "DyingVeil");

            Game.AcquireComponent<SaveLoadManager>().SoftReset(PlayerResetType.DeathGirl);
            Engine.Run(0.5f, Boot.Dt);
            GUIControl veiled = GUI.Controls.Find(c => c.Kind == "Texture" && c.Text == "DyingVeil");
            Assert.NotNull(veiled);
            Assert.Equal(Screen.width, veiled.Rect.width);
            // A quarter of the way through dying, the veil is 0.25 x 1.2 opaque.
            Assert.Equal(GamestateManager.Instance.GamestateProgress * 1.2f, veiled.Color.a, 2);
            WorldScene.NoExceptions();
        }

        /// <summary>
        /// If no blit used the source, Find returns a default pair with a null key and Assert.Same
        /// fails. A null material in a found blit means a plain copy with no shader.
        /// </summary>
        static Material Blitted(RenderTexture source)
        {
            KeyValuePair<Texture, Material> blit = Engine.ScreenBlits.Find(b => b.Key == source);
            Assert.Same(source, blit.Key);
            return blit.Value;
        }

        [Fact]
        public void ColourCorrectionBlitsTheCompositionAsItsModeSays()
        {
            WorldScene.Chapter();
            ColorCorrectionCamera correction = Camera.main.GetComponent<ColorCorrectionCamera>();
            AmplifyColorEffect lut = correction.gameObject.AddComponent<AmplifyColorEffect>();
            // The world camera renders into the composition that the main camera puts on screen.
            RenderTexture composition = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.Default);
            GameObject world = new GameObject("WorldCamera");
            world.AddComponent<Camera>();
            world.AddComponent<ColorCorrectionParticipantCamera>().SetColorCorrectionTexture(composition);
            correction.SetColorCorrectionTexture(composition);
            // Setting the participant's texture makes it the world camera's render target.
            Assert.Same(composition, world.GetComponent<Camera>().targetTexture);
            // The quality settings ask for linear-to-gamma correction, through the camera's material.
            Boot.Frames(1);
            Assert.Equal(ColorCorrectionCamera.Mode.LinearToGamma, ColorCorrectionCamera.mode);
            Assert.Equal("Hidden/LinearToGamma", Blitted(composition).shader.name);
            Assert.False(lut.enabled);

            ColorCorrectionCamera.ToggleOverrideMode();
            Boot.Frames(1);
            Assert.Equal(ColorCorrectionCamera.Mode.LUT, ColorCorrectionCamera.mode);
            Assert.True(lut.enabled);
            Assert.Null(Blitted(composition));
            ColorCorrectionCamera.ToggleOverrideMode();
            Assert.Equal(ColorCorrectionCamera.Mode.None, ColorCorrectionCamera.mode);
            Assert.False(lut.enabled);
            // The mode is static, so it is restored to LinearToGamma for the tests that run after
            // this one.
            ColorCorrectionCamera.OverrideMode(ColorCorrectionCamera.Mode.LinearToGamma);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void TheShaderToolsCamerasBlitThroughTheirMaterialUntilToggled()
        {
            Boot.Start();
            Material post = new Material(Shader.Find("Hidden/Post"));
            GameObject final = new GameObject("FinalCamera");
            final.AddComponent<Camera>().depth = 1f;
            ShaderToolsColorCorrectionFinalCamera finalCamera = final.AddComponent<ShaderToolsColorCorrectionFinalCamera>();
            finalCamera.m_postProcess = post;
            GameObject scene = new GameObject("SceneCamera");
            Camera sceneCamera = scene.AddComponent<Camera>();
            scene.AddComponent<ShaderToolsColorCorrectionCamera>().m_finalCamera = finalCamera;
            Boot.Frames(1);
            RenderTexture target = sceneCamera.targetTexture;
            Assert.Equal(Screen.width, target.width);
            Assert.Same(post, Blitted(target));

            GUI.Click("Toggle");
            Boot.Frames(2);
            Assert.Null(Blitted(target));
            WorldScene.NoExceptions();
        }

        [Fact]
        public void TheCameraUtilitiesFollowTheirCamera()
        {
            Boot.Start();
            Camera main = Camera.main;
            main.fieldOfView = 50f;
            // A second camera that keeps the main one's view, a backdrop as wide as the view, the
            // aiming camera, and the debug fly camera.
            GameObject sky = new GameObject("SkyCamera");
            sky.AddComponent<Camera>();
            sky.AddComponent<SyncCameraPerspective>();
            SyncScaleToCameraAspect backdrop = new GameObject("Backdrop").AddComponent<SyncScaleToCameraAspect>();
            backdrop.m_camera = main;
            GameObject aim = new GameObject("AimCamera");
            aim.AddComponent<Camera>();
            aim.AddComponent<TargettingCamera>();
            aim.transform.position = new Vector3(0f, 0f, -10f);
            FreeFloatingCamera fly = new GameObject("FlyCamera").AddComponent<FreeFloatingCamera>();
            Boot.Frames(1);
            Assert.Equal(50f, sky.GetComponent<Camera>().fieldOfView);
            Assert.Equal(main.aspect, backdrop.transform.localScale.x);
            Transform target = new GameObject("Target").transform;
            target.position = new Vector3(3f, 2f, 5f);
            Vector3 centre = TargettingCamera.ScreenToWorldPointAtDepthOf(new Vector2(Screen.width / 2f, Screen.height / 2f), target);
            // The centre of the screen, taken at the depth of a target at z = 5, is expected to
            // land on (0, 0, 5), on the aiming camera's axis.
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, 5f), centre) < 0.001f);

            main.fieldOfView = 35f;
            Input.SetAxis("Vertical", 1f);
            Boot.Frames(2);
            Assert.Equal(35f, sky.GetComponent<Camera>().fieldOfView);
            // Two frames with Vertical held at 1 are expected to move the fly camera from the
            // origin to z = 1.
            Assert.Equal(new Vector3(0f, 0f, 1f), fly.transform.position);
            WorldScene.NoExceptions();
        }
    }
}
