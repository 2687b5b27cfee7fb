/*
 * Checks that the characters' animation controllers follow an Animator's states and clip events:
 * picking up and putting down, idle fidgets, the wolf's howl and recoil, the blizzard man's tool
 * turn, and the girl's knockback and bola throw. Controller builds a runtime controller whose
 * clips carry evenly spaced events that call OnAnimationEventFired with their names. Transitions
 * plays the part of the editor graph, cross-fading when a flag is raised and when a clip ends. The
 * tests raise flags through the controllers or through input, step with Boot.Frames, and read
 * flags, events and transforms; Creature and the InteractionTests helpers build the characters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    // The transitions of an Animator controller, as its graph in the editor would hold them: a
    // raised flag moves the base layer from the first state to its state, and a state that is not the first one goes
    // on at its end to the state that follows it, or back to the first one.
    class Transitions : MonoBehaviour
    {
        /// <summary>
        /// Maps a flag name to its target state; flags are checked in enumeration order, so when
        /// several are raised the first one enumerated wins.
        /// </summary>
        public Dictionary<string, string> m_flags = new Dictionary<string, string>();
        /// <summary>
        /// Maps a state to the state that follows its end; a state that is not listed returns to
        /// m_idle.
        /// </summary>
        public Dictionary<string, string> m_then = new Dictionary<string, string>();
        /// <summary>
        /// The first state's name, joined with "Base Layer." to compare hashes.
        /// </summary>
        public string m_idle = "Idle";

        void Update()
        {
            Animator anim = GetComponent<Animator>();
            // Nothing is decided during a blend, so a running transition is not restarted every
            // frame.
            if (anim.IsInTransition(0))
                return;
            AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
            // The hash is compared against the full path with the layer name included, since that
            // is what nameHash holds.
            if (info.nameHash == Animator.StringToHash("Base Layer." + m_idle))
            {
                foreach (var flag in m_flags)
                    if (anim.GetBool(flag.Key))
                    {
                        // A 0.25 cross-fade on layer 0; the flag is not cleared here, so when a
                        // test finds it false, the character cleared it.
                        anim.CrossFade(flag.Value, 0.25f, 0);
                        return;
                    }
                return;
            }
            // normalizedTime reaches 1 at the end of one pass of the clip, and until then the
            // state plays on.
            if (info.normalizedTime < 1f)
                return;
            string next = m_idle;
            // Every entry is checked and the last match wins; with no match, next stays idle.
            foreach (var then in m_then)
                if (info.nameHash == Animator.StringToHash("Base Layer." + then.Key))
                    next = then.Value;
            anim.CrossFade(next, 0.25f, 0);
        }
    }

    public class AnimationStateTests
    {
        // A controller with a base layer holding a looping Idle and these one-second states, each
        // "State" or "State:Event:Event..." (events spread evenly over its clip), and a second
        // layer.
        internal static RuntimeAnimatorController Controller(params string[] states)
        {
            var controller = new RuntimeAnimatorController();
            controller.AddLayer("Base Layer", 1f);
            controller.AddState(0, "Idle", new AnimationClip { wrapMode = WrapMode.Loop });
            foreach (string state in states)
            {
                string[] parts = state.Split(':');
                var clip = new AnimationClip();
                // Events sit at i / parts.Length of the clip: "Tool:ToolTurn:ToolTurn" puts
                // ToolTurn at 1/3 and 2/3, and "PickUp:ShouldCarry" puts ShouldCarry at 1/2.
                for (int i = 1; i < parts.Length; ++i)
                    clip.AddEvent(new AnimationEvent { time = i / (float)parts.Length, functionName = "OnAnimationEventFired", stringParameter = parts[i] });
                controller.AddState(0, parts[0], clip);
            }
            // The second layer starts at weight 0, so a weight of 1 read later was set by the
            // character.
            controller.AddLayer("Upper Body", 0f);
            controller.AddState(1, "Idle", new AnimationClip { wrapMode = WrapMode.Loop });
            return controller;
        }

        /// <summary>
        /// Maps a base-layer hash back to one of the given names, or to the number as text when
        /// none matches, so the expected lists read as state names.
        /// </summary>
        static string Name(int hash, params string[] states)
        {
            string name = states.FirstOrDefault(s => Animator.StringToHash("Base Layer." + s) == hash);
            return name ?? hash.ToString();
        }

        [Fact]
        public void TheGirlsPickUpAndPutDownStatesFollowTheAnimatorCarryOnTheClipEventAndReportTheirChanges()
        {
            Boot.Start();
            InteractionTests.Pad();
            // The girl stands at the origin, and the pot at (0.8, 0.5) is the target of the
            // interact press.
            GirlAnimController girl = InteractionTests.Girl(Vector3.zero, Controller("PickUp:ShouldCarry", "PutDown:ShouldCarry"));
            girl.gameObject.AddComponent<LiftCarryBehavior>();
            Transitions graph = girl.gameObject.AddComponent<Transitions>();
            graph.m_flags.Add("PickUp", "PickUp");
            graph.m_flags.Add("PutDown", "PutDown");
            InteractionTrigger pot = InteractionTests.Interactive("Pot", new Vector3(0.8f, 0.5f, 0f), InteractionType.LiftCarry);
            Animator anim = girl.GetComponent<Animator>();
            var changes = new List<string>();
            girl.AnimStateChanged += (a, e) => changes.Add(e.m_changeType + " " + Name(e.m_animHash, "Idle", "PickUp", "PutDown"));
            var events = new List<string>();
            girl.AnimEventFired += (a, e) => events.Add(e.m_param);

            Boot.Frames(2);
            // Layer 1 was added at weight 0, so the girl's controller raised it within two frames.
            Assert.Equal(1f, anim.GetLayerWeight(1));
            InteractionTests.Press(InputAction.Action.Interact);
            Boot.Frames(10);
            // The state took the flag as its transition began; she holds the pot only at the
            // clip's event.
            Assert.False(anim.GetBool("PickUp"));
            Assert.False(girl.IsCarrying);
            Boot.Frames(30);
            Assert.True(girl.IsCarrying);
            // While carried, the pot's y is expected to be 2 to within three decimals.
            Assert.Equal(2f, pot.transform.position.y, 3);

            Boot.Frames(40);
            // A second interact puts the pot down, and the 45 frames cover the put-down clip's
            // event at its half.
            InteractionTests.Press(InputAction.Action.Interact);
            Boot.Frames(45);
            Assert.False(girl.IsCarrying);
            Assert.Equal(LiftCarryBehavior.EventType.Dropped, girl.LiftCarryEventType);
            // The pot is dropped at x 0.75 and on the ground, to within two decimals.
            Assert.Equal(0.75f, pot.transform.position.x, 2);
            Assert.Equal(0f, pot.transform.position.y, 2);
            Assert.False(girl.GetComponent<ActorInteraction>().IsInteracting());

            // The single ShouldCarry event of each clip fired once, two in all.
            Assert.Equal(new[] { "ShouldCarry", "ShouldCarry" }, events);
            // The order is: leaving Idle into PickUp, PickUp's enter and exit, then leaving Idle
            // again into PutDown.
            Assert.Equal(new[]
            {
                "EnterTransition Idle", "ExitTransition Idle", "EnterTransition PickUp", "Enter PickUp", "Exit PickUp",
                "ExitTransition Idle", "EnterTransition PutDown", "Enter PutDown"
            }, changes);
        }

        [Fact]
        public void LeftIdleTheGirlFidgetsSurprisedAloneAndPetsTheCompanionNearHer()
        {
            // The whole setup runs twice, alone and with the companion near, each time from a
            // fresh Boot.Start.
            foreach (bool near in new[] { false, true })
            {
                Boot.Start();
                InteractionTests.Pad();
                GirlAnimController girl = InteractionTests.Girl(Vector3.zero, Controller("FidgetSurprise", "FidgetWaiting", "FidgetPetting", "FidgetPettingBeckon"));
                // After half a second of idle, the fidget's flag is raised.
                girl.m_fidgetDelay = 0.5f;
                Transitions graph = girl.gameObject.AddComponent<Transitions>();
                graph.m_flags.Add("FidgetSurprise", "FidgetSurprise");
                // The petting fidget raises Pet, which graph maps to the FidgetPetting state.
                graph.m_flags.Add("Pet", "FidgetPetting");
                graph.m_then.Add("FidgetSurprise", "FidgetWaiting");
                graph.m_then.Add("FidgetPetting", "FidgetPettingBeckon");
                Animator anim = girl.GetComponent<Animator>();
                GameObject fox = new GameObject("Fox");
                // 1 unit away counts as near and 3 as far, which decides between petting and
                // surprise.
                fox.transform.position = new Vector3(near ? 1f : 3f, 0f, 0f);
                PlayerManager.RegisterPlayer(ActorType.Companion, fox);
                int surprises = 0, pettings = 0;
                girl.SupriseRequestOccurred += (g, a) => ++surprises;
                girl.PettingOccurred += (g, a) => ++pettings;

                // Idle for the delay, the fidget's flag is raised; its state takes it as it begins.
                string state = near ? GirlAnimController.STATE_FIDGET_PETTING : GirlAnimController.STATE_FIDGET_SURPRISE;
                Boot.Frames(30);
                // GetNextAnimatorStateInfo reads the state being cross-faded into, so the check
                // lands during the blend.
                Assert.Equal(Animator.StringToHash(state), anim.GetNextAnimatorStateInfo(0).nameHash);
                Assert.False(anim.GetBool(near ? "Pet" : "FidgetSurprise"));
                // The surprise is followed by waiting, which asks for the companion's surprise;
                // petting ends with the beckon, which tells of the petting.
                Boot.Frames(60);
                // Only the run alone asks for a surprise, and the petting is reported later, at
                // the beckon.
                Assert.Equal(near ? 0 : 1, surprises);
                Assert.Equal(0, pettings);
                Boot.Frames(70);
                Assert.Equal(near ? 1 : 0, pettings);
            }
        }

        // A character of that controller type, facing +X, driven by its AI (standing still).
        static T Creature<T>(string name, RuntimeAnimatorController controller, params string[] flags) where T : CharacterAnimBase
        {
            // Assigned in the Build callback and set up after it, once its components exist.
            T creature = null;
            Engine.Build(() =>
            {
                GameObject go = new GameObject(name);
                go.AddComponent<Animator>().runtimeAnimatorController = controller;
                creature = go.AddComponent<T>();
                Transitions graph = go.AddComponent<Transitions>();
                // Each flag maps to the state of the same name.
                foreach (string flag in flags)
                    graph.m_flags.Add(flag, flag);
            });
            // The creature starts facing +X, and AI input keeps it still, so only the animation
            // moves or turns it.
            creature.InitializeDirection(CurrentDirection.DirForward);
            creature.EnableAIInputProxy(true);
            return creature;
        }

        [Fact]
        public void TheWolfHowlsAndRecoilsTurningAroundAndTheBlizzardManTurnsOnEverySecondToolTurn()
        {
            Boot.Start();
            // Howl's event is at 1/2, and the recoil's translation and rotation events are at 1/3
            // and 2/3.
            WolfAnimController wolf = Creature<WolfAnimController>("Wolf", Controller("Howl:HowlSound", "RecoilHeavy:RecoilTranslation:RecoilRotation"), "Howl", "RecoilHeavy");
            // ToolTurn fires at 1/3 and 2/3 of his one-second clip.
            BlizzardManAnimController man = Creature<BlizzardManAnimController>("BlizzardMan", Controller("Tool:ToolTurn:ToolTurn"), "Tool");
            int howls = 0;
            GameEventManager.Instance.Subscribe((e, s, a) => ++howls, GameEvent.WolfHowl);
            Boot.Frames(2);

            wolf.SetAnimFlag("Howl", true);
            man.SetAnimFlag("Tool", true);
            // The first tool turn, at a third of his clip, starts his turn.
            Boot.Frames(20);
            // The howl flag is cleared once its state takes it, but the WolfHowl event waits for
            // the clip's event, 10 frames later.
            Assert.False(wolf.GetAnimFlag("Howl"));
            Assert.Equal(0, howls);
            Assert.True(man.DoToolTurn);
            Assert.True(man.IsForwardDirection);
            Boot.Frames(10);
            Assert.Equal(1, howls);
            // The second ends it, facing back.
            Boot.Frames(6);
            // After the second ToolTurn the turn is off and he faces away from +X.
            Assert.False(man.DoToolTurn);
            Assert.False(man.IsForwardDirection);

            // Hit heavily, the wolf slides back and turns until the clip's events stop each.
            Boot.Frames(40);
            wolf.SetAnimFlag("RecoilHeavy", true);
            Boot.Frames(12);
            // Both recoil flags are on once the clip has begun, and 40 frames later its events
            // have ended them.
            Assert.True(wolf.DoRecoilRotation && wolf.DoRecoilTranslation);
            Boot.Frames(40);
            Assert.False(wolf.DoRecoilRotation || wolf.DoRecoilTranslation);
            Assert.False(wolf.IsForwardDirection);
            // forward.x of -1 means the wolf ends facing -X, and its x, which started at 0, lies
            // between -1 and -0.2 after sliding back.
            Assert.Equal(-1f, wolf.transform.forward.x, 3);
            Assert.InRange(wolf.transform.position.x, -1f, -0.2f);
        }

        [Fact]
        public void KnockedBackTheGirlPutsHerBolaAwayAndLetsGoOfTheLadderThenAThrowFiresAtTheClipsEvent()
        {
            Boot.Start();
            InteractionTests.Pad();
            // A prefab with a Rigidbody and a BolaProjectile, given to BolaAttack as what it
            // throws.
            GameObject bolaPrefab = Engine.CreatePrefab("Bola");
            bolaPrefab.AddComponent<Rigidbody>();
            bolaPrefab.AddComponent<BolaProjectile>();
            GirlAnimController girl = InteractionTests.Girl(Vector3.zero, Controller("Knockback", "BolaThrow:BolaFire"),
                go => go.AddComponent<BolaAttack>().m_bolaPrefab = bolaPrefab);
            // Only BolaThrow is mapped; Knockback is entered below by a direct CrossFade.
            girl.gameObject.AddComponent<Transitions>().m_flags.Add("BolaThrow", "BolaThrow");
            BolaAttack bola = girl.GetComponent<BolaAttack>();
            Animator anim = girl.GetComponent<Animator>();
            var launches = new List<BolaEventArgs>();
            GameEventManager.Instance.Subscribe((e, s, a) => launches.Add((BolaEventArgs)a), GameEvent.BolaAttack);
            Boot.Frames(2);

            // Aiming on a ladder, she is knocked back.
            InteractionTests.Hold(InputAction.Action.Special, true);
            // Two frames of holding Special put her into aim mode with the bola deployed.
            Boot.Frames(2);
            Assert.True(girl.BolaAimMode && bola.IsDeployed && anim.GetBool("BolaDeploy"));
            // Setting the ladder object puts her on a ladder before the knockback.
            girl.LadderMountObject = new GameObject("Ladder").transform;
            anim.CrossFade("Knockback", 0.25f, 0);
            Boot.Frames(2);
            // The knockback clears the aiming, the deploy flag and the ladder, and asks for the
            // quadruped rotation to be adjusted.
            Assert.False(girl.BolaAimMode || bola.IsDeployed || anim.GetBool("BolaDeploy"));
            Assert.False(girl.IsOnLadder);
            Assert.True(girl.ShouldAdjustQuadrupedRotation);
            // These frames let the Knockback clip play out before the next aim.
            Boot.Frames(70);

            // Aiming again and letting go: the throw begins, and the bola flies at the clip's event.
            InteractionTests.Hold(InputAction.Action.Special, false);
            // Released for a frame, then held for two and released again, so the release after
            // aiming starts the throw.
            Boot.Frames(1);
            InteractionTests.Hold(InputAction.Action.Special, true);
            Boot.Frames(2);
            InteractionTests.Hold(InputAction.Action.Special, false);
            Boot.Frames(10);
            // The throw state took its flag, yet aim mode stays on and nothing is launched until
            // BolaFire at half the clip.
            Assert.False(anim.GetBool("BolaThrow"));
            Assert.False(bola.IsSpinning);
            Assert.True(girl.BolaAimMode);
            Assert.Empty(launches);
            Boot.Frames(20);
            Assert.False(girl.BolaAimMode);
            BolaProjectile thrown = Object.FindObjectOfType<BolaProjectile>();
            // The thrown projectile's Hunter is this BolaAttack, and exactly one launch event
            // fired.
            Assert.Same(bola, thrown.Hunter);
            Assert.Equal(BolaEventArgs.BolaEventTypes.ATTACK_LAUNCHED, Assert.Single(launches).m_type);
        }
    }
}
