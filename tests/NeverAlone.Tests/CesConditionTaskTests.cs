/*
 * Tests the level-script condition tasks, each paired with the action, input or setup expected to
 * satisfy it. Script makes a fresh script whose gate condition waits for the integer variable
 * "gate" to equal 1. Condition registers a condition with its subject and comparison in
 * m_conditions. Action places an action behind the gate. Open asserts that no listed condition
 * completes in three frames, then opens the gate, applies any extra inputs, and requires every
 * listed condition to complete within one second. Conditions built straight through
 * m_script.Condition stay out of that list and are asserted separately.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    // Each test holds conditions that wait from the script's start, and, behind a gate, the actions
    // whose work satisfies them: none is satisfied before the gate opens, all are after.
    public class CesConditionTaskTests
    {
        /// <summary>
        /// Acquired through Game on every access, not cached.
        /// </summary>
        static VariableDatabase Variables { get { return Game.Acquire<VariableDatabase>(); } }

        /// <summary>
        /// Only conditions made through Condition go in here. xUnit builds a new class instance for
        /// each test, so the list starts empty each time.
        /// </summary>
        readonly List<CES2Condition> m_conditions = new List<CES2Condition>();
        /// <summary>
        /// Set by Script. Condition and Action both use it, so each test must call Script before
        /// either of them.
        /// </summary>
        CesScript m_script;
        CES2Condition m_gate;

        void Script()
        {
            m_script = new CesScript();
            // The gate is built directly, not through Condition, so Open does not wait on it as
            // one of the tested conditions.
            CES2ConditionTaskVariableDB gate = m_script.Task<CES2ConditionTaskVariableDB>();
            gate.m_varKey = "gate";
            gate.m_varIntVal = 1;
            m_gate = m_script.Condition(gate);
        }

        /// <summary>
        /// The comparison defaults to Equals. Tests that need GreaterThan or LessThan pass it
        /// explicitly.
        /// </summary>
        T Condition<T>(CESSubjectType subject, ComparisonType compare = ComparisonType.Equals) where T : CESConditionTask
        {
            T task = m_script.Task<T>();
            CES2Condition condition = m_script.Condition(task);
            condition.m_subjectType = subject;
            condition.m_varCompType = compare;
            m_conditions.Add(condition);
            return task;
        }

        T Action<T>(CESSubjectType subject) where T : CESActionTask
        {
            T task = m_script.Task<T>();
            // Every action built here takes the gate as its second argument, so none of them is
            // expected to run until "gate" is 1.
            m_script.Action(task, m_gate).m_subjectType = subject;
            return task;
        }

        // Runs a few frames: nothing is satisfied; opens the gate, runs frames: all are.
        void Open(System.Action inputs)
        {
            Boot.Frames(3);
            Assert.DoesNotContain(m_conditions, c => c.IsComplete);
            // Sets the gate variable to 1, the value the gate condition compares against.
            Variables.SetInt("gate", 1);
            if (inputs != null)
                inputs();
            // On failure, the message names the task type of each condition that is still
            // incomplete.
            Assert.True(CesScript.RunUntil(() => m_conditions.TrueForAll(c => c.IsComplete), 1f),
                "Unsatisfied: " + string.Join(", ", m_conditions.FindAll(c => !c.IsComplete).ConvertAll(c => c.GetTask().GetType().Name)));
        }

        [Fact]
        public void PlayerStateConditionsFollowThePlayersControlSwimmingStickShelterTraversalBolaInteractionsAndController()
        {
            Boot.Start();
            GameObject girl = CesPlayerTaskTests.Girl();
            girl.AddComponent<BolaAttack>();
            LiftCarryBehavior carry = girl.AddComponent<LiftCarryBehavior>();
            ActivateBehavior activate = girl.AddComponent<ActivateBehavior>();
            GameObject fox = CesPlayerTaskTests.Fox();
            DigBehavior dig = fox.AddComponent<DigBehavior>();
            Transform water = new GameObject("Water").transform;
            water.position = new Vector3(0f, 5f, 0f);
            Transform far = new GameObject("Far").transform;
            far.position = new Vector3(20f, 0f, 0f);
            Transform ladder = new GameObject("Ladder").transform;
            GameObject log = new GameObject("Log");
            GameObject mound = new GameObject("Mound");
            // The dig condition below reads this morph group, whose slider curve runs linearly
            // from 0 to 1.
            mound.AddComponent<MorphGroup>().m_SliderCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            InteractionTrigger lever = new GameObject("Lever").AddComponent<InteractionTrigger>();
            Boot.Frames(1);

            // Short aliases for the two player subjects used throughout this test.
            CESSubjectType G = CESSubjectType.Girl, F = CESSubjectType.Companion;
            Script();
            // The companion becomes the one the player controls, so the girl is the AI's.
            Condition<CES2ConditionTaskActivePlayer>(F).m_activePlayerExclusive = true;
            Action<CES2ActionTaskPlayerSwitch>(G);
            // The swim action's water level is the Water object at y 5.
            Condition<CES2ConditionTaskSwimming>(G);
            Action<CES2ActionTaskSwim>(G).m_waterLevel = water;
            // Horizontal and positive. The girl's AI walk toward Far at x 20 is expected to
            // satisfy it.
            CES2ConditionTaskThumbstick stick = Condition<CES2ConditionTaskThumbstick>(G);
            stick.m_thumbHorizontal = stick.m_thumbPositive = true;
            Action<CES2ActionTaskAILocomoteToPoint>(G).m_locomoteDestination = far;
            // The fox's wind safety is paired with the crouch stance action.
            Condition<CES2ConditionTaskWindSafety>(F);
            Action<CES2ActionTaskChangeStance>(F).m_desiredStance = CharacterStance.Crouching;
            Condition<CES2ConditionTaskBypassCharCtrl>(F);
            Action<CES2ActionTaskBypassCharCtrl>(F).m_bypass = true;
            // The traversal, bola, carry, dig and activating conditions have no gated action. The
            // inputs passed to Open satisfy them.
            Condition<CES2ConditionTaskTraversal>(G).m_ladderMountObject = ladder;
            Condition<CES2ConditionTaskBola>(G);
            Condition<CES2ConditionTaskCarry>(G).m_liftCarriedObject = log;
            Condition<CES2ConditionTaskDig>(F).m_digMorpher = mound.GetComponent<MorphGroup>();
            Condition<CES2ConditionTaskActivating>(G).m_activatedObject = lever.gameObject;
            // Built outside m_conditions, so Open neither waits for it nor requires it to stay
            // incomplete.
            CES2Condition two = m_script.Condition(m_script.Task<CES2ConditionTaskTwoPlayer>());

            Open(() =>
            {
                // The girl grabs the ladder, spins her bola, picks up the log, pulls the lever; the
                // fox digs.
                girl.GetComponent<GirlAnimController>().LadderMountObject = ladder;
                girl.GetComponent<BolaAttack>().IsSpinning = true;
                carry.Begin(log, null);
                activate.Begin(lever.gameObject, lever);
                dig.Begin(mound, null);
            });

            // Two players: a second user joins the session.
            Assert.False(two.IsComplete);
            // Users 0 and 1 are added, and two frames later the condition is expected to hold.
            SessionManager.Instance.AddUser(0);
            SessionManager.Instance.AddUser(1);
            Boot.Frames(2);
            Assert.True(two.IsComplete);
        }
        [Fact]
        public void AnAIStateConditionWaitsForTheState()
        {
            Boot.Start();
            CesPlayerTaskTests.Fox();
            Boot.Frames(1);
            Script();
            // The condition and the action name the same PartnerAI state. Open is given no inputs,
            // so the gated action alone must satisfy it.
            Condition<CES2ConditionTaskAIState>(CESSubjectType.Companion).m_AIStateID = PartnerAI.STATE_DANGER_AVOIDANCE;
            Action<CES2ActionTaskChangeAIState>(CESSubjectType.Companion).m_changeAIStateID = PartnerAI.STATE_DANGER_AVOIDANCE;
            Open(null);
        }

        [Fact]
        public void AnimationConditionsFollowThePlayheadTheStateAndTheClipPlaying()
        {
            Boot.Start();
            GameObject girl = CesPlayerTaskTests.Girl();
            Animation legacy = new GameObject("Flag").AddComponent<Animation>();
            legacy.AddClip(new AnimationClip(), "Wave");
            legacy.AddClip(new AnimationClip(), "Still");
            Boot.Frames(1);

            Script();
            // GreaterThan 0.4. The gated action sets the playhead to 0.5, past that threshold.
            CES2ConditionTaskAnimPlayhead playhead = Condition<CES2ConditionTaskAnimPlayhead>(CESSubjectType.Girl, ComparisonType.GreaterThan);
            playhead.m_normalizedTime = 0.4f;
            Action<CES2ActionTaskAnimPlayhead>(CESSubjectType.Girl).m_normalizedTime = 0.5f;
            // The state name carries the "Base Layer." prefix, while the CrossFade below uses just
            // "Dialog1".
            Condition<CES2ConditionTaskAnimationState>(CESSubjectType.Girl).m_animStateName = "Base Layer.Dialog1";
            CES2ConditionTaskAnimationClip clip = Condition<CES2ConditionTaskAnimationClip>(CESSubjectType.Other);
            clip.m_animationSubject = legacy;
            // A new clip that is only named Wave, not the instance added to legacy.
            clip.m_animationClip = new AnimationClip { name = "Wave" };

            // Playing "Still" first keeps the clip condition false until "Wave" plays after the
            // gate opens.
            legacy.Play("Still");
            // The controller takes the girl into her dialog; the flag waves.
            Open(() =>
            {
                girl.GetComponent<Animator>().CrossFade("Dialog1", 0.5f);
                legacy.Play("Wave");
            });
        }

        [Fact]
        public void TransformAndPhysicsConditionsFollowAngleTransformValueAndVelocity()
        {
            Boot.Start();
            Transform door = new GameObject("Door").transform;
            Transform crate = new GameObject("Crate").transform;
            Rigidbody ball = new GameObject("Ball").AddComponent<Rigidbody>();
            ball.useGravity = false;
            Transform high = new GameObject("High").transform;
            high.position = new Vector3(0f, 5f, 0f);
            Boot.Frames(1);

            Script();
            CESSubjectType O = CESSubjectType.Other;
            CES2ConditionTaskAngle angle = Condition<CES2ConditionTaskAngle>(O, ComparisonType.LessThan);
            angle.m_otherAngleObject = door;
            angle.m_angleAxis = MathUtils.AxisDirection.Z_Axis;
            angle.m_angleRefAxis = MathUtils.AxisDirection.X_Axis;
            // The door's Z axis must come within 1 degree of the X reference axis. A 90° turn
            // about Y takes Z onto X, so the angle goes from 90 to about 0.
            angle.m_angleCompareValue = 1f;
            CES2ActionTaskRotateObject turn = Action<CES2ActionTaskRotateObject>(O);
            turn.m_objectToRotate = door;
            turn.m_rotateAxis = MathUtils.AxisDirection.Y_Axis;
            turn.m_rotateAngle = 90f;
            // Between 4 and 6 metres up.
            CES2ConditionTaskTransformValue height = Condition<CES2ConditionTaskTransformValue>(O, ComparisonType.GreaterThan);
            height.m_otherTransformObject = crate;
            height.m_compareAxis = MathUtils.AxisDirection.Y_Axis;
            height.m_compareToRange = true;
            height.m_compareValue = 4f;
            height.m_varCompType2 = ComparisonType.LessThan;
            height.m_compareValue2 = 6f;
            // The crate is teleported to High at y 5, which lies inside the 4 to 6 range.
            CES2ActionTaskTeleportObject lift = Action<CES2ActionTaskTeleportObject>(O);
            lift.m_otherObjectToTeleport = crate;
            lift.m_teleportDestinationType = O;
            lift.m_teleportDestination = high;
            // Rolling forward faster than 2 m/s.
            CES2ConditionTaskVelocity speed = Condition<CES2ConditionTaskVelocity>(O, ComparisonType.GreaterThan);
            speed.m_otherVelocitySubject = ball.gameObject;
            speed.m_velocityComparisonValue = 2f;
            // A force of 3 along x on a rigidbody without gravity. The test expects its speed to
            // pass 2 within the second Open allows.
            CES2ActionTaskApplyForce push = Action<CES2ActionTaskApplyForce>(O);
            push.m_applyForceRigidBody = ball;
            push.m_appliedForce = new Vector3(3f, 0f, 0f);
            Open(null);
        }

        [Fact]
        public void WorldConditionsFollowTheTimeOfDayTheWindAndACapture()
        {
            // Sets up a level, whose active zone the environment and weather objects are parented
            // under.
            CesScript.Level();
            Zone zone = ZoneManager.Instance.ActiveZoneObject;
            EnvironmentManager environment = new GameObject("Environment").AddComponent<EnvironmentManager>();
            environment.transform.parent = zone.transform;
            // Time passes only when the gated action sets it. Hour 22 is expected to count as not
            // daytime.
            environment.m_autoTimePassage = false;
            GameObject weather = new GameObject("Weather");
            weather.transform.parent = zone.transform;
            GameObject blizzard = new GameObject("Blizzard");
            blizzard.transform.parent = weather.transform;
            MenuPrefabs.Set(weather.AddComponent<WeatherManager>(), "m_weatherSystems", new[] { blizzard });
            CaptureTrigger capture = new GameObject("Capture").AddComponent<CaptureTrigger>();
            capture.transform.position = new Vector3(0f, 10f, 0f);
            // The trigger's actor filter is the single bit at the position of ActorType.Anything.
            capture.m_exclusiveToActorType = (ActorType)(1 << (int)ActorType.Anything);
            capture.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            Rigidbody ball = new GameObject("Ball").AddComponent<Rigidbody>();
            ball.useGravity = false;
            // The ball is tagged CanTrigger and has a collider. It is teleported to (0.2, 10, 0),
            // inside the default unit box of the trigger centred at (0, 10, 0), which reaches ±0.5
            // on each axis.
            ball.tag = "CanTrigger";
            ball.gameObject.AddComponent<BoxCollider>();
            Boot.Frames(1);

            Script();
            CESSubjectType O = CESSubjectType.Other;
            Condition<CES2ConditionTaskTimeOfDay>(O).m_dayTime = false;
            CES2ActionTaskTimeOfDay night = Action<CES2ActionTaskTimeOfDay>(O);
            night.m_setTime = true;
            night.m_timeOfDay = 22f;
            Condition<CES2ConditionTaskWeatherEffect>(O).m_windSpeedThreshold = 5f;
            CES2ActionTaskWeatherEffect storm = Action<CES2ActionTaskWeatherEffect>(O);
            storm.m_weatherPattern = blizzard;
            // The wind curve holds a flat 0.8 over the 0.5 s change. The test expects the blizzard
            // to bring the wind past the condition's threshold of 5.
            storm.m_weatherWindChange = AnimationCurve.Linear(0f, 0.8f, 1f, 0.8f);
            storm.m_weatherChangeLength = 0.5f;
            Condition<CES2ConditionTaskCaptureOccupancy>(O).m_captureTrigger = capture;
            CES2ActionTaskTeleportObject throwIn = Action<CES2ActionTaskTeleportObject>(O);
            throwIn.m_otherObjectToTeleport = ball.transform;
            throwIn.m_teleportDestinationType = O;
            throwIn.m_teleportPosition = new Vector3(0.2f, 10f, 0f);
            Open(null);
        }

        [Fact]
        public void AnAudioConditionWaitsForItsItemToPlay()
        {
            Boot.Start();
            foreach (AudioCategory c in Object.FindObjectOfType<AudioController>().AudioCategories)
                if (c.Name == "Master/Game/Sound")
                    c.AudioItems.Add(new AudioItem { Name = "Sfx_Horn" });
            Script();
            Condition<CES2ConditionTaskAudioIsPlaying>(CESSubjectType.Other).m_audioItemId = "Sfx_Horn";
            Open(() => AudioController.Play("Sfx_Horn"));
        }

        [Fact]
        public void DataConditionsFollowVariablesTheQuestAndTimersAndAlwaysTrueHoldsAtOnce()
        {
            Boot.Start();
            // Clearing first leaves "Find the stone" as the only quest, keyed to the variable
            // "found", which starts at 0.
            QuestSystem.Instance.Clear();
            QuestSystem.Instance.AddQuest("Find the stone", "", "found", "");
            Variables.SetInt("found", 0);
            Script();
            CESSubjectType O = CESSubjectType.Other;
            // Built outside m_conditions and asserted complete after a single frame, before the
            // gate opens.
            CES2Condition always = m_script.Condition(m_script.Task<CES2ConditionTaskAlwaysTrue>());
            // Against another variable of the same type.
            CES2ConditionTaskVariableDB same = Condition<CES2ConditionTaskVariableDB>(O);
            same.m_varKey = "bridge";
            // Compares "bridge" against the variable "planks", which is 4. The gated action sets
            // "bridge" to 4 as well.
            same.m_varCompareToVar = true;
            same.m_varCompareKey = "planks";
            Variables.SetInt("planks", 4);
            CES2ActionTaskVariableDB bridge = Action<CES2ActionTaskVariableDB>(O);
            bridge.m_varKey = "bridge";
            bridge.m_varType = VarType.Integer;
            bridge.m_varIntVal = 4;
            Condition<CES2ConditionTaskActiveQuest>(O).m_questName = "Find the stone";
            Action<CES2ActionTaskActiveQuest>(O).m_questName = "Find the stone";
            CES2ConditionTaskTimerStatus waited = Condition<CES2ConditionTaskTimerStatus>(O);
            waited.m_timerName = "wait";
            // Checks elapsed time on the timer "wait" against 0.2 s. That timer only starts when
            // the gated action runs.
            waited.m_timerCheckElapsed = true;
            waited.m_timerDuration = 0.2f;
            Action<CES2ActionTaskStartTimer>(O).m_timerName = "wait";

            Boot.Frames(1);
            Assert.True(always.IsComplete);
            Open(null);
        }
    }
}
