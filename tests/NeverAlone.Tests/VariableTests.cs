/*
 * Checks the variable database and what is built on it: typed reads, change events, commit and
 * revert, JSON round trips, quests completed by variable values, and the single-item inventory.
 * The variable and quest tests start the game through StartWithData, which supplies its own vardb
 * and quests resources, so every expected value traces back to the two strings at the top. The
 * inventory test needs no data and starts the game plainly.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class VariableTests
    {
        /// <summary>
        /// Each entry gives a key, its value written as text, and a type of Integer, Float or
        /// String; Fish.Caught starts at 0 and Fish.Needed at 3 for the Fishing quest.
        /// </summary>
        const string Vardb = @"{
	""entry"": { ""key"": ""Fish.Caught"", ""value"": ""0"", ""type"": ""Integer"" },
	""entry"": { ""key"": ""Fish.Needed"", ""value"": ""3"", ""type"": ""Integer"" },
	""entry"": { ""key"": ""Wind.Speed"", ""value"": ""1.5"", ""type"": ""Float"" },
	""entry"": { ""key"": ""Village.Name"", ""value"": ""Kunuuksaayuka"", ""type"": ""String"" }
}";
        /// <summary>
        /// Quests name their current and maximum values by variable key; Fishing ends when
        /// Fish.Caught reaches Fish.Needed, while Windy has no maximum.
        /// </summary>
        const string Quests = @"{
	""quest"": { ""id"": ""4"", ""title"": ""Fishing"", ""description"": ""Catch three fish"", ""currentValue"": ""Fish.Caught"", ""maxValue"": ""Fish.Needed"", ""useVars"": ""True"", ""hasMax"": ""True"" },
	""quest"": { ""id"": ""9"", ""title"": ""Windy"", ""description"": ""Feel the wind"", ""currentValue"": ""Wind.Speed"", ""maxValue"": """", ""useVars"": ""True"", ""hasMax"": ""False"" }
}";

        // Starts the game with the variables and quests above as its data.
        static VariableDatabase StartWithData()
        {
            // Starts in a fresh data folder, with a callback that adds the two text assets as the
            // resources named vardb and quests.
            Boot.Start(Boot.NewDataFolder(), () =>
            {
                Engine.AddResource("vardb", new TextAsset(Vardb));
                Engine.AddResource("quests", new TextAsset(Quests));
            });
            return Game.Acquire<VariableDatabase>();
        }

        [Fact]
        public void VariablesFromTheDatabaseChangeCommitRevertAndRoundTripThroughJSON()
        {
            VariableDatabase vars = StartWithData();
            var changes = new List<string>();
            // Each change is recorded as key:old>new using the integer values.
            vars.VariableChanged += e => changes.Add(e.key + ":" + e.oldIntVal + ">" + e.newIntVal);
            Assert.Equal(3, vars.GetIntValue("Fish.Needed"));
            Assert.Equal(1.5f, vars.GetFloatValue("Wind.Speed"));
            Assert.Equal("Kunuuksaayuka", vars.GetStringValue("Village.Name"));

            vars.IncrementInt("Fish.Caught");
            vars.SetInt("Fish.Caught", 2);
            // Both the increment and the set raised a change, each carrying the value before it.
            Assert.Equal(new[] { "Fish.Caught:0>1", "Fish.Caught:1>2" }, changes);
            // Nothing is committed yet, so reverting returns to the loaded 0.
            vars.RevertUncommitted();
            Assert.Equal(0, vars.GetIntValue("Fish.Caught"));

            vars.SetInt("Fish.Caught", 2);
            vars.Set("Village.Name", "Barrow");
            vars.Commit();
            vars.SetInt("Fish.Caught", 3);
            // Reverting now undoes only the 3, going back to the committed 2.
            vars.RevertUncommitted();
            Assert.Equal(2, vars.GetIntValue("Fish.Caught"));

            // A committed database writes its data's variables out and reads them back.
            string json = vars.ToJSON();
            // The values are spoiled after serializing so that reading the JSON back has to
            // restore them.
            vars.SetInt("Fish.Caught", 0);
            vars.Set("Village.Name", "");
            Assert.True(vars.FromJSON(json));
            Assert.Equal(2, vars.GetIntValue("Fish.Caught"));
            Assert.Equal("Barrow", vars.GetStringValue("Village.Name"));
            Assert.Equal(1.5f, vars.GetFloatValue("Wind.Speed"));
        }

        [Fact]
        public void CommittingOneVariableKeepsLaterChangesToItRevertible()
        {
            VariableDatabase vars = StartWithData();
            vars.SetInt("Fish.Caught", 1);
            // Committing by name fixes 1 as the value a later revert goes back to.
            vars.Commit("Fish.Caught");
            vars.SetInt("Fish.Caught", 2);
            vars.RevertUncommitted();
            Assert.Equal(1, vars.GetIntValue("Fish.Caught"));
        }

        [Fact]
        public void TheActiveQuestCompletesWhenItsVariableReachesItsMaximum()
        {
            VariableDatabase vars = StartWithData();
            QuestSystem quests = Singleton<QuestSystem>.Instance;
            var completed = new List<string>();
            // Kept in a variable so the finally block can detach it from the shared singleton even
            // when an assertion fails.
            QuestSystem.QuestCompletionHandler heard = a => completed.Add(a.m_questTitle);
            quests.QuestCompletionOccurred += heard;
            try
            {
                Assert.Equal(2, quests.QuestCount);
                quests.ActiveQuestID = quests.FindQuest("Fishing").UniqueID;
                Assert.Equal(4, quests.ActiveQuestID);
                // 2 of the 3 fish needed does not complete the quest.
                vars.IncrementInt("Fish.Caught", 2);
                Assert.True(quests.HasActiveQuest);
                // The third fish reaches the maximum of 3: the quest completes once, and no quest
                // is active afterward.
                vars.IncrementInt("Fish.Caught");
                Assert.Equal(new[] { "Fishing" }, completed);
                Assert.False(quests.HasActiveQuest);

                // A quest that is already done is refused as the active one.
                quests.ActiveQuestID = 4;
                Assert.Equal(-1, quests.ActiveQuestID);
                // Without a maximum, any value above zero completes it.
                vars.SetFloat("Wind.Speed", 0f);
                quests.ActiveQuestID = 9;
                vars.SetFloat("Wind.Speed", 0.5f);
                Assert.Equal(new[] { "Fishing", "Windy" }, completed);
            }
            finally
            {
                quests.QuestCompletionOccurred -= heard;
            }
        }

        [Fact]
        public void TheInventoryHoldsOneItemAndTellsOfEachChange()
        {
            Boot.Start();
            Inventory inventory = new GameObject("Girl").AddComponent<Inventory>();
            GameObject bola = new GameObject("Bola");
            var changes = new List<string>();
            inventory.InventoryModified += (inv, args) => changes.Add((args.m_added ? "+" : "-") + args.m_inventoryObj.name);

            inventory.AddItem(bola);
            Assert.Same(bola, inventory.GetItem());
            // RemoveItem(true) takes the item out and, as the check after a frame shows, destroys
            // it.
            inventory.RemoveItem(true);
            Assert.False(inventory.HasItem);
            // Unity destroys objects at the end of the frame, so a frame must pass before the
            // destroyed bola compares equal to null.
            Boot.Frames(1);
            Assert.True(bola == null);
            Assert.Equal(new[] { "+Bola", "-Bola" }, changes);
        }
    }
}
