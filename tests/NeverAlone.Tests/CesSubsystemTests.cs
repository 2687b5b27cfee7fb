/*
 * Checks how cause-and-effect scripts end and how their sub-systems nest. Each test builds a
 * script through CesScript, whose actions add to integer variables or start timers and whose
 * terminators fire on variable conditions made by CesRunTests.VariableIs. It then steps frames
 * with Boot and reads the results from the game's VariableDatabase. Sub-system membership is set
 * by assigning SubSystemID after the objects are made.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class CesSubsystemTests
    {
        /// <summary>
        /// Fetched from the running game on each read, so it belongs to whichever game the current
        /// test started.
        /// </summary>
        static VariableDatabase Variables { get { return Game.Acquire<VariableDatabase>(); } }

        /// <summary>
        /// An action whose task adds 1 to the integer variable key each time it runs, gated on the
        /// given prerequisites; it is returned so callers can chain it or place it in a sub-system.
        /// </summary>
        static CES2Action AddToVariable(CesScript script, string key, params CES2Object[] prerequisites)
        {
            CES2ActionTaskVariableDB task = script.Task<CES2ActionTaskVariableDB>();
            task.m_varKey = key;
            task.m_varType = VarType.Integer;
            task.m_varIncrement = true;
            task.m_varIntVal = 1;
            return script.Action(task, prerequisites);
        }

        /// <summary>
        /// An action starting a timer with that name that lasts lifespan seconds, gated on the
        /// prerequisites.
        /// </summary>
        static CES2Action Clock(CesScript script, string name, float lifespan, params CES2Object[] prerequisites)
        {
            CES2ActionTaskStartTimer task = script.Task<CES2ActionTaskStartTimer>();
            task.m_timerName = name;
            task.m_timerLifespan = lifespan;
            return script.Action(task, prerequisites);
        }

        [Fact]
        public void AFinalizingTerminatorCompletesTheSystemDeletesItAndTakesTheCheckpoint()
        {
            CesScript.Level();
            Checkpoint checkpoint = new GameObject("Checkpoint").AddComponent<Checkpoint>();
            checkpoint.m_index = 3;
            // Empty arrays give the checkpoint nothing to finalize, mark or update when it is
            // taken.
            checkpoint.m_finalizeObjects = new RestoreSupport[0];
            checkpoint.m_markAsDeleteOnRespawn = new UniqueObject[0];
            checkpoint.m_updatedCES = new CauseAndEffectSystem[0];
            CesScript script = new CesScript();
            CES2Condition end = CesRunTests.VariableIs(script, "end", 1);
            CES2Terminator terminator = script.Terminator(CESTerminatorType.Finalize, end);
            terminator.m_deleteUponTermination = true;
            terminator.m_checkpointOnTermination = checkpoint;

            // With end unset, the terminator's condition is false, so three frames leave the
            // system running.
            Boot.Frames(3);
            Assert.False(script.System.IsComplete);
            Variables.SetInt("end", 1);
            // One frame after the variable changes is enough for the finalizing terminator to act.
            Boot.Frames(1);
            Assert.True(script.System.IsComplete);
            Assert.Same(checkpoint, Game.AcquireComponent<SaveLoadManager>().m_checkpoint);
            // m_deleteUponTermination has removed the system, so its reference now compares equal
            // to null.
            Assert.True(script.System == null);
        }

        [Fact]
        public void AResettingTerminatorRunsTheScriptAgainAndADisablingOneStopsItsSubSystem()
        {
            Boot.Start();
            CesScript script = new CesScript();
            CES2Action count = AddToVariable(script, "count");
            CES2Condition once = CesRunTests.VariableIs(script, "count", 1, count);
            script.Terminator(CESTerminatorType.Reset, once);

            CES2SubSystem group = script.Add(new CES2SubSystem("Group", script.System));
            CES2Action clock = Clock(script, "clock", 0.5f);
            clock.SubSystemID = group.m_cesID;
            CES2Terminator stop = script.Terminator(CESTerminatorType.DisableSubSustem, CesRunTests.VariableIs(script, "stop", 1));
            stop.SubSystemID = group.m_cesID;

            // Six frames: count goes to 1, once holds and the reset runs the script again, and
            // count goes to 2; once (count == 1) never holds again, so the script stays
            // incomplete.
            Boot.Frames(6);
            Assert.Equal(2, Variables.GetIntValue("count"));
            Assert.True(count.IsComplete);
            Assert.False(once.IsComplete);

            Variables.SetInt("stop", 1);
            Boot.Frames(1);
            Assert.True(clock.m_disabled);
            // 40 frames are 0.8 s, past the clock's 0.5 s lifespan, yet the disabled clock never
            // completes.
            Boot.Frames(40);
            Assert.False(clock.IsComplete);
            Assert.False(script.System.IsComplete);
        }

        [Fact]
        public void ASubSystemIsDuplicatedWithItsLinksThenItsChildrenArePromotedOrDeleted()
        {
            Boot.Start();
            CesScript script = new CesScript();
            CES2SubSystem group = script.Add(new CES2SubSystem("Group", script.System));
            CES2Action first = AddToVariable(script, "count");
            CES2Action second = AddToVariable(script, "count", first);
            CES2SubSystem inner = script.Add(new CES2SubSystem("Inner", script.System));
            CES2Action third = AddToVariable(script, "count", second);
            // Group holds first, second and inner; inner holds third, whose prerequisite second
            // lies outside inner.
            first.SubSystemID = second.SubSystemID = inner.SubSystemID = group.m_cesID;
            third.SubSystemID = inner.m_cesID;

            GameObject rock = new GameObject("Rock"), log = new GameObject("Log");
            first.ValidateCESMapping("target", rock);

            CES2SubSystem copy = (CES2SubSystem)script.System.DuplicateObject(group);
            List<CES2Object> children = new List<CES2Object>();
            script.System.GetObjectsOfSubSystem(copy.m_cesID, ref children);
            // A copy pointed at another object leaves the original's mapping as it was.
            Assert.Same(log, children[0].ValidateCESMapping("target", log));
            // A null target returns the mapping already held, here the rock.
            Assert.Same(rock, first.ValidateCESMapping("target", (GameObject)null));
            Assert.Equal(3, children.Count);
            Assert.Equal(children, copy.HierarchyList);
            Assert.Equal(3, group.HierarchyList.Count);
            // The copies' links among themselves point at the copies, a link out of the group
            // stays.
            Assert.Equal(new List<int> { children[0].m_cesID }, children[1].PrerequisiteList);
            CES2SubSystem innerCopy = (CES2SubSystem)children[2];
            CES2Object thirdCopy = Assert.Single(innerCopy.HierarchyList);
            // The third's copy still waits on the original second.
            Assert.Equal(new List<int> { second.m_cesID }, thirdCopy.PrerequisiteList);
            // The copy gets its own task object, not the original's.
            Assert.NotSame(third.GetTask(), thirdCopy.GetTask());

            script.System.RemoveObject(copy, false);
            Assert.Null(script.System.FindObjectByID(copy.m_cesID));
            // Removing the copy without its children promotes them to the top level, with
            // SubSystemID -1.
            Assert.Equal(-1, children[0].SubSystemID);
            Assert.Contains(children[0], script.System.Hierarchy.HierarchyList);

            int before = script.System.m_objects.Count;
            script.System.RemoveObject(group, true);
            // Deleting the group with its children removes five objects: group, first, second,
            // inner and third.
            Assert.Equal(before - 5, script.System.m_objects.Count);
            Assert.Null(script.System.FindObjectByID(third.m_cesID));

            // The objects left run: the promoted copies and the copy of the inner group.
            Boot.Frames(3);
            // Three increments: the copies of first and second, and the copy of third inside the
            // inner group's copy.
            Assert.Equal(3, Variables.GetIntValue("count"));
        }
    }
}
