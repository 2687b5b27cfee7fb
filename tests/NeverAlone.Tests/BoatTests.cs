/*
 * Checks the boat and an attachment inside the engine. BuildBoat assembles a boat whose private
 * fields are filled by name, and two tests reuse it: a girl boards and rows the boat into a rock,
 * and a current carries it with a crate aboard while added weight sinks it. The third test hangs a
 * lamp on a character's hand node and detaches it. Each test starts a fresh engine with
 * Boot.Start, advances fixed 0.02 s frames, and then asserts on positions, parents, animator
 * parameters or the boat's velocity, which GetVelocity reads by reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class BoatTests
    {
        /// <summary>
        /// Makes a child object under parent, or a root object when parent is null, with a trigger
        /// box of the given size, and adds a T to it. The actor mask is set to the single bit of
        /// ActorType.Anything, not to the enum value itself. Callers may overwrite the mask
        /// afterwards, as the river in the current test does.
        /// </summary>
        static T Trigger<T>(string name, Transform parent, Vector3 local, Vector3 size) where T : TriggerBase
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent;
            go.transform.localPosition = local;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            T trigger = go.AddComponent<T>();
            trigger.m_exclusiveToActorType = (ActorType)(1 << (int)ActorType.Anything);
            return trigger;
        }

        // A boat as a level holds it: a 4 m hull that a current can carry, its deck that riders
        // stand in, bow and stern detectors, the part that sinks with weight, and its animation.
        internal static Boat BuildBoat(Vector3 at)
        {
            // Assigned inside the build closure, so the method can return the Boat component it
            // adds there.
            Boat boat = null;
            Engine.Build(() =>
            {
                GameObject go = new GameObject("Boat");
                go.tag = "CanTrigger";
                go.transform.position = at;
                BoxCollider hull = go.AddComponent<BoxCollider>();
                // With its centre 0.25 m down and a height of 0.5 m, the hull spans y -0.5 to 0
                // under the boat's origin and x -2 to 2 along its length.
                hull.center = new Vector3(0f, -0.25f, 0f);
                hull.size = new Vector3(4f, 0.5f, 2f);
                // A kinematic body is not moved by physics forces, so only the boat's own code
                // moves it.
                go.AddComponent<Rigidbody>().isKinematic = true;
                go.AddComponent<BoatSurfaceCurrentResponder>();
                // A one-state looping controller gives the Animator a graph, so the tests can read
                // PARAM_IMPACT_BOW and PARAM_STRENGTH from it.
                var controller = new RuntimeAnimatorController();
                controller.AddLayer("Base Layer", 1f);
                controller.AddState(0, "Idle", new AnimationClip { wrapMode = WrapMode.Loop });
                go.AddComponent<Animator>().runtimeAnimatorController = controller;
                BasicAnimation anim = go.AddComponent<BasicAnimation>();
                // The deck box is 2 m high and centred 1 m up, so it spans y 0 to 2 above the
                // hull. A rider standing at y 0 or a crate at y 1 is inside it.
                BoatTrigger deck = Trigger<BoatTrigger>("Deck", go.transform, new Vector3(0f, 1f, 0f), new Vector3(4f, 2f, 2f));
                // Each detector is 0.4 m wide and centred 2.2 m out, so the bow covers x 2.0 to
                // 2.4, just past the hull's end. The stern mirrors it on the negative side.
                BoatCollisionTrigger bow = Trigger<BoatCollisionTrigger>("Bow", go.transform, new Vector3(2.2f, 0.5f, 0f), new Vector3(0.4f, 1f, 2f));
                BoatCollisionTrigger stern = Trigger<BoatCollisionTrigger>("Stern", go.transform, new Vector3(-2.2f, 0.5f, 0f), new Vector3(0.4f, 1f, 2f));
                // This empty child becomes m_weightResponder; the current test reads its local
                // height to see the boat sink.
                GameObject model = new GameObject("Model");
                model.transform.parent = go.transform;
                boat = go.AddComponent<Boat>();
                // Assigns the component's fields by name, as the inspector would.
                MenuPrefabs.Set(boat, "m_boatTrigger", deck);
                MenuPrefabs.Set(boat, "m_animation", anim);
                MenuPrefabs.Set(boat, "m_collisionDetectorBow", bow);
                MenuPrefabs.Set(boat, "m_collisionDetectorStern", stern);
                MenuPrefabs.Set(boat, "m_weightResponder", model.transform);
                // Both curves are flat at 1 across 0 to 1, so drag and inertia scale the same at
                // every speed in these tests.
                MenuPrefabs.Set(boat, "m_dragCurve", AnimationCurve.Linear(0f, 1f, 1f, 1f));
                MenuPrefabs.Set(boat, "m_inertiaCurve", AnimationCurve.Linear(0f, 1f, 1f, 1f));
            });
            return boat;
        }

        // The girl's rowing, as her controller's graph holds it: she waits before the stroke, and
        // the Paddle flag starts a forward stroke, which returns to waiting at its end.
        static RuntimeAnimatorController Rowing()
        {
            var controller = new RuntimeAnimatorController();
            controller.AddLayer("Base Layer", 1f);
            // The waiting state loops so she can hold it, while the stroke clip does not loop, so
            // it can end.
            controller.AddState(0, "RowingPreStroke", new AnimationClip { wrapMode = WrapMode.Loop });
            controller.AddState(0, "RowingStrokeForward", new AnimationClip());
            return controller;
        }

        [Fact]
        public void TheGirlBoardsAndRowsTheBoatUpToItsTopSpeedUntilItsBowHitsARock()
        {
            Boot.Start();
            InteractionTests.Pad();
            Boat boat = BuildBoat(Vector3.zero);
            // At x -6 she stands outside the deck, which spans x -2 to 2, so the first frames pass
            // before she boards.
            GirlAnimController girl = InteractionTests.Girl(new Vector3(-6f, 0f, 0f), Rowing());
            Transitions graph = girl.gameObject.AddComponent<Transitions>();
            graph.m_idle = "RowingPreStroke";
            graph.m_flags.Add("Paddle", "RowingStrokeForward");
            Animator anim = girl.GetComponent<Animator>();
            // The stroke clip's curve gives the paddle's strength.
            anim.SetFloat("PaddleStrength", 1f);
            // The rock spans x 5.5 to 6.5. The bow detector's front edge, at boat x + 2.4, reaches
            // it when the boat is at x 3.1, which is the range checked below.
            GameObject rock = new GameObject("Rock");
            rock.tag = "CanTrigger";
            rock.transform.position = new Vector3(6f, 0.5f, 0f);
            rock.AddComponent<BoxCollider>().size = new Vector3(1f, 3f, 4f);
            var boarding = new List<GameEvent>();
            // Records the type of each BoatEntry event, so the test can check she boards exactly
            // once.
            GameEventManager.Instance.Subscribe((e, s, a) => boarding.Add(e), GameEvent.BoatEntry);
            Boot.Frames(2);

            // She steps on: she rides with the boat, which takes her as a passenger.
            girl.transform.position = Vector3.zero;
            Boot.Frames(2);
            Assert.Same(boat, girl.CurrentBoat);
            Assert.Same(boat.transform, girl.transform.parent);
            Assert.Equal(new[] { GameEvent.BoatEntry }, boarding);
            // Entering the rapids is triggered directly, and the check is that the boat passes the
            // Rapids flag on to its rider.
            boat.OnRapidsEnterDetected();
            Assert.True(girl.GetAnimFlag("Rapids"));

            // Holding interact she strokes: the boat gains speed up to its top speed and carries
            // her along.
            InteractionTests.Hold(InputAction.Action.Interact, true);
            // 40 frames take 0.8 s of rowing, which is enough to reach the top speed of 3.
            Boot.Frames(40);
            Assert.Equal(3f, boat.AbsoluteAccumulatedVelocity, 3);
            Assert.True(boat.transform.position.x > 1f);
            // Because she is parented to the boat, her x matches the boat's x.
            Assert.Equal(boat.transform.position.x, girl.transform.position.x, 3);

            // The bow reaches the rock: the boat stops at once, however she strokes, and plays its
            // bow impact.
            Boot.Frames(40);
            Assert.True(boat.ForwardMotionRestricted);
            float stopped = boat.transform.position.x;
            Assert.InRange(stopped, 3.1f, 3.2f);
            Assert.True(boat.GetComponent<Animator>().GetBool(Boat.PARAM_IMPACT_BOW));
            Boot.Frames(10);
            // The boat must hold exactly the same x for 10 more frames while she keeps stroking.
            Assert.Equal(stopped, boat.transform.position.x);

            // Letting go, the stroke ends; rowing back, the drag slows the boat to a stop.
            InteractionTests.Hold(InputAction.Action.Interact, false);
            // 60 frames, or 1.2 s, let the last stroke end and Paddle clear.
            Boot.Frames(60);
            Assert.False(anim.GetBool("Paddle"));
            girl.InitializeDirection(CurrentDirection.DirBackward);
            // A backward stroke with strength 20 is expected to add -5 × 20 × 0.02 = -2 to the
            // signed velocity.
            boat.AddRowingForce(girl.IsForwardDirection, false, 20f);
            Assert.Equal(-5f * 20f * Boot.Dt, GetVelocity(boat), 3);
            Boot.Frames(10);
            // Moving back, away from the rock, clears the restriction.
            Assert.False(boat.ForwardMotionRestricted);
            // After another 2 s, drag is expected to bring the speed to exactly zero and leave the
            // boat more than 0.5 m behind the point where it stopped.
            Boot.Frames(100);
            Assert.Equal(0f, boat.AbsoluteAccumulatedVelocity);
            Assert.True(boat.transform.position.x < stopped - 0.5f);
        }

        [Fact]
        public void TheBoatDriftsWithTheCurrentSinksWithWeightAndCarriesACrateEachTimeItIsPutOnTheDeck()
        {
            Boot.Start();
            Boat boat = BuildBoat(Vector3.zero);
            Engine.Build(() =>
            {
                // The river is a root object, 60 m long and centred at y -0.5, so it spans x -30
                // to 30 and y -1 to 0 and overlaps the hull.
                SurfaceCurrentTrigger river = Trigger<SurfaceCurrentTrigger>("River", null, new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 4f));
                // Replaces the helper's Anything mask with the CurrentResponders bit.
                river.m_exclusiveToActorType = (ActorType)(1 << (int)ActorType.CurrentResponders);
                river.m_speedIndex = 1;
            });
            GameObject crate = new GameObject("Crate");
            crate.tag = "CanTrigger";
            // The crate starts 1 m up, inside the deck box. Its dynamic body lets it fall onto the
            // hull.
            crate.transform.position = new Vector3(0f, 1f, 0f);
            crate.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            crate.AddComponent<Rigidbody>();
            Transform model = boat.transform.Find("Model");

            // The current of 1 m/s carries the boat; the crate that fell on its deck rides along.
            Boot.Frames(50);
            // 50 frames are 1 s at 1 m/s, so the boat should be just under x 1.
            Assert.InRange(boat.transform.position.x, 0.9f, 1f);
            Assert.Equal(0.5f, boat.GetComponent<Animator>().GetFloat(Boat.PARAM_STRENGTH));
            Assert.Same(boat.transform, crate.transform.parent);
            Assert.Equal(boat.transform.position.x, crate.transform.position.x, 3);

            // Weight sinks the hull smoothly to 0.1 m a unit.
            boat.AddWeight(3f);
            Boot.Frames(100);
            Assert.Equal(-0.3f, model.localPosition.y, 2);
            Assert.Equal(0f, boat.transform.position.y);

            // Taken off the deck, the crate is left where it was; put back, it rides again.
            crate.transform.position = boat.transform.position + new Vector3(0f, 5f, 0f);
            crate.GetComponent<Rigidbody>().isKinematic = true;
            Boot.Frames(2);
            Assert.Null(crate.transform.parent);
            // Half a metre up puts the crate inside the deck again, and it falls back under
            // physics.
            crate.transform.position = boat.transform.position + new Vector3(0.5f, 0.5f, 0f);
            crate.GetComponent<Rigidbody>().isKinematic = false;
            Boot.Frames(2);
            Assert.Same(boat.transform, crate.transform.parent);
        }

        [Fact]
        public void AnAttachmentHangsAtItsNodeAlignedWithTheCharacterAndGoesBackOnDetach()
        {
            Boot.Start();
            Transform shelf = new GameObject("Shelf").transform;
            AttachmentNodes nodes = null;
            Attachment lamp = null;
            Engine.Build(() =>
            {
                GameObject girl = new GameObject("Nuna");
                // The girl is turned 90° and the arm and hand are turned further, so the hand's
                // world rotation differs from hers. The lamp must match her rotation, not the
                // hand's.
                girl.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                Transform arm = new GameObject("Arm").transform;
                arm.parent = girl.transform;
                arm.localRotation = Quaternion.Euler(0f, 0f, 40f);
                Transform hand = new GameObject("Hand").transform;
                hand.parent = arm;
                hand.localPosition = new Vector3(0.5f, 0f, 0f);
                hand.localRotation = Quaternion.Euler(30f, 0f, 0f);
                nodes = girl.AddComponent<AttachmentNodes>();
                nodes.m_nodes.Add(hand);
                GameObject go = new GameObject("Lamp");
                // The lamp's first parent, the shelf, is what Detach must restore.
                go.transform.parent = shelf;
                lamp = go.AddComponent<Attachment>();
            });
            Boot.Frames(1);

            lamp.Attach(nodes);
            Assert.Same(nodes.m_nodes[0], lamp.transform.parent);
            // Exact equality: the lamp sits at the node with no offset.
            Assert.Equal(nodes.m_nodes[0].position, lamp.transform.position);
            Assert.True(Quaternion.Angle(nodes.transform.rotation, lamp.transform.rotation) < 0.01f);
            lamp.Detach();
            Assert.Same(shelf, lamp.transform.parent);
        }

        /// <summary>
        /// Reads the boat's private signed velocity by reflection. AbsoluteAccumulatedVelocity
        /// exposes only its size, so this is needed to check the sign of a backward stroke.
        /// </summary>
        static float GetVelocity(Boat boat)
        {
            return (float)typeof(Boat).GetField("m_accumulatedVelocity", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(boat);
        }
    }
}
