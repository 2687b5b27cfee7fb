/*
 * Checks the camera system. One test covers the master camera's registration and focus, and
 * cameras taking over and handing back through ActivateCamera. Others cover timed transitions
 * between position-locked, target-locked and dynamic setups with their finished event, a blend
 * away from a destroyed target, a shake, and a spline camera with a volume that holds it still.
 * The first four tests load a chapter with WorldScene.Chapter; the spline test starts from
 * Boot.Start with its own objects. Time moves in 0.02 s steps, through Engine.Run for a span of
 * seconds or Boot.Frames for a frame count, and each test ends by checking that no exceptions were
 * logged.
 */
using System.Collections.Generic;
using UnityEngine;
using MIVIRO;
using Xunit;

namespace NeverAlone.Tests
{
    public class CameraTests
    {
        [Fact]
        public void TheZoneCameraIsTheMasterCameraFocusedOnThePlayerAndOtherCamerasTakeOver()
        {
            Zone zone = WorldScene.Chapter();
            GameObject master = Camera.main.gameObject;
            CameraManager cameras = CameraManager.Instance;
            Assert.Same(master, cameras.MasterCameraObject);
            Assert.Same(master.GetComponent<Camera>(), cameras.ActiveCamera);
            GameObject girl = WorldScene.Player(ActorType.Girl, new Vector3(4f, 0f, 0f));
            // 2 s is 100 frames at Boot.Dt, which gives the dynamic camera time to settle on her.
            Engine.Run(2f, Boot.Dt);
            // Looking at the girl, as the dynamic camera has it.
            Assert.True(Vector3.Distance(girl.transform.position, cameras.GetLookatPosition()) < 0.01f);

            // Back in the zone, the camera registers again and focuses on her.
            zone.gameObject.SetActive(false);
            zone.gameObject.SetActive(true);
            // Reactivation must point depth of field back at the girl and keep the same master
            // camera.
            Assert.Same(girl.transform, master.GetComponent<DepthOfField34>().objectFocus);
            Assert.Same(master, cameras.MasterCameraObject);

            // A cut-scene's own camera takes over, then hands back.
            GameObject cutscene = new GameObject("CutsceneCamera");
            cutscene.AddComponent<Camera>();
            // The cut-scene camera starts inactive, and activating it must make it the active
            // camera and switch the master off.
            cutscene.SetActive(false);
            cameras.ActivateCamera(cutscene);
            Assert.Same(cutscene, cameras.ActiveCameraObject);
            Assert.False(master.activeSelf);
            // A second one takes over from the first.
            GameObject closeUp = new GameObject("CloseUpCamera");
            closeUp.AddComponent<Camera>();
            // The close-up camera is not deactivated first. Taking over must switch off the
            // previous camera, the cut-scene one, not the master.
            cameras.ActivateCamera(closeUp);
            Assert.False(cutscene.activeSelf);
            // Passing null hands back to the master and switches off the camera that was active.
            cameras.ActivateCamera(null);
            Assert.False(closeUp.activeSelf);
            Assert.Same(master, cameras.ActiveCameraObject);
            Assert.False(cutscene.activeSelf);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void TransitionsBlendTheCameraToEachSetupAndHandItOver()
        {
            WorldScene.Chapter();
            GameObject master = Camera.main.gameObject;
            CameraTransitionController transitions = master.GetComponent<CameraTransitionController>();
            LockedCamera locked = master.GetComponent<LockedCamera>();
            DynamicCamera dynamic = master.GetComponent<DynamicCamera>();
            DepthOfField34 dof = master.GetComponent<DepthOfField34>();
            GameObject girl = WorldScene.Player(ActorType.Girl, Vector3.zero);
            Transform overlook = new GameObject("Overlook").transform;
            overlook.position = new Vector3(30f, 10f, -20f);
            overlook.rotation = Quaternion.LookRotation(-overlook.position);
            Transform totem = new GameObject("Totem").transform;
            Boot.Frames(5);
            int finished = 0;
            // A linear ramp from 0 to 1 over 1 s, so each blend lasts about a second and a 1.1 s
            // run passes its end.
            AnimationCurve second = AnimationCurve.Linear(0f, 0f, 1f, 1f);

            // Up to the overlook, narrowing the view and focusing on the totem.
            Vector3 start = master.transform.position;
            // A new handler is added before each transition. The counts 1, 2 and 3 below expect
            // each handler to fire once, not again on later transitions.
            transitions.TransitionFinishedOccurred += () => ++finished;
            transitions.TransitionTo(new CameraInfo { m_state = CameraState.LockedToPosition, m_transform = overlook, m_fov = 30f, m_focusTarget = totem }, second);
            Engine.Run(0.5f, Boot.Dt);
            Vector3 halfway = master.transform.position;
            // Halfway through the blend, the camera must be more than 5 m from both its start and
            // the overlook.
            Assert.True(Vector3.Distance(halfway, start) > 5f && Vector3.Distance(halfway, overlook.position) > 5f);
            // While blending, focus is on an intermediate object named FocusOnMe. It moves to the
            // totem only at the end.
            Assert.Equal("FocusOnMe", dof.objectFocus.name);
            Engine.Run(0.6f, Boot.Dt);
            Assert.Equal(overlook.position, master.transform.position);
            Assert.Equal(30f, master.GetComponent<Camera>().fieldOfView);
            Assert.Same(totem, dof.objectFocus);
            Assert.Equal(1, finished);

            // Then locked on the girl, following her as she goes.
            transitions.TransitionFinishedOccurred += () => ++finished;
            transitions.TransitionTo(new CameraInfo { m_state = CameraState.LockedToTarget, m_lookat = girl.transform, m_offsetLookat = Vector3.up, m_offsetPosition = new Vector3(0f, 3f, -10f) }, second);
            Engine.Run(1.1f, Boot.Dt);
            Assert.Equal(2, finished);
            Assert.Same(girl, locked.LockTarget);
            girl.transform.position = new Vector3(5f, 0f, 0f);
            // The camera gets 3 s to catch up after she moves to x 5.
            Engine.Run(3f, Boot.Dt);
            // Her position (5, 0, 0), plus the up look-at offset (0, 1, 0), plus the (0, 3, -10)
            // position offset, gives the expected (5, 4, -10).
            Assert.True(Vector3.Distance(new Vector3(5f, 4f, -10f), master.transform.position) < 0.05f);

            // And back to the dynamic camera.
            transitions.TransitionFinishedOccurred += () => ++finished;
            transitions.TransitionTo(new CameraInfo { m_state = CameraState.Dynamic }, second);
            Engine.Run(1.1f, Boot.Dt);
            Assert.Equal(3, finished);
            // At the end of the blend back, the dynamic camera drives the transform again instead
            // of only computing values.
            Assert.False(dynamic.CalculateValuesOnly);
            Assert.Equal(dynamic.PositionDynamic, master.transform.position);
            // The GUI camera's bars keep the picture at 16:9.
            AspectRatio aspect = master.GetComponentInChildren<AspectRatio>();
            // The unused share of the height is 1 − aspect × 9/16. For example, an aspect of 4:3
            // gives 1 − 0.75 = 0.25, so each of the two bars is Screen.height × 0.125.
            float bars = 1f - (aspect.m_orthoCamera.aspect * 9f / 16f);
            Assert.Equal(Screen.height * bars / 2f, aspect.LetterboxOffset.y, 2);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void ABlendFromATargetThatIsGoneStillHandsTheCameraOver()
        {
            WorldScene.Chapter();
            GameObject master = Camera.main.gameObject;
            CameraTransitionController transitions = master.GetComponent<CameraTransitionController>();
            WorldScene.Player(ActorType.Girl, Vector3.zero);
            GameObject lantern = new GameObject("Lantern");
            Boot.Frames(5);
            AnimationCurve second = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            transitions.TransitionTo(new CameraInfo { m_state = CameraState.LockedToTarget, m_lookat = lantern.transform, m_offsetPosition = new Vector3(0f, 0f, -5f) }, second);
            Engine.Run(1.1f, Boot.Dt);

            // The lantern burns out while the camera leaves it for the dynamic camera.
            int finished = 0;
            transitions.TransitionFinishedOccurred += () => ++finished;
            // The lantern is destroyed just after the blend away from it starts. Object.Destroy
            // takes effect at the end of the frame, so the blend runs without its source.
            transitions.TransitionTo(new CameraInfo { m_state = CameraState.Dynamic }, second);
            Object.Destroy(lantern);
            Engine.Run(1.1f, Boot.Dt);
            // One finished event and a live dynamic camera show the hand-over still completed.
            Assert.Equal(1, finished);
            Assert.False(master.GetComponent<DynamicCamera>().CalculateValuesOnly);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void AShakeJoltsTheCameraAlongItsCurveThenStops()
        {
            WorldScene.Chapter();
            GameObject master = Camera.main.gameObject;
            DynamicCamera dynamic = master.GetComponent<DynamicCamera>();
            Boot.Frames(2);

            // A flat curve of 0.5 lasting 0.5 s, so each jolt should be no larger than 0.5.
            master.GetComponent<CameraShake>().Shake(AnimationCurve.Linear(0f, 0.5f, 0.5f, 0.5f));
            var jolts = new List<float>();
            for (int i = 0; i < 10; ++i)
            {
                Boot.Frames(1);
                jolts.Add(dynamic.m_shakePositionOffset.magnitude);
                // Each frame, the dynamic camera and the transition controller must hold the same
                // shake offset.
                Assert.Equal(dynamic.m_shakePositionOffset, master.GetComponent<CameraTransitionController>().m_shakePositionOffset);
            }
            Assert.All(jolts, j => Assert.InRange(j, 0f, 0.5f));
            Assert.True(jolts.Exists(j => j > 0.05f));
            // After another 0.5 s, 0.7 s in total, the curve has ended and the offset must be
            // exactly zero.
            Engine.Run(0.5f, Boot.Dt);
            Assert.Equal(Vector3.zero, dynamic.m_shakePositionOffset);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void ASplineCameraFollowsThePlayerAlongItsPathAndAVolumeChangesHowItFollows()
        {
            Boot.Start();
            GameObject girl = WorldScene.Player(ActorType.Girl, Vector3.zero);
            // A path along the valley, five up and ten back.
            BezierCurve path = new GameObject("Path").AddComponent<BezierCurve>();
            // A straight path at height 5 and depth -10 from x 0 to 100, so the expected camera
            // position is (girl's x, 5, -10).
            path.points.Add(new BezierPoint { position = new Vector3(0f, 5f, -10f) });
            path.points.Add(new BezierPoint { position = new Vector3(100f, 5f, -10f) });
            PathGuide guide = path.gameObject.AddComponent<PathGuide>();
            GameObject eye = new GameObject("SplineCamera");
            eye.AddComponent<Camera>();
            eye.transform.position = new Vector3(0f, 5f, -10f);
            SplineCamera follow = eye.AddComponent<SplineCamera>();
            follow.pathGuide = guide;
            follow.target = girl.transform;
            // The camera keeps the path's height instead of following her y.
            follow.followTargetY = false;
            // Past x 20 the camera holds still while she is inside.
            GameObject hold = new GameObject("Hold");
            hold.transform.position = new Vector3(25f, 0f, 0f);
            BoxCollider box = hold.AddComponent<BoxCollider>();
            box.size = new Vector3(10f, 4f, 4f);
            box.isTrigger = true;
            CameraModTrigger mods = hold.AddComponent<CameraModTrigger>();
            MenuPrefabs.Set(mods, "m_targetCamera", eye.transform);
            MenuPrefabs.Set(mods, "m_triggerTarget", girl.transform);
            MenuPrefabs.Set(mods, "m_Lerp", 0f);
            Boot.Frames(1);

            girl.transform.position = new Vector3(10f, 0f, 0f);
            Engine.Run(1f, Boot.Dt);
            // One second after she moves to x 10, the camera must be at x 10 on the path.
            Assert.True(Vector3.Distance(new Vector3(10f, 5f, -10f), eye.transform.position) < 0.01f);
            girl.transform.position = new Vector3(25f, 0f, 0f);
            Boot.Frames(2);
            // Two frames after she enters the volume, the camera is still short of x 20, and for
            // the next second its x must not change.
            float held = eye.transform.position.x;
            Engine.Run(1f, Boot.Dt);
            Assert.True(held < 20f);
            Assert.Equal(held, eye.transform.position.x);
            // Once she leaves the volume at x 40, the camera must catch up within 1 s.
            girl.transform.position = new Vector3(40f, 0f, 0f);
            Engine.Run(1f, Boot.Dt);
            Assert.True(Vector3.Distance(new Vector3(40f, 5f, -10f), eye.transform.position) < 0.01f);
            WorldScene.NoExceptions();
        }
    }
}
