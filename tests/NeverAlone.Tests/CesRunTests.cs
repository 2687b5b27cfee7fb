/*
 * Tests how a cause-and-effect system runs its objects, with CesScript as the builder that every
 * test in these files shares. CesScript makes the system and gives each task its own object. It
 * adds actions, conditions, events and terminators with ids equal to their index in the system's
 * object list. Its static helpers boot a level, register players and step frames until a condition
 * holds. The tests cover prerequisite order with pre- and post-delays, all versus any
 * prerequisites, disable and enable links, low-priority systems spread over a cycle of ten frames,
 * and the scheduler's start and completion notices.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    // Builds a cause-and-effect script as a level holds it: the system's object, its CES2 objects
    // with their links, and each task on an object of its own under the system's task container.
    // The system gets Awake and OnEnable when it is made; Start (its objects' PreInit and Init)
    // comes with the next frame.
    class CesScript
    {
        public readonly CauseAndEffectSystem System;

        public CesScript(CESPriority priority = CESPriority.High, string name = "Script")
        {
            // A readonly field cannot be assigned inside a lambda, so the system is caught in a
            // local first and stored after the build.
            CauseAndEffectSystem system = null;
            Engine.Build(() =>
            {
                system = new GameObject(name).AddComponent<CauseAndEffectSystem>();
                system.m_priority = priority;
            });
            System = system;
        }

        public T Task<T>() where T : CESTask
        {
            GameObject go = new GameObject(typeof(T).Name);
            // Puts the task's object under the system's task container, where a level keeps its
            // tasks.
            System.SetTaskParentContainer(go);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Wraps the task in a CES2Action whose plain prerequisites are the given objects; the
        /// condition, event and terminator helpers below do the same for their kinds.
        /// </summary>
        public CES2Action Action(CESActionTask task, params CES2Object[] prerequisites)
        {
            return Add(new CES2Action("Action", System) { m_task = task }, prerequisites);
        }

        public CES2Condition Condition(CESConditionTask task, params CES2Object[] prerequisites)
        {
            return Add(new CES2Condition("Condition", System) { m_task = task }, prerequisites);
        }

        public CES2Event Event(CESEventTask task, params CES2Object[] prerequisites)
        {
            return Add(new CES2Event("Event", System) { m_task = task }, prerequisites);
        }

        public CES2Terminator Terminator(CESTerminatorType type, params CES2Object[] prerequisites)
        {
            return Add(new CES2Terminator("Terminator", System) { m_terminationType = type }, prerequisites);
        }

        // Gives the object the next id and its plain prerequisites, and puts it in the system.
        public T Add<T>(T obj, params CES2Object[] prerequisites) where T : CES2Object
        {
            // The id is the object count before adding, so the first object gets 0 and each id
            // matches its index in m_objects as long as objects are added only here.
            obj.m_cesID = System.m_objects.Count;
            foreach (CES2Object prerequisite in prerequisites)
                obj.AddPrerequisite(prerequisite.m_cesID);
            System.m_objects.Add(obj);
            return obj;
        }

        public static void Link(CES2Object obj, CES2Object prerequisite, CESPrereqType type)
        {
            // PrerequisiteList and PrerequisiteTypeList are parallel: each link adds to both, so
            // one index in each describes the same link.
            obj.PrerequisiteList.Add(prerequisite.m_cesID);
            obj.PrerequisiteTypeList.Add(type);
        }

        // Boots the game and loads the first chapter's scene, whose zone readies the save manager.
        public static void Level()
        {
            Boot.Start();
            Engine.LoadScene(13);
            Boot.Frames(2);
        }

        // A player as its spawner leaves it: an object with the given components, registered with
        // the player manager.
        public static GameObject Player(ActorType type, params System.Type[] components)
        {
            GameObject player = null;
            Engine.Build(() =>
            {
                player = new GameObject(type.ToString());
                foreach (System.Type component in components)
                    player.AddComponent(component);
                // Only players built with an Animator get the controller below.
                if (player.GetComponent<Animator>() != null)
                    player.GetComponent<Animator>().runtimeAnimatorController = Controller();
            });
            PlayerManager.RegisterPlayer(type, player);
            return player;
        }

        // An animator controller with a base layer, idle or in a dialog, and an upper body layer.
        public static RuntimeAnimatorController Controller()
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController();
            controller.AddLayer("Base Layer", 1f);
            controller.AddState(0, "Idle", new AnimationClip());
            controller.AddState(0, "Dialog1", new AnimationClip());
            controller.AddLayer("Upper Body", 0f);
            controller.AddState(1, "Idle", new AnimationClip());
            return controller;
        }

        // Runs frames until the condition holds, at most the given seconds; true if it held.
        public static bool RunUntil(System.Func<bool> condition, float seconds)
        {
            // Checks before each step, so a condition already true costs no frame; the loop makes
            // at most about seconds / Dt steps, and the final check catches a condition met by the
            // last step.
            for (float t = 0f; t < seconds; t += Boot.Dt)
            {
                if (condition())
                    return true;
                Engine.Step(Boot.Dt);
            }
            return condition();
        }
    }

    public class CesRunTests
    {
        static VariableDatabase Variables { get { return Game.Acquire<VariableDatabase>(); } }

        /// <summary>
        /// The tests in these files expect this condition to complete once the variable holds the
        /// given integer.
        /// </summary>
        internal static CES2Condition VariableIs(CesScript script, string key, int value, params CES2Object[] prerequisites)
        {
            CES2ConditionTaskVariableDB task = script.Task<CES2ConditionTaskVariableDB>();
            task.m_varKey = key;
            task.m_varIntVal = value;
            return script.Condition(task, prerequisites);
        }

        static CES2Action SetVariable(CesScript script, string key, int value, params CES2Object[] prerequisites)
        {
            CES2ActionTaskVariableDB task = script.Task<CES2ActionTaskVariableDB>();
            task.m_varKey = key;
            task.m_varType = VarType.Integer;
            task.m_varIntVal = value;
            return script.Action(task, prerequisites);
        }

        [Fact]
        public void AScriptRunsItsObjectsInTheOrderOfTheirPrerequisitesWithTheirDelaysAndCompletes()
        {
            Boot.Start();
            CesScript script = new CesScript();
            CES2Condition door = VariableIs(script, "door", 1);
            CES2ActionTaskStartTimer wait = script.Task<CES2ActionTaskStartTimer>();
            wait.m_timerName = "wait";
            wait.m_timerLifespan = 0.5f;
            CES2Action waiting = script.Action(wait, door);
            waiting.m_preDelay = 0.2f;
            waiting.m_postDelay = 0.3f;
            CES2Action open = SetVariable(script, "opened", 1, waiting);
            script.Terminator(CESTerminatorType.Finalize, open);

            // With door still unset, five frames activate the condition but leave it incomplete,
            // so the timer action is never activated.
            Boot.Frames(5);
            Assert.True(door.IsActivated);
            Assert.False(door.IsComplete);
            Assert.False(waiting.IsActivated);

            Variables.SetInt("door", 1);
            Boot.Frames(2);
            Assert.True(door.IsComplete);
            float start = Time.time;
            // Activation comes the 0.2 s pre-delay after the condition completes; the range allows
            // for whole frame steps.
            Assert.True(CesScript.RunUntil(() => waiting.IsActivated, 1f));
            Assert.InRange(Time.time - start, 0.18f, 0.26f);
            Assert.True(script.System.IsTiming("wait"));

            // The timer's lifespan completes the action, then the post-delay runs out before the
            // next object starts.
            start = Time.time;
            Assert.True(CesScript.RunUntil(() => waiting.ActionCompleted, 2f));
            Assert.InRange(Time.time - start, 0.48f, 0.56f);
            Assert.False(script.System.IsTiming("wait"));
            Assert.True(CesScript.RunUntil(() => Variables.Exists("opened"), 1f));
            // From the same start, the 0.5 s lifespan plus the 0.3 s post-delay puts the variable
            // at about 0.8 s.
            Assert.InRange(Time.time - start, 0.78f, 0.86f);
            Assert.True(waiting.IsComplete);
            Assert.Equal(1, Variables.GetIntValue("opened"));
            Assert.True(script.System.IsComplete);
            // The Finalize terminator, reached after open, completes the whole system and is
            // reported as its completion type.
            Assert.Equal(CESCompletionType.Terminator, script.System.CompletionType);
        }

        [Fact]
        public void AllPrerequisitesAreAwaitedAndAnyOneIsEnoughEvenBesideALinkToNoObject()
        {
            Boot.Start();
            CesScript script = new CesScript();
            CES2Condition first = VariableIs(script, "first", 1);
            CES2Condition second = VariableIs(script, "second", 1);
            CES2Action all = SetVariable(script, "all", 1, first, second);
            CES2Action any = SetVariable(script, "any", 1, first, second);
            // Any one met prerequisite is now enough to start this action.
            any.m_allPrereqsNeeded = false;
            // A link to an object that the script no longer holds.
            any.PrerequisiteList.Insert(0, 99);
            // Inserted at index 0 in both lists to keep them parallel; id 99 matches no object,
            // and the test expects it not to block the action.
            any.PrerequisiteTypeList.Insert(0, CESPrereqType.Prerequisite);

            Boot.Frames(2);
            Variables.SetInt("first", 1);
            Boot.Frames(2);
            Assert.True(any.IsComplete);
            Assert.Equal(1, Variables.GetIntValue("any"));
            // all still waits on second, so it has not even been activated.
            Assert.False(all.IsActivated);

            Variables.SetInt("second", 1);
            Boot.Frames(2);
            Assert.Equal(1, Variables.GetIntValue("all"));
        }

        [Fact]
        public void ADisableLinkInterruptsARunningActionAndAnEnableLinkStartsADisabledOne()
        {
            Boot.Start();
            CesScript script = new CesScript();
            CES2Condition go = VariableIs(script, "go", 1);
            CES2ActionTaskStartTimer clock = script.Task<CES2ActionTaskStartTimer>();
            clock.m_timerName = "clock";
            CES2Action running = script.Action(clock);
            // A Disable link: when go completes, running is disabled.
            CesScript.Link(running, go, CESPrereqType.Disable);
            CES2Action waiting = SetVariable(script, "enabled", 1);
            waiting.m_disabled = true;
            // An Enable link: go's completion enables waiting, which has no other prerequisite.
            CesScript.Link(waiting, go, CESPrereqType.Enable);

            Boot.Frames(3);
            Assert.True(script.System.IsTiming("clock"));
            Assert.False(Variables.Exists("enabled"));

            Variables.SetInt("go", 1);
            Boot.Frames(2);
            Assert.True(running.m_disabled);
            // Disabling stops the timer of the running action without completing that action.
            Assert.False(script.System.IsTiming("clock"));
            Assert.False(running.IsComplete);
            Assert.Equal(1, Variables.GetIntValue("enabled"));
        }

        [Fact]
        public void SystemsOfALowPriorityTickOnTheirOwnFrameOfTen()
        {
            Boot.Start();
            CesScript one = new CesScript(CESPriority.Low);
            CesScript two = new CesScript(CESPriority.Low);
            CES2Condition first = VariableIs(one, "key", 1);
            CES2Condition second = VariableIs(two, "key", 1);
            // Two low-priority systems get update frames five apart in a cycle of ten: 0 and 5.
            Assert.Equal(0, one.System.UpdateFrame);
            Assert.Equal(5, two.System.UpdateFrame);

            Boot.Frames(10);
            Variables.SetInt("key", 1);
            Assert.True(CesScript.RunUntil(() => first.IsComplete || second.IsComplete, 1f));
            int frame = Time.frameCount;
            // Whichever completes first does so on a frame whose number mod 10 equals its own
            // update frame.
            Assert.Equal(first.IsComplete ? 0 : 5, frame % 10);
            Assert.True(CesScript.RunUntil(() => first.IsComplete && second.IsComplete, 1f));
            // The other completes five frames later on its own frame, whether the order is 0 then
            // 5 or 5 then 10.
            Assert.Equal(5, Time.frameCount - frame);
        }

        [Fact]
        public void TheSchedulerTellsWhenASystemStartsAndWhenItCompletes()
        {
            Boot.Start();
            List<CESActivationArgs> told = new List<CESActivationArgs>();
            Game.Acquire<CES2Scheduler>().ActivationOccurred += (system, args) => told.Add(args);
            CesScript script = new CesScript(CESPriority.High, "Gate");
            // Inactive, the system does not run, even though the condition's variable already
            // holds.
            script.System.IsActive = false;
            CES2Condition open = VariableIs(script, "open", 1);
            script.Terminator(CESTerminatorType.Finalize, open);
            Variables.SetInt("open", 1);

            Boot.Frames(3);
            Assert.Empty(told);
            Assert.False(open.IsComplete);

            script.System.IsActive = true;
            Boot.Frames(3);
            Assert.True(script.System.IsComplete);
            // Exactly two notices: the start once the system is active, then the completion
            // through the terminator.
            Assert.Equal(2, told.Count);
            Assert.True(told[0].m_activating);
            Assert.Same(script.System, told[1].m_system);
            Assert.Equal("Gate", told[1].m_name);
            Assert.False(told[1].m_activating);
            Assert.Equal(CESCompletionType.Terminator, told[1].m_completionType);
        }
    }
}
