/*
 * Drives the game's trigger volumes through short scripted scenes and checks what each one does to
 * whoever crosses it. Each test starts the game with Boot.Start and builds actors and volumes
 * through WorldScene. It lets a couple of frames run so the scene settles, then moves actors by
 * setting transform positions and runs more frames before asserting, since entries and exits are
 * only seen once frames pass. Private volume fields are set by name through MenuPrefabs.Set, and
 * each test ends with WorldScene.NoExceptions as its last check on the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class TriggerTests
    {
        /// <summary>
        /// Starting spot for actors, far enough along negative x to lie outside every volume built
        /// at or right of the origin; moving an actor back here is how the tests make it leave.
        /// </summary>
        static readonly Vector3 Outside = new Vector3(-10f, 0f, 0f);

        [Fact]
        public void AVolumeTracksTheActorsOfItsTypeAndTellsOfEachEntryAndExit()
        {
            Boot.Start();
            // Both players start outside; only the girl matches the volume's actor type, so the
            // fox's later entry is expected to be ignored.
            GameObject girl = WorldScene.Player(ActorType.Girl, Outside);
            GameObject fox = WorldScene.Player(ActorType.Companion, Outside);
            EnvironmentTrigger volume = WorldScene.Volume<EnvironmentTrigger>(Vector3.zero, new Vector3(4f, 4f, 4f), ActorType.Girl);
            // Turned on so the volume keeps the actors it tracks, which IsTrackedActor and
            // ActorsInsideCount read below.
            volume.m_trackActors = true;
            var told = new List<string>();
            // Each notice becomes a name plus in or out, so the final list shows the order of
            // events and that the fox raised none.
            volume.TriggerChanged += (t, a) => told.Add(a.m_object.name + (a.m_entering ? " in" : " out"));
            // Frames run before any move, so the starting positions outside are settled and no
            // entry is reported for them.
            Boot.Frames(2);

            girl.transform.position = Vector3.zero;
            fox.transform.position = Vector3.zero;
            Boot.Frames(2);
            Assert.True(volume.IsTrackedActor(girl));
            Assert.False(volume.IsTrackedActor(fox));
            // One, not two: the fox stands on the same spot yet is not counted.
            Assert.Equal(1, volume.ActorsInsideCount);

            girl.transform.position = Outside;
            Boot.Frames(2);
            Assert.Equal(0, volume.ActorsInsideCount);
            // Exactly two notices, both for the girl, entry first and then exit.
            Assert.Equal(new[] { "Girl in", "Girl out" }, told);
            WorldScene.NoExceptions();
        }

        /// <summary>
        /// Reads the private m_health field of the Health component by name, so the damage tests
        /// can check exact values.
        /// </summary>
        static float HealthOf(GameObject go)
        {
            return WorldScene.Get<float>(go.GetComponent<Health>(), "m_health");
        }

        [Fact]
        public void DamageVolumesHurtWhoEntersAndStaysAndTheDeadlyOnesKill()
        {
            Boot.Start();
            // The volumes stand 10 units apart along x, so each actor moved onto one centre is
            // inside only that volume.
            DamageTrigger spikes = WorldScene.Volume<DamageTrigger>(new Vector3(0f, 0f, 0f), new Vector3(2f, 2f, 2f), ActorType.Anything);
            spikes.m_damageDefID = 1;   // 25 on entry, 10 a second inside
            DualDamageTrigger thorns = WorldScene.Volume<DualDamageTrigger>(new Vector3(10f, 0f, 0f), new Vector3(2f, 2f, 2f), ActorType.Anything);
            thorns.m_damageDefID = 1;
            thorns.m_damageDefID2 = 1;
            EnduranceTrigger water = WorldScene.Volume<EnduranceTrigger>(new Vector3(20f, 0f, 0f), new Vector3(2f, 2f, 2f), ActorType.Anything);
            water.m_damageOnEnter = 5f;
            water.m_drainPerSecond = 50f;
            WorldScene.Volume<DeathTrigger>(new Vector3(30f, 0f, 0f), new Vector3(2f, 2f, 2f), ActorType.Anything);
            // The crusher's halves: a body already in the bottom one is crushed when the top one
            // comes down on it.
            CrusherTrigger bottom = WorldScene.Volume<CrusherTrigger>(new Vector3(40f, 0f, 0f), new Vector3(2f, 2f, 2f), ActorType.Anything);
            CrusherTrigger top = WorldScene.Volume<CrusherTrigger>(new Vector3(40f, 4f, 0f), new Vector3(2f, 2f, 2f), ActorType.Anything);
            bottom.m_oppositeTrigger = top;
            top.m_oppositeTrigger = bottom;
            top.m_damageDefID = bottom.m_damageDefID = 1;
            // Four actors wait outside, while E is placed inside the bottom crusher half from the
            // start.
            GameObject a = WorldScene.Actor("A", Outside), b = WorldScene.Actor("B", Outside), c = WorldScene.Actor("C", Outside);
            GameObject d = WorldScene.Actor("D", Outside), e = WorldScene.Actor("E", new Vector3(40f, 0f, 0f));
            Boot.Frames(2);
            // Standing in the bottom half alone, before the top comes down, must leave E unharmed.
            Assert.Equal(100f, HealthOf(e));

            a.transform.position = new Vector3(0f, 0f, 0f);
            b.transform.position = new Vector3(10f, 0f, 0f);
            c.transform.position = new Vector3(20f, 0f, 0f);
            d.transform.position = new Vector3(30f, 0f, 0f);
            // Lowering the top half from y 4 to y 1 brings it down onto the bottom half where E
            // stands, which is what crushes E.
            top.transform.position = new Vector3(40f, 1f, 0f);
            // The expected healths below count 0.2 seconds spent inside over these 11 frames.
            Boot.Frames(11);
            // Definition 1 on the spikes: 25 on entry, then 10 a second for 0.2 seconds, so 100 -
            // 25 - 2 = 73.
            Assert.Equal(100f - 25f - 10 * 0.2f, HealthOf(a), 3);
            // Thorns apply both definitions, each set to 1, so entry costs 2 × 25 = 50 and staying
            // costs 2 × 10 × 0.2 = 4, leaving 46.
            Assert.Equal(100f - 50f - 10 * 0.4f, HealthOf(b), 3);
            // Water: 5 on entry plus a drain of 50 a second for 0.2 seconds, which is 10, leaving
            // 85.
            Assert.Equal(100f - 5f - 10 * 1f, HealthOf(c), 3);
            // The death volume destroys D; a destroyed Unity object compares equal to null through
            // ==, which is why == is used here rather than Assert.Null.
            Assert.True(d == null);
            // E takes a single 25 hit from definition 1 when crushed, with no per-second loss
            // expected.
            Assert.Equal(75f, HealthOf(e), 3);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void TheEndOfLevelVolumeTakesThePlayerBackToTheMainMenu()
        {
            Boot.Start();
            GameObject girl = WorldScene.Player(ActorType.Girl, Outside);
            WorldScene.Volume<EndOfLevelTrigger>(Vector3.zero, new Vector3(2f, 2f, 2f), ActorType.Girl);
            Boot.Frames(2);

            girl.transform.position = Vector3.zero;
            // Five frames, more than the two used elsewhere, are given for the level change to
            // take place.
            Boot.Frames(5);
            // The assertion expects level index 1 to be loaded once the girl has entered.
            Assert.Equal(1, Application.loadedLevel);
            WorldScene.NoExceptions();
        }

        // What a weight-damage volume's target hears.
        class Ice : MonoBehaviour
        {
            /// <summary>
            /// Records each call in order, so the test can compare the whole sequence of intervals
            /// and the completion.
            /// </summary>
            public readonly List<string> m_heard = new List<string>();
            /// <summary>
            /// No code here calls these methods directly, so their names are what connects them to
            /// the volume.
            /// </summary>
            void OnWeightDamageInterval(int interval) { m_heard.Add("interval " + interval); }
            void OnWeightDamageComplete() { m_heard.Add("complete"); }
        }

        [Fact]
        public void AiVolumesSteerTheAiOfWhoIsInside()
        {
            Boot.Start();
            // The girl gets an Animator and a CharacterAnimBase; the fox also gets the CompanionAI
            // whose state the assertions read.
            GameObject girl = WorldScene.Player(ActorType.Girl, Outside, typeof(Animator), typeof(CharacterAnimBase));
            GameObject fox = WorldScene.Player(ActorType.Companion, Outside, typeof(Animator), typeof(CharacterAnimBase), typeof(CompanionAI));
            CompanionAI foxAI = fox.GetComponent<CompanionAI>();
            BaseAI bear = new GameObject("Bear").AddComponent<BaseAI>();
            // Threat level 2 matches the level the danger volume is given below; dropping it to 0
            // later is what should end the danger state.
            bear.ThreatLevel = 2;
            DangerTrigger danger = WorldScene.Volume<DangerTrigger>(new Vector3(0f, 0f, 0f), new Vector3(4f, 4f, 4f), ActorType.Companion);
            Transform safety = new GameObject("Safety").transform;
            // The safe spot, threat source and threat level are private fields of the volume, set
            // here by name.
            MenuPrefabs.Set(danger, "m_safeSpot", safety);
            MenuPrefabs.Set(danger, "m_threatAI", bear);
            MenuPrefabs.Set(danger, "m_threatLevel", 2);
            FollowDistanceTrigger follow = WorldScene.Volume<FollowDistanceTrigger>(new Vector3(10f, 0f, 0f), new Vector3(4f, 4f, 4f), ActorType.Companion);
            follow.m_followDistance = 6f;
            follow.m_followIdleDistance = 2.5f;
            CompanionInteractionTrigger cave = WorldScene.Volume<CompanionInteractionTrigger>(new Vector3(20f, 0f, 0f), new Vector3(4f, 4f, 4f), ActorType.Girl);
            cave.m_disableAI = true;
            // A rabbit that takes the patrol of the waypoints when it crosses the volume.
            WaypointSystem route = new GameObject("Route").AddComponent<WaypointSystem>();
            GameObject post = new GameObject("Post");
            post.transform.parent = route.transform;
            post.transform.position = new Vector3(30f, 5f, 0f);
            post.AddComponent<Waypoint>();
            WaypointTrigger waypoints = WorldScene.Volume<WaypointTrigger>(new Vector3(30f, 0f, 0f), new Vector3(4f, 4f, 4f), ActorType.AnyAI);
            waypoints.m_waypoints = route;
            GameObject rabbit = WorldScene.Actor("Rabbit", Outside);
            rabbit.AddComponent<BaseAI>();
            // A current under water that takes in who drifts into it and lets go at its exit.
            UnderwaterCurrent current = new GameObject("Current").AddComponent<UnderwaterCurrent>();
            current.transform.position = new Vector3(40f, 0f, 0f);
            UnderwaterCurrentTrigger intake = WorldScene.Volume<UnderwaterCurrentTrigger>(new Vector3(40f, 0f, 0f), new Vector3(4f, 4f, 4f), ActorType.CurrentResponders);
            intake.Current = current;
            UnderwaterCurrentTrigger exit = WorldScene.Volume<UnderwaterCurrentTrigger>(new Vector3(60f, 0f, 0f), new Vector3(4f, 4f, 4f), ActorType.CurrentResponders);
            exit.Current = current;
            exit.IsExit = true;
            GameObject seal = WorldScene.Actor("Seal", Outside);
            seal.AddComponent<UnderwaterCurrentFollower>();
            Boot.Frames(2);

            // Girl, fox and safe spot are placed together at the danger volume's centre in one
            // chained assignment.
            girl.transform.position = fox.transform.position = safety.position = Vector3.zero;
            Boot.Frames(2);
            Assert.True(foxAI.IsInDangerAvoidanceState());
            Assert.Same(safety, foxAI.SafetySpot);
            // With the bear's threat now below the volume's level of 2, the fox is expected to
            // leave danger avoidance while still inside.
            bear.ThreatLevel = 0;
            Boot.Frames(2);
            Assert.False(foxAI.IsInDangerAvoidanceState());

            girl.transform.position = fox.transform.position = new Vector3(10f, 0f, 0f);
            Boot.Frames(2);
            // The follow volume copies its two distances onto the companion while it is inside.
            Assert.Equal(6f, foxAI.m_trailDistance);
            Assert.Equal(2.5f, foxAI.m_trailIdleDistance);

            girl.transform.position = new Vector3(20f, 0f, 0f);
            // The cave volume watches the girl, yet it is the fox's AI that is switched off, and
            // switched back on once she leaves.
            Boot.Frames(2);
            Assert.False(foxAI.AIEnabled);
            girl.transform.position = Outside;
            Boot.Frames(2);
            Assert.True(foxAI.AIEnabled);

            rabbit.transform.position = new Vector3(30f, 0f, 0f);
            // The rabbit carries a BaseAI, so the AnyAI volume hands it the route; ten frames let
            // it start toward the post.
            Boot.Frames(10);
            Assert.Same(route, rabbit.GetComponent<BaseAI>().m_waypoints);
            // The post stands at y 5, so the rabbit climbing above 0.1 shows it is actually moving
            // along the route.
            Assert.True(rabbit.transform.position.y > 0.1f);

            seal.transform.position = new Vector3(40f, 1f, 0f);
            // Fifty frames in the current are expected to carry the seal along +x and downward
            // from its start at x 40, y 1.
            Boot.Frames(50);
            Assert.True(seal.transform.position.x > 41f);
            Assert.True(seal.transform.position.y < 1f);
            // Passing through the exit volume at x 60 releases the seal; it is then moved beyond
            // the exit.
            seal.transform.position = new Vector3(60f, 0f, 0f);
            Boot.Frames(2);
            seal.transform.position = new Vector3(70f, 0f, 0f);
            Boot.Frames(2);
            Vector3 released = seal.transform.position;
            Boot.Frames(5);
            // Once released, the seal is expected to keep its position over later frames instead
            // of being carried further.
            Assert.Equal(released, seal.transform.position);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void CharacterVolumesMarkTheCharacterInsideAndWeighItsWeight()
        {
            Boot.Start();
            GameObject girl = WorldScene.Player(ActorType.Girl, Outside, typeof(Animator), typeof(CharacterAnimBase));
            CharacterAnimBase anim = girl.GetComponent<CharacterAnimBase>();
            WindCoverTrigger cover = WorldScene.Volume<WindCoverTrigger>(new Vector3(0f, 0f, 0f), new Vector3(4f, 4f, 4f), ActorType.Girl);
            cover.m_coverPosition = new GameObject("CoverPos").transform;
            WindDriftTrigger drift = WorldScene.Volume<WindDriftTrigger>(new Vector3(10f, 0f, 0f), new Vector3(4f, 4f, 4f), ActorType.Girl);
            // Thin ice: a weight of 1 cracks it once each half second, the third time through.
            WeightDamageTrigger ice = WorldScene.Volume<WeightDamageTrigger>(new Vector3(20f, 0f, 0f), new Vector3(4f, 4f, 4f), ActorType.Girl);
            ice.m_damageInterval = 0.5f;
            ice.m_targetObject = new GameObject("Ice");
            Ice heard = ice.m_targetObject.AddComponent<Ice>();
            // Flags set on the girl's animation at each interval and at completion; both are
            // checked after the run.
            ice.m_actorIntervalAnimFlag = "Wobble";
            ice.m_actorCompleteAnimFlag = "Fall";
            // A gate on the river that opens under a loaded boat.
            Boat boat = new GameObject("Boat").AddComponent<Boat>();
            boat.gameObject.AddComponent<BoatSurfaceCurrentResponder>();
            GameObject gateWall = new GameObject("Gate");
            WeightGateTrigger gate = WorldScene.Volume<WeightGateTrigger>(new Vector3(30f, 0f, 0f), new Vector3(4f, 4f, 4f), ActorType.Girl);
            // Boat, gate collider and relock wait are private fields of the gate volume, set by
            // name; the wall's GameObject is what opens and closes.
            MenuPrefabs.Set(gate, "m_boat", boat);
            MenuPrefabs.Set(gate, "m_gateCollision", gateWall.AddComponent<BoxCollider>());
            MenuPrefabs.Set(gate, "m_relockWaitTime", 1f);
            Boot.Frames(2);

            girl.transform.position = Vector3.zero;
            Boot.Frames(2);
            // Entering cover sets the flag and hands over the cover position.
            Assert.True(anim.InWindCoverTrigger);
            Assert.Same(cover.m_coverPosition, anim.WindCoverPosition);
            girl.transform.position = new Vector3(10f, 0f, 0f);
            Boot.Frames(2);
            // Moving straight into the drift volume clears the cover state and makes this drift
            // the active one.
            Assert.False(anim.InWindCoverTrigger);
            Assert.Null(anim.WindCoverPosition);
            Assert.Same(drift, anim.ActiveWindDriftTrigger);

            girl.transform.position = new Vector3(20f, 0f, 0f);
            Boot.Frames(2);
            // Leaving the drift for the ice clears the active drift trigger.
            Assert.Null(anim.ActiveWindDriftTrigger);
            // Two seconds at the test step is more than the three half-second intervals need; the
            // assertion expects exactly two intervals and one completion.
            Engine.Run(2f, Boot.Dt);
            Assert.Equal(new[] { "interval 0", "interval 1", "complete" }, heard.m_heard);
            Assert.True(anim.GetAnimFlag("Wobble"));
            Assert.True(anim.GetAnimFlag("Fall"));

            girl.transform.position = new Vector3(30f, 0f, 0f);
            Boot.Frames(2);
            // The girl alone in the gate volume leaves the wall up; the boat's weight is what
            // decides.
            Assert.True(gateWall.activeSelf);
            // A weight of 2 on the boat is expected to open the gate by deactivating its wall.
            boat.AddWeight(2f);
            Boot.Frames(2);
            Assert.False(gateWall.activeSelf);
            boat.RemoveWeight(2f);
            // 1.5 seconds passes the 1 second relock wait after the weight is removed, so the wall
            // is expected to be back.
            Engine.Run(1.5f, Boot.Dt);
            Assert.True(gateWall.activeSelf);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void ARegionEnablesItsObjectsWhileSomeoneIsInside()
        {
            Boot.Start();
            GameObject girl = WorldScene.Player(ActorType.Girl, Outside);
            // Northern lights over the region: their script, picture and particles.
            GameObject aurora = new GameObject("Aurora");
            WorldRotation sky = aurora.AddComponent<WorldRotation>();
            GameObject glow = new GameObject("Glow");
            glow.transform.parent = aurora.transform;
            Renderer picture = glow.AddComponent<MeshRenderer>();
            ParticleSystem sparkles = glow.AddComponent<ParticleSystem>();
            // Played before the region starts, so the first check shows that the region itself
            // stopped the particles.
            sparkles.Play();
            EnableObjectRegion region = WorldScene.Volume<EnableObjectRegion>(Vector3.zero, new Vector3(4f, 4f, 4f), ActorType.Girl);
            region.m_enableWhileInRegion = new[] { aurora };
            Boot.Frames(2);
            // Before anyone enters, the script, the child's renderer and the particles are all
            // off, and IsObjectActive agrees.
            Assert.False(sky.enabled || picture.enabled || sparkles.isPlaying);
            Assert.False(EnableObjectRegion.IsObjectActive(aurora));

            girl.transform.position = Vector3.zero;
            Boot.Frames(2);
            // Entering turns all three on, including the child's components under the listed
            // object.
            Assert.True(sky.enabled && picture.enabled && sparkles.isPlaying);
            Assert.True(EnableObjectRegion.IsObjectActive(aurora));

            girl.transform.position = Outside;
            Boot.Frames(2);
            // Leaving turns everything off again.
            Assert.False(sky.enabled || picture.enabled || sparkles.isPlaying);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void RampVolumesFollowThePlayersWayAcrossThem()
        {
            Boot.Start();
            GameObject girl = WorldScene.Player(ActorType.Girl, Outside);
            // Fog that thickens from the left edge of the valley to its right edge.
            EnvironmentRampTrigger valley = WorldScene.Volume<EnvironmentRampTrigger>(new Vector3(5f, 0f, 0f), new Vector3(10f, 4f, 4f), ActorType.Girl);
            // Density and colour run from the 1 values at the left edge to the 2 values at the
            // right edge.
            valley.m_fogDensity1 = 0f;
            valley.m_fogDensity2 = 0.8f;
            valley.m_fogColor1 = Color.white;
            valley.m_fogColor2 = Color.black;
            // A ridge where the wind rises from nothing to full strength, blowing snow to the
            // right.
            WeatherRegion ridge = WorldScene.Volume<WeatherRegion>(new Vector3(25f, 0f, 0f), new Vector3(10f, 4f, 4f), ActorType.Girl);
            ridge.m_windStrength = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            ridge.m_windDirection = GameDirection.LeftToRight;
            ridge.m_enduranceMultiplier = 50f;
            GameObject snowObject = new GameObject("Snow");
            snowObject.transform.parent = ridge.transform;
            ParticleSystem snow = snowObject.AddComponent<ParticleSystem>();
            // Zero start speed, so any later particle velocity comes only from the wind the region
            // applies.
            snow.startSpeed = 0f;
            // Three particles emitted by hand give GetParticles something to read.
            snow.Emit(3);
            // A bridge whose sway a variable follows.
            VariableRampTrigger bridge = WorldScene.Volume<VariableRampTrigger>(new Vector3(45f, 0f, 0f), new Vector3(10f, 4f, 4f), ActorType.Girl);
            bridge.m_varName = "Bridge.Sway";
            Boot.Frames(2);

            // Taking the valley as 10 wide around x 5, it spans 0 to 10, so x 2.5 is a quarter
            // across: density 0 + 0.25 × 0.8 = 0.2, and red falls from 1 toward 0 to 0.75.
            girl.transform.position = new Vector3(2.5f, 0f, 0f);
            Boot.Frames(2);
            Assert.Equal(0.2f, RenderSettings.fogDensity, 3);
            Assert.Equal(0.75f, RenderSettings.fogColor.r, 3);

            // Health is read before entering the ridge so the endurance loss shows up as a drop.
            float health = Game.AcquireComponent<PlayerHealthManager>().CurrentHealth;
            // The ridge spans 20 to 30, so x 27.5 is 0.75 across, and the linear curve gives a
            // strength of 0.75.
            girl.transform.position = new Vector3(27.5f, 0f, 0f);
            Boot.Frames(2);
            // The expected 7.5 along +x, left to right, is ten times that strength.
            Assert.Equal(new Vector3(7.5f, 0f, 0f), ridge.GetCurrentWindVelocity(0f));
            Assert.True(Game.AcquireComponent<PlayerHealthManager>().CurrentHealth < health);
            var particles = new ParticleSystem.Particle[3];
            snow.GetParticles(particles);
            // The snow's x velocity is expected to equal the strength of 0.75.
            Assert.Equal(0.75f, particles[0].velocity.x, 3);

            // The bridge spans 40 to 50, so x 47.5 is 0.75 across, the value the variable is
            // expected to take.
            girl.transform.position = new Vector3(47.5f, 0f, 0f);
            Boot.Frames(2);
            Assert.Equal(0.75f, Game.Acquire<VariableDatabase>().GetFloatValue("Bridge.Sway"), 3);
            // After a respawn the valley is set again from where the player stands.
            girl.transform.position = new Vector3(7.5f, 0f, 0f);
            // Reset is called directly with the player's transform and no frames run: x 7.5 is
            // 0.75 across, so density is 0.75 × 0.8 = 0.6.
            valley.Reset(girl.transform);
            Assert.Equal(0.6f, RenderSettings.fogDensity, 3);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void ADamageVolumeForgetsWhoLeftAndAStickyOnePinsWhatItPierces()
        {
            Boot.Start();
            GameObject girl = WorldScene.Player(ActorType.Girl, Outside);
            DamageTrigger thorns = WorldScene.Volume<DamageTrigger>(Vector3.zero, new Vector3(2f, 2f, 2f), ActorType.Girl);
            thorns.m_trackActors = true;
            var told = new List<bool>();
            // Each notice records whether it was an entry, so the list should show one entry
            // followed by one exit.
            thorns.TriggerChanged += (t, a) => told.Add(a.m_entering);
            // Spikes that a falling log sticks on, pushed into them along the spikes' direction.
            DamageTrigger spikes = WorldScene.Volume<DamageTrigger>(new Vector3(20f, 0f, 0f), new Vector3(2f, 2f, 2f), ActorType.Girl);
            MenuPrefabs.Set(spikes, "m_isSticky", true);
            // The spikes' own transform gives the direction along which whatever sticks is pushed.
            MenuPrefabs.Set(spikes, "m_stickyVector", spikes.transform);
            GameObject log = new GameObject("Log");
            log.transform.position = new Vector3(20f, 3f, 0f);
            log.AddComponent<BoxCollider>();
            // The Rigidbody lets the log fall from y 3 onto the spikes under gravity.
            log.AddComponent<Rigidbody>();
            Boot.Frames(2);

            girl.transform.position = Vector3.zero;
            Boot.Frames(2);
            girl.transform.position = Outside;
            Boot.Frames(2);
            // After leaving, the girl is no longer counted inside.
            Assert.Equal(0, thorns.ActorsInsideCount);
            Assert.Equal(new[] { true, false }, told);

            // Fifty frames for the log to fall and be caught; the expected y between 0 and 2 lies
            // within the spikes' height around y 0.
            Boot.Frames(50);
            float pinned = log.transform.position.y;
            Assert.True(pinned < 2f && pinned > 0f);
            // Ten more frames must leave the log where it was pinned, neither sliding nor falling
            // through.
            Boot.Frames(10);
            Assert.Equal(pinned, log.transform.position.y, 3);
            // Raising the spikes by 1 is expected to carry the pinned log up by exactly 1.
            spikes.transform.position += Vector3.up;
            Boot.Frames(2);
            Assert.Equal(pinned + 1f, log.transform.position.y, 3);
            WorldScene.NoExceptions();
        }
    }
}
