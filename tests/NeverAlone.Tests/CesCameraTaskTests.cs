/*
 * Tests the level-script camera tasks against a rig built the way the level camera prefab is
 * built. CameraRig assembles the camera, its controllers and its GUI child inside Engine.Build.
 * Shown adds a child that has a transparent renderer and a component. The first test links a long
 * set of camera tasks and checks the DynamicCamera, overlay, letterbox, lock and restore state as
 * the actions complete. The second checks that tasks with an empty curve or no target camera still
 * complete.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class CesCameraTaskTests
    {
        /// <summary>
        /// Creates a child of parent with the given name and gives it a MeshRenderer with an
        /// Unlit/Transparent material. It then adds T to the child and returns it. The CES overlay
        /// gets its renderer this way.
        /// </summary>
        static T Shown<T>(GameObject parent, string name) where T : Component
        {
            GameObject go = MenuPrefabs.Child(parent, name);
            go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
            return go.AddComponent<T>();
        }

        // The level's camera as its prefab holds it: the camera with its dynamic, locked and
        // transition controllers, depth of field and shake, and under it the GUI camera with the
        // aspect ratio, the letterbox bars and the overlays.
        internal static GameObject CameraRig(Transform focus)
        {
            // Assigned inside the Engine.Build callback and returned once Build returns.
            GameObject rig = null;
            Engine.Build(() =>
            {
                rig = new GameObject("CameraRig");
                Camera camera = rig.AddComponent<Camera>();
                rig.AddComponent<DynamicCamera>();
                rig.AddComponent<LockedCamera>();
                rig.AddComponent<CameraTransitionController>().m_camera = camera;
                rig.AddComponent<DepthOfField34>().objectFocus = focus;
                // The shake amount falls linearly from 1 to 0 over 0.1 s.
                rig.AddComponent<CameraShake>().m_shakeAmount = AnimationCurve.Linear(0f, 1f, 0.1f, 0f);
                rig.AddComponent<ZoneCamera>();
                GameObject gui = MenuPrefabs.Child(rig, "GUICamera");
                Camera ortho = gui.AddComponent<Camera>();
                ortho.orthographic = true;
                gui.AddComponent<AspectRatio>().m_orthoCamera = ortho;
                Letterbox letterbox = gui.AddComponent<Letterbox>();
                letterbox.m_orthoCamera = ortho;
                letterbox.m_top = MenuPrefabs.Child(gui, "Top");
                letterbox.m_top.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
                letterbox.m_bottom = MenuPrefabs.Child(gui, "Bottom");
                letterbox.m_bottom.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
                // The letterbox fade runs from 1 down to 0 over 0.2 s.
                letterbox.m_fadeCurve = AnimationCurve.Linear(0f, 1f, 0.2f, 0f);
                GUICamera guiCamera = gui.AddComponent<GUICamera>();
                guiCamera.m_letterbox = letterbox;
                guiCamera.m_overlayCES = Shown<CameraOverlay>(gui, "OverlayCES");
                // The overlay draws through the same orthographic GUI camera as the aspect ratio
                // and letterbox.
                guiCamera.m_overlayCES.m_orthoCamera = ortho;
            });
            return rig;
        }

        [Fact]
        public void AScriptOffsetsShakesOverlaysLetterboxesLerpsLocksRestoresAndBoundsTheCamera()
        {
            Boot.Start();
            GameObject girl = CesPlayerTaskTests.Girl();
            GameObject fox = CesPlayerTaskTests.Fox();
            GameObject rig = CameraRig(girl.transform);
            DynamicCamera dynamic = rig.GetComponent<DynamicCamera>();
            // Both extents start enforced, so the script's extents task has something to turn off.
            // After two frames both are expected false.
            dynamic.m_enforceXExtents = dynamic.m_enforceYExtents = true;
            Camera view = new GameObject("View").AddComponent<Camera>();
            view.transform.position = new Vector3(0f, 5f, -10f);
            view.fieldOfView = 30f;
            GameObject totem = new GameObject("Totem");
            totem.transform.position = new Vector3(8f, 0f, 0f);
            GameObject spirit = new GameObject("Spirit");
            Texture2D picture = new Texture2D(4, 4);
            Boot.Frames(1);
            int extents = 0;
            // Counts CameraExtentsReached events. Exactly two are expected after the first two
            // frames of the script.
            GameEventManager.Instance.Subscribe((e, s, a) => ++extents, GameEvent.CameraExtentsReached);

            CesScript script = new CesScript();
            CES2ActionTaskCameraExtents free = script.Task<CES2ActionTaskCameraExtents>();
            free.m_enforceXExtents = free.m_enforceYExtents = false;
            script.Action(free);
            CES2ActionTaskCameraOffset offset = script.Task<CES2ActionTaskCameraOffset>();
            // The X offset rises linearly from 0 to 2 over 0.2 s. Once the offset action
            // completes, the lock offset's x is expected to read 2 to three decimals.
            offset.m_offsetPositionX = AnimationCurve.Linear(0f, 0f, 0.2f, 2f);
            CES2Action offsetting = script.Action(offset);
            CES2ActionTaskCameraShake shake = script.Task<CES2ActionTaskCameraShake>();
            script.Action(shake);
            script.Action(script.Task<CES2ActionTaskCameraZoom>());
            CES2ActionTaskCameraOverlay overlay = script.Task<CES2ActionTaskCameraOverlay>();
            overlay.m_overlayTexture = picture;
            // The overlay alpha fades from 1 to 0 over 0.2 s. Two frames in it should still lie
            // between 0.5 and 1, and it should reach 0 when the action completes.
            overlay.m_camerafadeCurve = AnimationCurve.Linear(0f, 1f, 0.2f, 0f);
            CES2Action overlaying = script.Action(overlay);
            CES2ActionTaskLetterboxCamera letterbox = script.Task<CES2ActionTaskLetterboxCamera>();
            letterbox.m_showLetterbox = true;
            script.Action(letterbox);
            CES2ActionTaskRegisterBoundedCameraObject bound = script.Task<CES2ActionTaskRegisterBoundedCameraObject>();
            bound.m_boundToCameraSpace = spirit;
            bound.m_registerBoundedObject = true;
            // With subject type Other, the spirit object itself is expected in the dynamic
            // camera's m_keepOnScreen list.
            script.Action(bound).m_subjectType = CESSubjectType.Other;
            // Both players come loose from the camera: the girl on the first run.
            CES2ActionTaskBoundInactivePlayer unbind = script.Task<CES2ActionTaskBoundInactivePlayer>();
            unbind.m_boundGirlToCamera = unbind.m_boundCompanionToCamera = false;
            script.Action(unbind);

            CES2ActionTaskLerpCamera lerp = script.Task<CES2ActionTaskLerpCamera>();
            lerp.m_lerpToCamera = view;
            lerp.m_cameraLerpCurve = AnimationCurve.Linear(0f, 0f, 0.2f, 1f);
            // The lerp curve runs from 0 to 1 over 0.2 s. When it completes, the rig's position
            // must equal the view camera's position at (0, 5, -10) exactly.
            CES2Action lerping = script.Action(lerp);
            CES2ActionTaskLockCamera lockOn = script.Task<CES2ActionTaskLockCamera>();
            lockOn.m_cameraTargetLockSubject = totem;
            lockOn.m_cameraLockPositionOffset = new Vector3(0f, 2f, -6f);
            lockOn.m_cameraLockLerpCurve = AnimationCurve.Linear(0f, 0f, 0.2f, 1f);
            // Locking takes the lerp action as its second argument, and restoring takes locking.
            // The test waits for them in that order: lerp, then lock onto the totem, then restore.
            CES2Action locking = script.Action(lockOn, lerping);
            locking.m_subjectType = CESSubjectType.Other;
            CES2ActionTaskRestoreCamera restore = script.Task<CES2ActionTaskRestoreCamera>();
            restore.m_cameraLerpCurve = AnimationCurve.Linear(0f, 0f, 0.2f, 1f);
            CES2Action restoring = script.Action(restore, locking);

            // Two frames are enough for the immediate effects to show: extents off, spirit kept on
            // screen, cinematic mode on, a nonzero shake offset and the overlay texture set.
            Boot.Frames(2);
            Assert.False(dynamic.m_enforceXExtents);
            Assert.False(dynamic.m_enforceYExtents);
            Assert.Equal(2, extents);
            Assert.Contains(spirit, dynamic.m_keepOnScreen);
            Assert.False(dynamic.m_boundGirlPlayer);
            Assert.True(dynamic.m_boundCompanionPlayer);
            Assert.True(GamestateManager.Instance.CinematicMode);
            Assert.NotEqual(Vector3.zero, dynamic.m_shakePositionOffset);
            GUICamera gui = rig.GetComponentInChildren<GUICamera>();
            Assert.Same(picture, gui.OverlayCES.m_overlay);
            Assert.InRange(gui.OverlayCES.m_alpha, 0.5f, 1f);

            // RunUntil is given a one-second limit, and its result must be true.
            Assert.True(CesScript.RunUntil(() => lerping.IsComplete, 1f));
            Assert.Equal(view.transform.position, rig.transform.position);
            Assert.True(CesScript.RunUntil(() => offsetting.IsComplete && overlaying.IsComplete && locking.IsComplete, 1f));
            Assert.Equal(2f, dynamic.m_offset.m_offsetPositionLock.x, 3);
            Assert.Equal(0f, gui.OverlayCES.m_alpha, 3);
            Assert.Same(totem, rig.GetComponent<LockedCamera>().LockTarget);
            Assert.True(CesScript.RunUntil(() => restoring.IsComplete, 1f));
            // After the restore completes, the DynamicCamera is expected to leave its
            // CalculateValuesOnly mode.
            Assert.False(rig.GetComponent<DynamicCamera>().CalculateValuesOnly);
        }

        [Fact]
        public void AnOverlayWithoutKeysAndALerpWithoutACameraCompleteAndTheScriptRunsOn()
        {
            Boot.Start();
            GameObject girl = CesPlayerTaskTests.Girl();
            CameraRig(girl.transform);
            Boot.Frames(1);

            CesScript script = new CesScript();
            CES2ActionTaskCameraOverlay overlay = script.Task<CES2ActionTaskCameraOverlay>();
            // An AnimationCurve with no keys at all. The overlay action must still complete.
            overlay.m_camerafadeCurve = new AnimationCurve();
            CES2Action overlaying = script.Action(overlay);
            // A lerp task with no m_lerpToCamera set, and a zoom task left at its defaults.
            CES2Action lerping = script.Action(script.Task<CES2ActionTaskLerpCamera>());
            CES2Action zooming = script.Action(script.Task<CES2ActionTaskCameraZoom>());

            Assert.True(CesScript.RunUntil(() => overlaying.IsComplete && lerping.IsComplete && zooming.IsComplete, 1f));
            // The run must also pass WorldScene.NoExceptions.
            WorldScene.NoExceptions();
        }
    }
}
