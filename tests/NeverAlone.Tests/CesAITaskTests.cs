/*
 * Checks that CES script tasks act on AIs and objects. A wolf walks to a den, patrols between
 * waypoints and is stopped. A waypoint link is cut both ways, the fox's state and speed clamp are
 * changed, a bear is frozen, the fox carries a fish on its jaw, and a spawner places a seal. Act
 * creates a task, wraps it in an action that waits on the given prerequisites and sets its subject
 * kind, while Waypoint adds a point linked one way to another id. After two frames the actions
 * without prerequisites are checked, and the walk, patrol and stop chain is then run until each
 * part completes.
 */
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class CesAITaskTests
    {
        /// <summary>
        /// Creates the task and its action behind the prerequisites, then sets who it acts on. The
        /// action is returned through the out parameter, so callers can chain on it or read
        /// IsComplete.
        /// </summary>
        static T Act<T>(CesScript script, CESSubjectType subject, out CES2Action action, params CES2Object[] prerequisites) where T : CESActionTask
        {
            T task = script.Task<T>();
            action = script.Action(task, prerequisites);
            action.m_subjectType = subject;
            return task;
        }

        /// <summary>
        /// Adds a waypoint with the given id under the system, holding one connection to linkedTo.
        /// Two calls that link to each other form a two-way patrol.
        /// </summary>
        static Waypoint Waypoint(WaypointSystem system, int id, Vector3 position, int linkedTo)
        {
            Waypoint waypoint = new GameObject("Waypoint" + id).AddComponent<Waypoint>();
            waypoint.transform.parent = system.transform;
            waypoint.transform.position = position;
            waypoint.m_uniqueId = id;
            waypoint.m_connections.Add(new WptConnection { m_id = linkedTo });
            return waypoint;
        }

        [Fact]
        public void AScriptWalksPatrolsStopsChangesStateClampsFreezesCarriesAndSpawns()
        {
            Boot.Start();
            GameObject fox = CesPlayerTaskTests.Fox();
            CompanionAI foxAI = fox.GetComponent<CompanionAI>();
            foxAI.m_attackBone = new GameObject("Jaw").transform;
            foxAI.m_attackBone.parent = fox.transform;
            BaseAI wolf = new GameObject("Wolf").AddComponent<BaseAI>();
            wolf.m_moveSpeed = 5f;
            Transform den = new GameObject("Den").transform;
            den.position = new Vector3(3f, 0f, 0f);
            WaypointSystem patrol = new GameObject("Patrol").AddComponent<WaypointSystem>();
            Waypoint near = Waypoint(patrol, 1, new Vector3(5f, 0f, 0f), 2);
            Waypoint far = Waypoint(patrol, 2, new Vector3(9f, 0f, 0f), 1);
            BaseAI bear = new GameObject("Bear").AddComponent<BaseAI>();
            GameObject fish = new GameObject("Fish");
            ObjectSpawner spawner = new GameObject("Spawner").AddComponent<ObjectSpawner>();
            spawner.transform.position = new Vector3(0f, 4f, 0f);
            spawner.m_prefabs.Add(Engine.CreatePrefab("Seal"));
            Boot.Frames(1);

            CesScript script = new CesScript();
            CES2Action walking, patrolling, stopping, other;
            // O acts on the object named in each task, and F on the companion, which is the fox.
            CESSubjectType O = CESSubjectType.Other, F = CESSubjectType.Companion;
            CES2ActionTaskAILocomoteToPoint walk = Act<CES2ActionTaskAILocomoteToPoint>(script, O, out walking);
            walk.m_otherLocomoteSubject = wolf;
            walk.m_locomoteDestination = den;
            // The patrol waits on the walk, and the stop waits on the patrol, so the three run in
            // that order.
            CES2ActionTaskWaypointSystem route = Act<CES2ActionTaskWaypointSystem>(script, O, out patrolling, walking);
            route.m_otherWaypointSubject = wolf;
            route.m_waypointSystem = patrol;
            // Stops the wolf two tenths of a second into its patrol.
            patrolling.m_postDelay = 0.2f;
            Act<CES2ActionTaskAIStopLocomoting>(script, O, out stopping, patrolling).m_otherLocomoteSubject = wolf;
            // With two directions set and connect off, both links, near to far and far to near,
            // must be disabled.
            CES2ActionTaskWaypointConnection link = Act<CES2ActionTaskWaypointConnection>(script, O, out other);
            link.m_waypoint = near;
            link.m_twoDirectionalWaypoint = true;
            link.m_doWaypointConnect = false;
            Act<CES2ActionTaskChangeAIState>(script, F, out other).m_changeAIStateID = PartnerAI.STATE_DANGER_AVOIDANCE;
            Act<CES2ActionTaskClampAISpeed>(script, F, out other).m_clampSpeed = 0.5f;
            CES2ActionTaskFreezeAI freeze = Act<CES2ActionTaskFreezeAI>(script, O, out other);
            freeze.m_freezeSubject = bear;
            freeze.m_freeze = true;
            CES2ActionTaskCompanionCarry carry = Act<CES2ActionTaskCompanionCarry>(script, F, out other);
            carry.m_companionCarryObject = fish;
            // The offset is local to the attack bone, which becomes the fish's parent.
            carry.m_companionCarryOffset = new Vector3(0f, 0.1f, 0.3f);
            Act<CES2ActionTaskSpawn>(script, O, out other).m_spawner = spawner;

            Boot.Frames(2);
            Assert.False(walking.IsComplete);
            Assert.False(near.ConnectionList[0].m_allowConnection);
            Assert.False(far.ConnectionList[0].m_allowConnection);
            Assert.True(foxAI.IsInState(PartnerAI.STATE_DANGER_AVOIDANCE));
            Assert.Equal(0.5f, foxAI.ClampSpeed);
            Assert.Same(foxAI.m_attackBone, fish.transform.parent);
            Assert.Equal(new Vector3(0f, 0.1f, 0.3f), fish.transform.localPosition);
            GameObject seal = GameObject.Find("Seal(Clone)");
            Assert.NotNull(seal);
            Assert.Equal(spawner.transform.position, seal.transform.position);

            // The bear, frozen, does not go where it is sent.
            bear.MoveToPointCES(script.System, new Vector3(0f, 0f, 5f));
            Assert.True(CesScript.RunUntil(() => walking.IsComplete, 1f));
            // The den is at x 3, so the walk must end within 0.3 m of it.
            Assert.InRange(wolf.transform.position.x, 2.7f, 3.3f);
            Assert.True(CesScript.RunUntil(() => stopping.IsComplete, 1f));
            float stoppedAt = wolf.transform.position.x;
            // At 5 m/s for the 0.2 s delay toward the waypoint at x 5, the wolf should stop around
            // x 3 + 1 = 4.
            Assert.InRange(stoppedAt, 3.5f, 4.8f);
            Boot.Frames(5);
            // Five more frames must not move the stopped wolf.
            Assert.Equal(stoppedAt, wolf.transform.position.x);
            Assert.Equal(Vector3.zero, bear.transform.position);
        }
    }
}
