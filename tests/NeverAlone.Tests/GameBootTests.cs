/*
 * Boots a Game and checks what it builds, wires and runs. Game.Instance is the game every test
 * reaches, and Game.Acquire and AcquireComponent find its agents and components. Boot.Start comes
 * first in each test, and Engine.Step or Boot.Frames then advance frames. The first test checks
 * start-up and one frame of updates, and the second checks that a duplicate Game is inert and that
 * destroying the game stops the agents. The last two check quitting to the main menu and what
 * GameReset clears. Worked submits a job to the job manager and reports whether its worker
 * finished it within a time limit.
 */
using System.Threading;
using UnityEngine;
using NeverAlone;
using Xunit;

namespace NeverAlone.Tests
{
    public class GameBootTests
    {
        // A job that only marks itself done, to see whether the job manager's worker takes it.
        class Job : JobBase
        {
            public override void DoWork()
            {
                base.DoWork();
                // Worked waits on IsDone, so the job must end itself here for a run to count.
                Finish();
            }
        }

        /// <summary>
        /// Polls with SpinWait.SpinUntil until the job is done or the milliseconds pass, returning
        /// false on timeout; callers pass 5000 when a run is expected and 200 when none is.
        /// </summary>
        static bool Worked(Job job, int milliseconds)
        {
            Game.Acquire<JobManager>().Submit(job);
            return SpinWait.SpinUntil(() => job.IsDone, milliseconds);
        }

        [Fact]
        public void GameAwakeBuildsAndStartsEverythingAndUpdatesItsAgentsEachFrame()
        {
            // Requests 1280 wide before booting, so a width of 1024 after Boot.Start can only come
            // from start-up changing it.
            Screen.SetResolution(1280, 720, false);
            Boot.Start();
            Game game = Game.Instance;

            Assert.NotNull(Game.AcquireDatabase<DamageDefDB>());
            Supervisor<IAgent> agents = game.SupervisorDB;
            // The supervisor's order is checked at both ends: QualityManager first and StatSystem
            // last.
            Assert.IsType<QualityManager>(agents.GetAgentAtIndex(0));
            Assert.IsType<StatSystem>(agents.GetAgentAtIndex(agents.GetAgentCount() - 1));
            // The supervisor's ZoneManager and Game.Acquire's must be the very same instance.
            Assert.Same(agents.GetAgent<ZoneManager>(), Game.Acquire<ZoneManager>());
            Assert.NotNull(Game.Acquire<SessionManager>());

            // The prefab instances and the UIManager from Resources hang under Game.
            Assert.Same(game.transform, Game.AcquireComponent<SaveLoadManager>().transform.parent);
            Assert.Same(game.transform, Game.AcquireComponent<GamestateManager>().transform.parent);
            Assert.Same(game.transform, Game.AcquireComponent<PlayerHealthManager>().transform.parent);
            Assert.Same(game.transform, Game.AcquireComponent<GameFramerateStats>().transform.parent);
            Assert.Same(game.transform, Game.AcquireComponent<UIManager>().transform.parent);

            // Started: the input system made its interface, the quality manager sized the screen.
            Assert.NotNull(Game.Acquire<InputSystem>().InputInterface);
            Assert.Equal(1024, Screen.width);

            // One frame: the zone manager announces the title's zone, the console runs its queue.
            int ready = 0;
            // Counts every ZoneReady event from here on, so exactly one after a single step means
            // one announcement in that frame.
            GameEventManager.Instance.Subscribe((e, s, a) => ++ready, GameEvent.ZoneReady);
            // Queued commands are not run at once; the cvar check after the step shows the queue
            // ran during that frame.
            Game.Acquire<DebugConsole>().QueueCommand("jobmanagergui 1");
            Engine.Step(Boot.Dt);
            Assert.Equal(1, ready);
            Assert.Equal(1, new ConsoleVariable("jobmanagergui").Integer);
            // The worker is already taking jobs after the first frame.
            Assert.True(Worked(new Job(), 5000));
        }

        [Fact]
        public void ASecondGameInitialisesNothingAndDestroyingGameShutsTheAgentsDown()
        {
            Boot.Start();
            Game first = Game.Instance;

            Game second = new GameObject("Game").AddComponent<Game>();
            Assert.Same(first, Game.Instance);
            Assert.Null(second.SupervisorDB);
            Assert.Null(second.PrefabInstances);

            // Unity's Object.Destroy takes effect at the end of the frame, so the step after it is
            // what actually destroys the game.
            Object.Destroy(first.gameObject);
            Engine.Step(Boot.Dt);
            // The job manager's worker was woken to end: a job submitted after it stays undone.
            Thread.Sleep(50);
            // A short timeout suffices here because the job is expected never to finish.
            Assert.False(Worked(new Job(), 200));
        }

        [Fact]
        public void QuitToMainMenuLoadsSceneOneKeepingTheGame()
        {
            Boot.Start();
            Game boot = Game.Instance;
            // Runs a few frames so start-up settles before quitting.
            Boot.Frames(5);

            Game.QuitToMainMenu();
            Boot.Frames(5);
            // On failure the message carries the engine's log to show why another level is loaded.
            Assert.True(1 == Application.loadedLevel, string.Join("\n", Engine.Log));
            Assert.Same(boot, Game.Instance);
            Assert.Equal(ZoneManager.Instance.Zonelist.FindDefaultZone(), ZoneManager.Instance.ActiveZone);
        }

        [Fact]
        public void GameResetOnEnableClearsTheQuestAndTheVariables()
        {
            Boot.Start();
            Game.Acquire<VariableDatabase>().SetInt("Test.Counter", 5);
            Singleton<QuestSystem>.Instance.ActiveQuestID = 7;
            // No quest 7 is listed, and a variable still changes under it.
            Game.Acquire<VariableDatabase>().SetInt("Test.Counter", 6);
            Assert.Equal(6, Game.Acquire<VariableDatabase>().GetIntValue("Test.Counter"));

            // Adding the component is enough: the quest and the variable are checked with no frame
            // stepped in between.
            new GameObject("Reset").AddComponent<GameReset>();
            Assert.Equal(-1, Singleton<QuestSystem>.Instance.ActiveQuestID);
            Assert.Equal(0, Game.Acquire<VariableDatabase>().GetIntValue("Test.Counter"));
        }
    }
}
