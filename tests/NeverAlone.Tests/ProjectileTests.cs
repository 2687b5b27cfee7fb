/*
 * Tests the projectiles in a started engine: the bola thrown by BolaAttack and the ragdoll it
 * becomes on landing, the spear-like Projectile, the HeatSeeker and the RemoveRagdoll cleanup.
 * Each test calls Boot.Start, builds its scene from bare GameObjects and prefabs made with
 * Engine.CreatePrefab, then advances time with Boot.Frames. It checks parenting, destruction,
 * TargetManager's TargetList and events collected through GameEventManager subscriptions. The bola
 * test changes the static WeatherManager.WindIntensity and resets it in a finally block, so later
 * tests start with no wind.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class ProjectileTests
    {
        /// <summary>
        /// Half-unit box collider so projectiles have something to hit; the tests expect an unhit
        /// Targetable to be on TargetManager's TargetList and a hit one to be gone from it.
        /// </summary>
        static Targetable Target(string name, Vector3 at)
        {
            GameObject go = new GameObject(name);
            go.transform.position = at;
            go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            return go.AddComponent<Targetable>();
        }

        // The bola as its prefab holds it: a body that flies, a small collider and the animation
        // that wraps it round what it hits.
        static GameObject BolaPrefab()
        {
            GameObject bola = Engine.CreatePrefab("Bola");
            bola.AddComponent<Rigidbody>();
            bola.AddComponent<SphereCollider>().radius = 0.1f;
            // One layer with a looping Spin state; the first test reads the Close and CloseSize
            // values from the Animator built here.
            var controller = new RuntimeAnimatorController();
            controller.AddLayer("Base Layer", 1f);
            controller.AddState(0, "Spin", new AnimationClip { wrapMode = WrapMode.Loop });
            bola.AddComponent<Animator>().runtimeAnimatorController = controller;
            bola.AddComponent<BolaProjectile>();
            return bola;
        }

        [Fact]
        public void AThrownBolaDriftsWithTheWindHomesOnTheNearestTargetAheadButNoPlayerAndWrapsIt()
        {
            Boot.Start();
            GameObject girl = new GameObject("Nuna");
            girl.transform.position = new Vector3(0f, 1f, 0f);
            BolaAttack attack = girl.AddComponent<BolaAttack>();
            attack.m_bolaPrefab = BolaPrefab();
            // From the girl at (0, 1, 0), this aims ahead along +x and a little upward.
            attack.AimDirection = new Vector3(1f, 0.2f, 0f);
            PlayerManager.RegisterPlayer(ActorType.Girl, girl);
            // The fox is ahead and near the aim line, but it is registered as the Companion
            // player, so the bola must pass it by.
            Targetable fox = Target("Fox", new Vector3(1.6f, 2.2f, 0f));
            PlayerManager.RegisterPlayer(ActorType.Companion, fox.gameObject);
            // The owl is behind the thrower and the rabbit is ahead; the rabbit is the only target
            // the test expects the bola to strike.
            Targetable behind = Target("Owl", new Vector3(-0.5f, 1f, 0f));
            Targetable rabbit = Target("Rabbit", new Vector3(4f, 1.5f, 0f));
            var events = new List<BolaEventArgs>();
            // Only GameEvent.BolaAttack is subscribed, so each argument can be cast to
            // BolaEventArgs.
            GameEventManager.Instance.Subscribe((e, s, a) => events.Add((BolaEventArgs)a), GameEvent.BolaAttack);
            // One frame lets the new components start before the throw.
            Boot.Frames(1);

            // Set before the try so that the finally block always puts the wind back to zero.
            WeatherManager.WindIntensity = 0.3f;
            try
            {
                attack.Fire();
                BolaProjectile bola = Object.FindObjectOfType<BolaProjectile>();
                Rigidbody body = bola.GetComponent<Rigidbody>();
                float thrown = body.velocity.x;
                Boot.Frames(4);
                // After four frames the x velocity must exceed its value at launch by more than
                // 0.1, so the wind has pushed the bola along +x.
                Assert.True(body.velocity.x > thrown + 0.1f);
                Assert.False(body.isKinematic);

                Boot.Frames(30);
                // Thirty frames later it has struck and stopped being simulated.
                Assert.True(body.isKinematic);
                Animator anim = bola.GetComponent<Animator>();
                Assert.True(anim.GetBool("Close"));
                Assert.InRange(anim.GetFloat("CloseSize"), 0f, 1f);
                // The hit rabbit leaves the target list while the owl behind stays on it.
                Assert.DoesNotContain(rabbit, Game.Acquire<TargetManager>().TargetList);
                Assert.Contains(behind, Game.Acquire<TargetManager>().TargetList);
                // Exactly two events, in this order: the launch, then the hit, which names the
                // rabbit and the attack that threw it.
                Assert.Equal(new[] { BolaEventArgs.BolaEventTypes.ATTACK_LAUNCHED, BolaEventArgs.BolaEventTypes.ATTACK_HIT }, events.ConvertAll(e => e.m_type));
                Assert.Same(rabbit.gameObject, events[1].m_target);
                Assert.Same(attack, events[1].m_hunter);

                // Once snapped onto it, the bola holds the rabbit.
                Boot.Frames(15);
                Assert.Same(bola.transform, rabbit.transform.parent);
                // Within 0.75 of the rabbit's TargetPosition, not of its transform position.
                Assert.True(Vector3.Distance(bola.transform.position, rabbit.TargetPosition) < 0.75f);
            }
            finally
            {
                WeatherManager.WindIntensity = 0f;
            }
        }

        [Fact]
        public void ABolaThatLandsBreaksIntoItsRagdollPosedAsItWas()
        {
            Boot.Start();
            GameObject ground = new GameObject("Ground");
            ground.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 4f);
            // A box one unit high centred at y = -0.5 puts the ground's top face at y = 0.
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            GameObject girl = new GameObject("Nuna");
            girl.transform.position = new Vector3(0f, 1f, 0f);
            BolaAttack attack = girl.AddComponent<BolaAttack>();
            attack.m_bolaPrefab = BolaPrefab();
            // On the bola prefab the weight sits 0.2 units from the centre; on the ragdoll prefab
            // below it sits at the origin.
            MenuPrefabs.Child(attack.m_bolaPrefab, "Weight").transform.localPosition = new Vector3(0.2f, 0f, 0f);
            GameObject ragdoll = Engine.CreatePrefab("BolaRagdoll");
            MenuPrefabs.Child(ragdoll, "Weight");
            attack.m_bolaPrefab.GetComponent<BolaProjectile>().m_bolaRagdollPrefab = ragdoll;
            // Aimed down at 45 degrees so the bola reaches the ground within the 20 frames that
            // follow.
            attack.AimDirection = new Vector3(1f, -1f, 0f);
            PlayerManager.RegisterPlayer(ActorType.Girl, girl);
            Boot.Frames(1);

            attack.Fire();
            Boot.Frames(20);
            Assert.Null(Object.FindObjectOfType<BolaProjectile>());
            // The weight, a leaf, keeps its place beside the bola's centre.
            Transform broken = GameObject.Find("BolaRagdoll(Clone)").transform;
            // The ragdoll's weight ends 0.2 from its root, the bola's offset, rather than the 0
            // its prefab gives, so the ragdoll took the bola's pose.
            Assert.InRange(Vector3.Distance(broken.position, broken.Find("Weight").position), 0.19f, 0.21f);
        }

        static Projectile Spear(GameObject prefab, Vector3 at, Vector3 velocity)
        {
            GameObject spear = (GameObject)Object.Instantiate(prefab, at, Quaternion.identity);
            spear.GetComponent<Rigidbody>().velocity = velocity;
            return spear.GetComponent<Projectile>();
        }

        [Fact]
        public void ASpearSticksInATargetAndGoesLaterOrIsLostOnARockOrAtTheEndOfItsLife()
        {
            Boot.Start();
            GameObject prefab = Engine.CreatePrefab("Spear");
            // Without gravity each spear flies in a straight line at its launch height.
            prefab.AddComponent<Rigidbody>().useGravity = false;
            prefab.AddComponent<SphereCollider>().radius = 0.1f;
            Projectile projectile = prefab.AddComponent<Projectile>();
            // A spear stays stuck for m_attachedTime and lasts m_lifespan at most when it hits
            // nothing.
            projectile.m_attachedTime = 0.4f;
            projectile.m_lifespan = 1f;
            Targetable seal = Target("Seal", new Vector3(2f, 1f, 0f));
            GameObject rock = new GameObject("Rock");
            // The rock's default one-unit box sits in the path of the spear launched at y = 5.
            rock.transform.position = new Vector3(2f, 5f, 0f);
            rock.AddComponent<BoxCollider>();
            Boot.Frames(1);

            // All three spears travel at 10 along x: at y = 1 toward the seal, at y = 5 toward the
            // rock and at y = 9 past both.
            Projectile hit = Spear(prefab, new Vector3(0f, 1f, 0f), new Vector3(10f, 0f, 0f));
            Projectile lost = Spear(prefab, new Vector3(0f, 5f, 0f), new Vector3(10f, 0f, 0f));
            Projectile wide = Spear(prefab, new Vector3(0f, 9f, 0f), new Vector3(10f, 0f, 0f));
            Boot.Frames(12);
            Assert.Same(seal.transform, hit.transform.parent);
            // A stuck spear has its Rigidbody removed and is parented to the seal, which leaves
            // the target list.
            Assert.Null(hit.GetComponent<Rigidbody>());
            Assert.DoesNotContain(seal, Game.Acquire<TargetManager>().TargetList);
            // The spear that met the rock is destroyed at once, while the wide one still flies.
            Assert.True(lost == null);
            Assert.True(wide != null);
            Boot.Frames(20);
            // The stuck spear goes after its attached time, ahead of the wide spear, which lasts
            // until its lifespan ends.
            Assert.True(hit == null);
            Assert.True(wide != null);
            Boot.Frames(20);
            Assert.True(wide == null);
        }

        [Fact]
        public void AHeatSeekerBendsOntoItsTargetAndReportsTheHitOrTimesOut()
        {
            Boot.Start();
            GameObject shooter = new GameObject("Manslayer");
            Targetable diver = Target("Diver", new Vector3(5f, 1.5f, 0f));
            GameObject prefab = Engine.CreatePrefab("Harpoon");
            HeatSeeker seeker = prefab.AddComponent<HeatSeeker>();
            // With both flags set, a hit and a timeout each destroy the shot, which the final
            // checks rely on.
            seeker.m_destroyOnImpact = true;
            seeker.m_destroyOnTimeout = true;
            seeker.m_speed = 6f;
            var impacts = new List<AmmoImpactArgs>();
            GameEventManager.Instance.Subscribe((e, s, a) => impacts.Add((AmmoImpactArgs)a), GameEvent.AmmoImpact);
            Boot.Frames(1);

            // Fired ahead, below the diver: it bends up onto him.
            HeatSeeker shot = ((GameObject)Object.Instantiate(prefab, Vector3.zero, Quaternion.identity)).GetComponent<HeatSeeker>();
            shot.Shooter = shooter.transform;
            shot.Target = diver.transform;
            // Fired along +x from the origin, with the diver at (5, 1.5, 0) above its line, so it
            // must turn upward to reach him.
            shot.Fire(Vector3.right);
            // Fired away with nothing to seek, it times out.
            HeatSeeker stray = ((GameObject)Object.Instantiate(prefab, new Vector3(0f, -5f, 0f), Quaternion.identity)).GetComponent<HeatSeeker>();
            // The stray has no Target and a shorter lifespan, so it ends by timing out.
            stray.m_lifespan = 0.5f;
            stray.Fire(Vector3.left);
            Boot.Frames(60);

            Assert.True(shot == null);
            Assert.True(stray == null);
            Assert.Equal(2, impacts.Count);
            // Events are found by type, since the test does not rely on the order of the two
            // impacts.
            AmmoImpactArgs hitArgs = impacts.Find(i => i.m_type == AmmoImpactArgs.EventType.Hit);
            Assert.Same(diver.transform, hitArgs.m_hitObj);
            Assert.Same(shooter.transform, hitArgs.m_shooter);
            Assert.Equal(AmmoImpactArgs.EventType.Timeout, impacts.Find(i => i != hitArgs).m_type);
        }

        [Fact]
        public void ABolaRagdollWaitsThenFadesItsLightAndTintAwayAndARagdollLosesItsPhysicsOnceStill()
        {
            Boot.Start();
            GameObject ground = new GameObject("Ground");
            ground.AddComponent<BoxCollider>().size = new Vector3(20f, 1f, 4f);
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            GameObject rope = new GameObject("Rope");
            BolaRagdoll bola = null;
            Light light = null;
            SkinnedMeshRenderer skin = null;
            RemoveRagdoll wolf = null;
            Engine.Build(() =>
            {
                GameObject go = new GameObject("BolaRagdoll");
                light = new GameObject("Glow").AddComponent<Light>();
                // A light intensity of 2 and a tint alpha of 0.8 are the starting values that the
                // fade scales down.
                light.intensity = 2f;
                light.transform.parent = go.transform;
                skin = new GameObject("Strands").AddComponent<SkinnedMeshRenderer>();
                skin.transform.parent = go.transform;
                skin.material = new Material((Shader)null);
                skin.material.SetColor("_TintColor", new Color(1f, 1f, 1f, 0.8f));
                bola = go.AddComponent<BolaRagdoll>();
                // A 0.2 wait and then a 0.4 fade; the rope's Rigidbody given as m_reparentable is
                // expected to be destroyed along with the bola.
                bola.m_waitTime = 0.2f;
                bola.m_fadeTime = 0.4f;
                bola.m_mainLight = light;
                bola.m_mainRenderer = skin;
                bola.m_reparentable = rope.AddComponent<Rigidbody>();

                GameObject ragdoll = new GameObject("WolfRagdoll");
                ragdoll.transform.position = new Vector3(5f, 1f, 0f);
                GameObject torso = new GameObject("Torso");
                torso.transform.parent = ragdoll.transform;
                torso.transform.localPosition = Vector3.zero;
                torso.AddComponent<BoxCollider>();
                Rigidbody torsoBody = torso.AddComponent<Rigidbody>();
                GameObject leg = new GameObject("Leg");
                leg.transform.parent = ragdoll.transform;
                leg.transform.localPosition = new Vector3(0.5f, 0.3f, 0f);
                leg.AddComponent<Rigidbody>();
                // The FixedJoint ties the leg to the torso, so the ragdoll holds one joint, two
                // bodies and one collider.
                leg.AddComponent<FixedJoint>().connectedBody = torsoBody;
                wolf = ragdoll.AddComponent<RemoveRagdoll>();
            });

            Boot.Frames(8);
            // Still inside the wait, so the light keeps its full intensity.
            Assert.Equal(2f, light.intensity);
            Assert.NotNull(wolf.GetComponentInChildren<Rigidbody>());
            Boot.Frames(12);
            // Part way through the fade, the light and the tint have lost the same share.
            Assert.InRange(light.intensity, 0.6f, 1.4f);
            // Alpha equals intensity / 2 × 0.8; for example, intensity 1 is half lost, which gives
            // alpha 0.4.
            Assert.Equal(light.intensity / 2f * 0.8f, skin.material.GetColor("_TintColor").a, 3);
            Boot.Frames(16);
            Assert.True(bola == null);
            Assert.True(rope == null);

            // Fallen to the ground and still, the ragdoll keeps no joint, body or live collider.
            Assert.Null(wolf.GetComponentInChildren<Joint>());
            Assert.Null(wolf.GetComponentInChildren<Rigidbody>());
            Assert.False(wolf.GetComponentInChildren<Collider>().enabled);
            // The torso's default one-unit box resting on the ground top at y = 0 leaves its
            // centre near y = 0.5.
            Assert.InRange(wolf.transform.Find("Torso").position.y, 0.4f, 0.6f);
        }
    }
}
