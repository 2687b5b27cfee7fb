/*
 * Runs one cause-and-effect script whose actions form a single chain: set a variable, commit it,
 * start a timer, activate a quest, give the player an item, unlock an insight, award an
 * achievement and take a checkpoint. Each action has the one before it as its prerequisite. After
 * three frames the timer is still running, so the test checks that the earlier steps are done and
 * the quest is not yet active. It then runs until the last action completes and checks each effect
 * through the variable database, the quest system, the inventory, the save manager and the
 * engine's log.
 */
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class CesProgressTaskTests
    {
        /// <summary>
        /// Looked up through Game.Acquire on each access rather than cached, so it always reads the
        /// database of the game the test booted.
        /// </summary>
        static VariableDatabase Variables { get { return Game.Acquire<VariableDatabase>(); } }

        [Fact]
        public void AScriptSetsAndCommitsAVariableTimesSetsTheQuestGivesAnItemUnlocksAnInsightAwardsAndCheckpoints()
        {
            // On Windows the game's online service is the local one, which logs each award. The
            // game boots, then the first chapter's scene readies the save manager for checkpoints.
            Boot.Start(Boot.NewDataFolder(), () => Application.platform = RuntimePlatform.WindowsPlayer);
            Engine.LoadScene(13);
            Boot.Frames(2);
            GameObject girl = CesScript.Player(ActorType.Girl, typeof(GirlAnimController), typeof(Inventory), typeof(CollectibleBehavior));
            GameObject stone = new GameObject("Stone");
            QuestSystem.Instance.Clear();
            QuestSystem.Instance.AddQuest("Find the stone", "", "found", "");
            Checkpoint checkpoint = new GameObject("Checkpoint").AddComponent<Checkpoint>();
            checkpoint.m_index = 1;
            // Empty arrays leave the checkpoint no objects to finalize, mark for deletion on
            // respawn or update.
            checkpoint.m_finalizeObjects = new RestoreSupport[0];
            checkpoint.m_markAsDeleteOnRespawn = new UniqueObject[0];
            checkpoint.m_updatedCES = new CauseAndEffectSystem[0];

            CesScript script = new CesScript();
            CES2ActionTaskVariableDB set = script.Task<CES2ActionTaskVariableDB>();
            set.m_varKey = "stones";
            set.m_varType = VarType.Integer;
            set.m_varIntVal = 3;
            CES2ActionTaskCommitVariableDB commit = script.Task<CES2ActionTaskCommitVariableDB>();
            commit.m_varKey = "stones";
            // Each Action call takes the earlier action as its prerequisite, so the commit runs
            // only after the set.
            CES2Action committed = script.Action(commit, script.Action(set));
            CES2ActionTaskStartTimer timer = script.Task<CES2ActionTaskStartTimer>();
            timer.m_timerName = "search";
            timer.m_timerLifespan = 0.2f;
            CES2Action timed = script.Action(timer, committed);
            CES2ActionTaskActiveQuest quest = script.Task<CES2ActionTaskActiveQuest>();
            quest.m_questName = "Find the stone";
            CES2ActionTaskChangeInventory give = script.Task<CES2ActionTaskChangeInventory>();
            give.m_invModType = InventoryModificationType.Add;
            give.m_inventoryItem = stone;
            CES2ActionTaskInsightUnlock insight = script.Task<CES2ActionTaskInsightUnlock>();
            insight.m_insightId = "2";
            CES2ActionTaskAwardAchievement award = script.Task<CES2ActionTaskAwardAchievement>();
            award.m_achievement = MIVIRO.Achievement.Insights_All;
            CES2ActionTaskCheckpoint save = script.Task<CES2ActionTaskCheckpoint>();
            save.m_checkpoint = checkpoint;
            // Nested from the inside out: the quest waits on the timer, then the item, insight,
            // award and checkpoint follow in that order.
            CES2Action last = script.Action(save, script.Action(award, script.Action(insight, script.Action(give, script.Action(quest, timed)))));

            Boot.Frames(3);
            Assert.True(committed.IsComplete);
            // Overwriting the variable and then reverting uncommitted changes must bring back 3,
            // which shows the commit task made 3 the committed value.
            Variables.SetInt("stones", 0);
            Variables.RevertUncommitted();
            Assert.Equal(3, Variables.GetIntValue("stones"));
            Variables.SetInt("found", 0);
            // Three frames fall well inside the timer's 0.2 s lifespan, so the timer action still
            // runs and the quest, next in the chain, is not yet active.
            Assert.True(script.System.IsTiming("search"));
            Assert.Null(QuestSystem.Instance.ActiveQuest);

            // One second gives the 0.2 s timer time to run out and the five actions after it time
            // to run in turn.
            Assert.True(CesScript.RunUntil(() => last.IsComplete, 1f));
            Assert.False(script.System.IsTiming("search"));
            Assert.Equal("Find the stone", QuestSystem.Instance.ActiveQuest.m_title);
            Assert.Same(stone, girl.GetComponent<Inventory>().GetItem());
            Assert.Contains("2", Game.AcquireComponent<SaveLoadManager>().GetUnlockedInsightIds());
            Assert.Contains(Engine.Log, line => line.EndsWith("SetAchievement Insights_All"));
            Assert.Same(checkpoint, Game.AcquireComponent<SaveLoadManager>().m_checkpoint);
        }
    }
}
