/*
 * Tests switching things on and off by distance from the view. ZoneAreaManager activates areas
 * inside the camera's frustum at the player's depth, and a teleport keeps its target area on for
 * three seconds. GameObjectDisabler switches off components on distant objects unless they are
 * exempt. Area and Snow build areas and particle objects under the manager, and Wolf builds a
 * distant character with an animator, AI and a renderer child. The tests step frames or simulated
 * time, then check isActive, activeSelf and enabled flags.
 */
using UnityEngine;
using NeverAlone;
using Xunit;

namespace NeverAlone.Tests
{
    public class ZoneAreaTests
    {
        /// <summary>
        /// A 10-unit cube area parented to the manager, with its centre and size set inside
        /// Engine.Build.
        /// </summary>
        static ZoneArea Area(ZoneAreaManager manager, string name, Vector3 center)
        {
            ZoneArea area = null;
            Engine.Build(() =>
            {
                area = new GameObject(name).AddComponent<ZoneArea>();
                area.transform.parent = manager.transform;
                area.m_center = center;
                area.m_size = new Vector3(10f, 10f, 10f);
            });
            return area;
        }

        /// <summary>
        /// A particle object under an area at a world position. Its activeSelf shows whether it was
        /// kept on as near or switched off as far.
        /// </summary>
        static GameObject Snow(ZoneArea area, Vector3 position)
        {
            GameObject go = new GameObject("Snow");
            go.transform.parent = area.transform;
            go.transform.position = position;
            go.AddComponent<ParticleSystem>();
            return go;
        }

        [Fact]
        public void TheAreasInTheCamerasViewAreActiveAndTheirFarObjectsAreNot()
        {
            Boot.Start();
            // The level's areas under their manager, seen by a camera ten units in front of the
            // girl, whose frustum box is taken at her depth.
            ZoneAreaManager manager = new GameObject("ZoneAreas").AddComponent<ZoneAreaManager>();
            GameObject eye = new GameObject("FrustumCamera");
            eye.transform.parent = manager.transform;
            // The camera is at z = -10, and the girl becomes its focal object, so the frustum is
            // taken at her depth of z = 0.
            eye.transform.position = new Vector3(0f, 0f, -10f);
            eye.AddComponent<CameraFrustumAtDepth>();
            eye.AddComponent<UsePlayerForCameraFrustrumDepth>();
            ZoneArea here = Area(manager, "Here", Vector3.zero);
            ZoneArea there = Area(manager, "There", new Vector3(100f, 0f, 0f));
            GameObject nearSnow = Snow(here, new Vector3(5f, 0f, 0f));
            // This snow is inside the active area's hierarchy but 40 units out, beyond the view at
            // that depth, so it is switched off while the one at x = 5 stays on.
            GameObject farSnow = Snow(here, new Vector3(40f, 0f, 0f));
            Health wolf = new GameObject("Wolf").AddComponent<Health>();
            wolf.transform.parent = there.transform;
            Transform marker = new GameObject("Marker").transform;
            marker.position = new Vector3(100f, 0f, 0f);
            Boot.Frames(1);
            GameObject girl = WorldScene.Player(ActorType.Girl, Vector3.zero);
            GameObject fox = WorldScene.Player(ActorType.Companion, Vector3.zero);
            Boot.Frames(6);
            Assert.Same(girl.transform, eye.GetComponent<CameraFrustumAtDepth>().focalObject);
            Assert.True(here.isActive);
            Assert.False(there.isActive);
            Assert.True(nearSnow.activeSelf);
            Assert.False(farSnow.activeSelf);
            // An inactive area's objects still count as live.
            Assert.Same(wolf, ZoneObjects.GetFirstLive<Health>(there.gameObject));

            // A warp to the far area turns it on for three seconds.
            TeleportPlayer.TeleportPlayersToMarker(marker);
            // Both players land at the marker, raised 2 on y.
            Assert.Equal(new Vector3(100f, 2f, 0f), girl.transform.position);
            Assert.Equal(new Vector3(100f, 2f, 0f), fox.transform.position);
            // The players are sent back at once, so only the teleport's hold can keep the far area
            // on: it is active at 2.5 s and off by 3.5 s.
            girl.transform.position = fox.transform.position = Vector3.zero;
            Engine.Run(2.5f, Boot.Dt);
            Assert.True(there.isActive);
            Engine.Run(1f, Boot.Dt);
            Assert.False(there.isActive);
            // Two warps a second apart: it turns off three seconds after the second.
            TeleportPlayer.TeleportPlayersToMarker(marker);
            Engine.Run(1f, Boot.Dt);
            // The second teleport restarts the hold. 2.5 s after it, which is 3.5 s after the
            // first, the area is still on, and it is off one second later.
            TeleportPlayer.TeleportPlayersToMarker(marker);
            girl.transform.position = fox.transform.position = Vector3.zero;
            Engine.Run(2.5f, Boot.Dt);
            Assert.True(there.isActive);
            Engine.Run(1f, Boot.Dt);
            Assert.False(there.isActive);
            WorldScene.NoExceptions();
        }

        // A wolf far off in the level: its animation, AI and body.
        static GameObject Wolf(string name, Vector3 position)
        {
            GameObject wolf = new GameObject(name);
            wolf.transform.position = position;
            wolf.AddComponent<Animator>().runtimeAnimatorController = WorldScene.Controller();
            wolf.AddComponent<CharacterAnimBase>();
            wolf.AddComponent<BaseAI>();
            GameObject body = new GameObject("Body");
            body.transform.SetParent(wolf.transform, false);
            body.AddComponent<MeshRenderer>();
            return wolf;
        }

        [Fact]
        public void TheOptimiserSwitchesOffWhatIsFarFromTheViewButNotItsExemptions()
        {
            Boot.Start();
            GameObject girl = WorldScene.Player(ActorType.Girl, new Vector3(0f, 0f, 10f));
            WorldScene.Player(ActorType.Companion, new Vector3(0f, 0f, 10f));
            GameObject wolf = Wolf("Wolf", new Vector3(60f, 0f, 10f));
            GameObject shadow = Wolf("Shadow", new Vector3(60f, 0f, 10f));
            // The exemption lists no component names and exempts renderers, so the shadow's
            // renderer stays on while the wolf's is switched off.
            OptimizeComponentExemption keep = shadow.AddComponent<OptimizeComponentExemption>();
            keep.m_componentNameList = new System.Collections.Generic.List<string>();
            keep.m_exemptRenderers = true;
            GameObject rope = new GameObject("RopeLink");
            rope.transform.position = new Vector3(60f, 0f, 10f);
            rope.AddComponent<UltimateRopeLink>();
            // The rope link is 60 units from the players. It is made kinematic while far and
            // returned to non-kinematic when the girl comes near.
            rope.AddComponent<Rigidbody>().useGravity = false;
            new GameObject("Optimizer").AddComponent<GameObjectDisabler>();
            Boot.Frames(2);
            Assert.False(wolf.GetComponent<BaseAI>().enabled);
            Assert.False(wolf.GetComponent<CharacterAnimBase>().enabled);
            Assert.False(wolf.GetComponentInChildren<Renderer>().enabled);
            Assert.True(shadow.GetComponentInChildren<Renderer>().enabled);
            Assert.True(rope.GetComponent<Rigidbody>().isKinematic);

            // The girl walks up to them, the camera with her: they come back on.
            girl.transform.position = new Vector3(55f, 0f, 10f);
            // The girl and the camera both move to x = 55, five units from the wolves, before the
            // two frames in which things come back on.
            Camera.main.transform.position = new Vector3(55f, 0f, 0f);
            Boot.Frames(2);
            Assert.True(wolf.GetComponent<BaseAI>().enabled);
            Assert.True(wolf.GetComponentInChildren<Renderer>().enabled);
            Assert.False(rope.GetComponent<Rigidbody>().isKinematic);
            WorldScene.NoExceptions();
        }
    }
}
