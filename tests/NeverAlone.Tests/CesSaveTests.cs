/*
 * Tests how a cause-and-effect system holds up through a restore and a save. The first test
 * follows a task's object reference through a respawn that replaces the object with a copy,
 * matched by the object's unique id. The second saves a completed system under a key for each save
 * slot, then loads that state into a new system, which stays complete and runs nothing.
 */
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class CesSaveTests
    {
        static VariableDatabase Variables { get { return Game.Acquire<VariableDatabase>(); } }

        // A script that hides the door once "leave" is 1.
        static CES2Action HideWhenLeaving(CesScript script, GameObject door)
        {
            CES2ConditionTaskVariableDB leave = script.Task<CES2ConditionTaskVariableDB>();
            leave.m_varKey = "leave";
            leave.m_varIntVal = 1;
            CES2ActionTaskEnableObject hide = script.Task<CES2ActionTaskEnableObject>();
            hide.m_enableObject = door;
            hide.m_doEnable = false;
            CES2Action action = script.Action(hide, script.Condition(leave));
            action.m_subjectType = CESSubjectType.No_Player_Indicated;
            return action;
        }

        [Fact]
        public void ATasksReferenceFollowsItsObjectThroughARestoreByTheObjectsUniqueId()
        {
            Boot.Start();
            Zone zone = Object.FindObjectOfType<Zone>();
            GameObject door = new GameObject("Door");
            door.transform.parent = zone.transform;
            RestoreSupport restore = door.AddComponent<RestoreSupport>();
            restore.m_relatedRestorableObjects = new UniqueObject[0];
            restore.m_rememberToDestroyIfReparented = new UniqueObject[0];
            CesScript script = new CesScript();
            CES2Action hide = HideWhenLeaving(script, door);
            Boot.Frames(1);

            // As the save manager readies a zone: references get ids, restorables their backups.
            script.System.GatherReferences();
            // GatherReferences gives the door a UniqueObject with a non-empty id and records that
            // id for the task's m_enableObject field.
            string uuid = door.GetComponent<UniqueObject>().UUID;
            Assert.False(string.IsNullOrEmpty(uuid));
            Assert.Equal(uuid, hide.LocalToUUID("m_enableObject"));
            // Init makes the door's backup, which resetToOriginal copies below.
            restore.Init();
            RestoreSupport.RemapUniqueObjects();

            // As a respawn does: the door is replaced by a copy of its backup, and the script, made
            // to start over, finds the copy.
            restore.resetToOriginal();
            RestoreSupport.RemapUniqueObjects();
            // Gathering again after the remap resolves the recorded id to the copy, so the task's
            // field now points at the copy.
            script.System.GatherReferences();
            script.System.ResetSystem();
            GameObject copy = RestoreSupport.GetUniqueGameObject(uuid);
            Assert.NotSame(door, copy);
            Assert.Same(copy, ((CES2ActionTaskEnableObject)hide.m_task).m_enableObject);

            Variables.SetInt("leave", 1);
            Boot.Frames(2);
            Assert.True(hide.IsComplete);
            // The hide acts on the copy, not on the replaced door.
            Assert.False(copy.activeSelf);
        }

        [Fact]
        public void ASystemsCompletionIsKeptUnderItsIdForEachSaveSlot()
        {
            Boot.Start();
            CesScript script = new CesScript();
            CES2ConditionTaskVariableDB done = script.Task<CES2ConditionTaskVariableDB>();
            done.m_varKey = "done";
            done.m_varIntVal = 1;
            script.Terminator(CESTerminatorType.Finalize, script.Condition(done));
            Variables.SetInt("done", 1);
            Boot.Frames(2);
            Assert.True(script.System.IsComplete);

            CauseAndEffectSerializer saved = script.System.GetSerializer();
            // The key joins the prefix, the type name and the slot, so prefix "abc" and slot 2
            // give abc_CauseAndEffectSystem_2, and slot 1 gives a different key.
            Assert.Equal("abc_CauseAndEffectSystem_2", saved.Key(2, "abc"));
            Assert.NotEqual(saved.Key(1, "abc"), saved.Key(2, "abc"));

            // Loaded into the script as a new level holds it, the script no longer runs.
            CesScript again = new CesScript();
            GameObject door = new GameObject("Door");
            CES2Action hide = HideWhenLeaving(again, door);
            // Load hands back the system it loaded into.
            Assert.Same(again.System, saved.Load(again.System));
            Variables.SetInt("leave", 1);
            Boot.Frames(3);
            // The loaded completion keeps the new script from running: leave is 1, yet hide never
            // completes and the door stays active.
            Assert.True(again.System.IsComplete);
            Assert.False(hide.IsComplete);
            Assert.True(door.activeSelf);
        }
    }
}
