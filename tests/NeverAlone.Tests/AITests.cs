/*
 * Drives the NeverAlone AI in small built scenes: a floating threat on a straight path in
 * patterned and aggressive modes, a rabbit fleeing a girl toward a rock, and the zone manager's
 * hold on an asynchronous level load. Helpers build each actor inside Engine.Build with a
 * one-layer animator controller. Each test advances time with Boot.Frames before checking states,
 * animator parameters, positions and recorded attacks. Shark subclasses FloatingThreatAI only to
 * record its DoAttack calls, and AIStateChanged is used to record the order in which states are
 * entered.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    // A floating threat of a level (the game's kinds of threat subclass the AI for their attack):
    // it notes each attack.
    class Shark : FloatingThreatAI
    {
        /// <summary>
        /// Each DoAttack call adds "attack" or "capture" plus the target's name, in call order, so
        /// tests compare the whole list.
        /// </summary>
        public List<string> m_attacks = new List<string>();

        protected override void DoAttack(Targetable target, bool capture = false)
        {
            m_attacks.Add((capture ? "capture " : "attack ") + target.name);
        }
    }

    public class AITests
    {
        /// <summary>
        /// Parent is set before localPosition, so the offset is taken from the parent, not from the
        /// world.
        /// </summary>
        static Transform Child(string name, Transform parent, Vector3 local)
        {
            Transform t = new GameObject(name).transform;
            t.parent = parent;
            t.localPosition = local;
            return t;
        }

        // A threat at that point with an attack point ahead of it and a capture point behind,
        // watching the diver, on a straight path 10 m long along X.
        static Shark Threat(FloatingThreatBehaviorType type, Vector3 at, GameObject diver)
        {
            Shark shark = null;
            // Built inside Engine.Build like the other actors; the shark comes back through the
            // captured variable.
            Engine.Build(() =>
            {
                GameObject path = new GameObject("Path");
                BezierCurve curve = path.AddComponent<BezierCurve>();
                curve.points.Add(new BezierPoint { position = at });
                curve.points.Add(new BezierPoint { position = at + new Vector3(10f, 0f, 0f) });
                path.AddComponent<PathGuide>();

                GameObject go = new GameObject("Shark");
                go.transform.position = at;
                var controller = new RuntimeAnimatorController();
                controller.AddLayer("Base Layer", 1f);
                // A base layer with one looping Idle state; the tests read the Animator's bools,
                // not its states.
                controller.AddState(0, "Idle", new AnimationClip { wrapMode = WrapMode.Loop });
                go.AddComponent<Animator>().runtimeAnimatorController = controller;
                go.AddComponent<FloatingThreatAnimController>();
                PathController pathCtrl = go.AddComponent<PathController>();
                pathCtrl.pathGuide = path.GetComponent<PathGuide>();
                pathCtrl.MovementMode = PathController.MoveMode.Follow;
                pathCtrl.ignoreCurveY = false;
                shark = go.AddComponent<Shark>();
                shark.m_behaviorType = type;
                // The jaw, 1 m ahead on X, is where attacks are checked, and the tail, 1 m behind,
                // is where captures are checked.
                shark.m_attackPoints.Add(Child("Jaw", go.transform, new Vector3(1f, 0f, 0f)));
                shark.m_capturePoints.Add(Child("Tail", go.transform, new Vector3(-1f, 0f, 0f)));
                shark.m_targetList.Add(diver);
            });
            return shark;
        }

        static GameObject Diver(Vector3 at)
        {
            GameObject diver = new GameObject("Diver");
            diver.transform.position = at;
            diver.AddComponent<SphereCollider>().radius = 0.2f;
            diver.AddComponent<Targetable>();
            return diver;
        }

        [Fact]
        public void APatternedThreatExtendsAndRetractsOnItsTimesAndAttacksOrCapturesWhatComesInRange()
        {
            Boot.Start();
            // Ten metres below, the diver is out of reach while the pattern's timing is checked.
            GameObject diver = Diver(new Vector3(0f, -10f, 0f));
            Shark shark = Threat(FloatingThreatBehaviorType.Patterned, Vector3.zero, diver);
            shark.m_patternExtendTime = 0.5f;
            shark.m_patternRetractTime = 0.3f;
            Animator anim = shark.GetComponent<Animator>();
            Boot.Frames(2);
            Assert.True(shark.IsInState(SharkAIState.Idle));

            // Put in its pattern (as a level's task does), it extends at once and holds each pose
            // for its time.
            shark.GotoState(SharkAIState.Patterned);
            // GotoState extends at once, with no frame between the call and the asserts.
            Assert.True(shark.IsExtended);
            Assert.True(anim.GetBool("Extend"));
            // With extend 0.5 s and retract 0.3 s, the asserts expect it still extended after 20
            // frames, retracted after 26, and extended again 16 frames later.
            Boot.Frames(20);
            Assert.True(shark.IsExtended);
            Boot.Frames(6);
            Assert.False(shark.IsExtended);
            Assert.True(anim.GetBool("Retract"));
            Boot.Frames(16);
            Assert.True(shark.IsExtended);
            // A patterned threat holds its place at the path's start, so its position stays at
            // zero.
            Assert.Equal(Vector3.zero, shark.transform.position);

            // The diver is placed three times, one per frame. The recorded list is compared whole,
            // so an extra call, a missing one or a swapped order fails.
            diver.transform.position = new Vector3(1.3f, 0.2f, 3f);
            Boot.Frames(1);
            diver.transform.position = new Vector3(-1.2f, 0f, 0f);
            Boot.Frames(1);
            diver.transform.position = new Vector3(2f, 0f, 0f);
            Boot.Frames(1);
            Assert.Equal(new[] { "attack Diver", "capture Diver" }, shark.m_attacks);
        }

        [Fact]
        public void AnAggressiveThreatPatrolsChasesWhatComesNearGivesUpAtItsLeashAndReturns()
        {
            Boot.Start();
            GameObject diver = Diver(new Vector3(0f, -20f, 0f));
            Shark shark = Threat(FloatingThreatBehaviorType.Aggressive, new Vector3(0f, 2f, 0f), diver);
            // At patrol speed 1, the asserts expect it about 1 m along the path after 50 frames,
            // with the diver 20 m off and not chased.
            shark.m_patrolSpeed = 1f;
            shark.m_retreatRange = 3f;
            shark.m_pursuitCooldownTime = 1f;
            var states = new List<int>();
            // Only entered states are recorded, so the list is the sequence of states entered.
            shark.AIStateChanged += (ai, args) => { if (args.m_entered) states.Add(args.m_stateID); };
            Boot.Frames(50);
            Assert.True(shark.IsInState(SharkAIState.Patrol));
            Assert.InRange(shark.transform.position.x, 0.9f, 1.1f);

            // The diver comes near: the threat chases him from where it was.
            diver.transform.position = new Vector3(4f, 0f, 0f);
            Boot.Frames(2);
            Assert.True(shark.IsInState(SharkAIState.Chase));
            // This is the chase's start, the point the threat returns to. The next assert expects
            // it at least 0.5 m closer to the diver after 20 frames.
            Vector3 origin = shark.transform.position;
            Boot.Frames(20);
            Assert.True((diver.transform.position - shark.transform.position).magnitude < (diver.transform.position - origin).magnitude - 0.5f);

            // He swims off; past its leash it turns back to where the chase began and patrols again.
            diver.transform.position = new Vector3(40f, 0f, 0f);
            // Past its leash the list must end with Retreat and then Patrol. It must be back
            // within 0.6 m of where the chase began, having attacked nothing.
            Boot.Frames(150);
            Assert.Equal(new[] { SharkAIState.Patrol, SharkAIState.Chase, SharkAIState.Retreat, SharkAIState.Patrol }, states);
            Assert.True((shark.transform.position - origin).magnitude < 0.6f);
            Assert.Empty(shark.m_attacks);
        }

        [Fact]
        public void AnAggressiveThreatWithAnEmptySlotInItsTargetsChasesTheNext()
        {
            Boot.Start();
            GameObject diver = Diver(new Vector3(0f, -20f, 0f));
            Shark shark = Threat(FloatingThreatBehaviorType.Aggressive, new Vector3(0f, 2f, 0f), diver);
            // A null first target: the threat must skip it, chase the diver and log no exception.
            shark.m_targetList.Insert(0, null);
            Boot.Frames(2);

            diver.transform.position = new Vector3(4f, 0f, 0f);
            Boot.Frames(2);
            Assert.True(shark.IsInState(SharkAIState.Chase));
            WorldScene.NoExceptions();
        }

        // A rabbit at x 3 with its animator's escape, watching the girl, and a rock at x 6.
        static RabbitAI Rabbit(GameObject girl)
        {
            RabbitAI rabbit = null;
            Engine.Build(() =>
            {
                GameObject go = new GameObject("Rabbit");
                go.transform.position = new Vector3(3f, 0f, 0f);
                var controller = new RuntimeAnimatorController();
                controller.AddLayer("Base Layer", 1f);
                controller.AddState(0, "Idle", new AnimationClip { wrapMode = WrapMode.Loop });
                var escape = new AnimationClip();
                // The escape clip fires OnAnimationEventFired with "Escaped" half a second in, and
                // the test expects the rabbit to be gone after it.
                escape.AddEvent(new AnimationEvent { time = 0.5f, functionName = "OnAnimationEventFired", stringParameter = "Escaped" });
                controller.AddState(0, "Escape", escape);
                go.AddComponent<Animator>().runtimeAnimatorController = controller;
                go.AddComponent<BasicAnimation>();
                go.AddComponent<Transitions>().m_flags.Add("Escape", "Escape");
                rabbit = go.AddComponent<RabbitAI>();
                rabbit.m_targetList.Add(girl);
            });
            // The rock is made after Build, with a default box collider; the tests expect the
            // rabbit to be cornered near x 5.
            GameObject rock = new GameObject("Rock");
            rock.transform.position = new Vector3(6f, 0f, 0f);
            rock.AddComponent<BoxCollider>();
            return rabbit;
        }

        [Fact]
        public void ARabbitFleesAheadOfTheGirlPanicsWhenCorneredAndEscapesAtTheEndOfItsRun()
        {
            Boot.Start();
            GameObject girl = new GameObject("Nuna");
            RabbitAI rabbit = Rabbit(girl);
            Animator anim = rabbit.GetComponent<Animator>();

            // She is near: it runs from her toward 6 m past her, until the rock corners it.
            Boot.Frames(2);
            Assert.True(rabbit.IsInState(RabbitAI.RabbitStateId.Flee));
            Assert.False(anim.GetBool("ScanForDanger"));
            Boot.Frames(60);
            Assert.True(rabbit.IsInState(RabbitAI.RabbitStateId.AlertTrapped));
            Assert.True(anim.GetBool("Panic"));
            // It is cornered near x 5, short of the rock at 6, and ten more frames must not move
            // it.
            float cornered = rabbit.transform.position.x;
            Assert.InRange(cornered, 4.9f, 5.1f);
            Boot.Frames(10);
            Assert.Equal(cornered, rabbit.transform.position.x);

            // She comes round the other side: it flees back past her start, the way being renewed
            // as she follows, and at the end of its run it escapes.
            girl.transform.position = new Vector3(8f, 0f, 0f);
            Boot.Frames(2);
            Assert.True(rabbit.IsInState(RabbitAI.RabbitStateId.Flee));
            // Moving her to 6 renews the flight as she follows. 130 frames take it to about x 0,
            // and 40 more let the escape event remove it.
            girl.transform.position = new Vector3(6f, 0f, 0f);
            Boot.Frames(130);
            Assert.InRange(rabbit.transform.position.x, 0f, 0.2f);
            Boot.Frames(40);
            // Compared with == rather than Assert.Null, because a destroyed UnityEngine.Object
            // only compares equal to null through its == operator.
            Assert.True(rabbit == null);
        }

        [Fact]
        public void ARabbitCorneredAsItsFlightIsRenewedStaysTrappedBeforeTheRock()
        {
            // Reaches Chapter1 through the title pages, so the rabbit runs in the real level with
            // the player's girl.
            Pages.ToTitle();
            Pages.Press(KeyCode.Space);
            Pages.Press(KeyCode.Space);
            SaveTests.Enter("Chapter1");
            GameObject girl = PlayerManager.GetPlayer(ActorType.Girl);
            girl.transform.position = Vector3.zero;
            RabbitAI rabbit = Rabbit(girl);
            // In the chapter its flight is renewed in the frame the rock's face comes in reach.
            for (int i = 0; i < 120 && !rabbit.IsInState(RabbitAI.RabbitStateId.AlertTrapped); ++i)
                Boot.Frames(1);
            // At most 120 frames are waited for AlertTrapped. It must then hold there, panicking,
            // for 15 frames without moving.
            float cornered = rabbit.transform.position.x;
            Assert.InRange(cornered, 4.9f, 5.1f);
            Boot.Frames(15);
            Assert.True(rabbit.IsInState(RabbitAI.RabbitStateId.AlertTrapped));
            Assert.True(rabbit.GetComponent<Animator>().GetBool("Panic"));
            Assert.Equal(cornered, rabbit.transform.position.x);
        }

        [Fact]
        public void TheZoneManagersEnumStateMachineHoldsALevelLoadUntilItIsReadyThenLetsItIn()
        {
            // A level load is made with activation held back, and the zone manager is handed it as
            // its progress.
            Boot.Start();
            Boot.Frames(2);
            AsyncOperation load = Application.LoadLevelAsync(1);
            load.allowSceneActivation = false;
            ZoneManager.Instance.LevelLoadProgress = load;

            // Idle sees the load and asks for Loading, which takes over on the next update.
            Boot.Frames(1);
            Assert.Equal(0, Application.loadedLevel);
            Assert.False(load.allowSceneActivation);
            // On the second frame Loading lets activation go and clears the progress, and level 1
            // becomes the loaded level.
            Boot.Frames(1);
            Assert.True(load.allowSceneActivation);
            Assert.Null(ZoneManager.Instance.LevelLoadProgress);
            Assert.Equal(1, Application.loadedLevel);
        }
    }
}
