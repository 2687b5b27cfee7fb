/*
 * Exercises the game's effects: Effect assets played into EffectController objects, the asset
 * banks that pick what they show, controllers that drive effects from spirit objects, movement and
 * surface hits, an audio clip bank with a PID controller, and the highlight shown when players
 * swap. Bank, Sound and MakeEffect build the assets in code, filling their fields by name through
 * MenuPrefabs.Set. Sound needs the booted scene's AudioController, so each test starts a game
 * first. Playing finds a running effect by its "Effect (name)" object name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MIVIRO;
using Xunit;

namespace NeverAlone.Tests
{
    public class EffectTests
    {
        // A bank asset holding these assets, picked in that mode.
        internal static B Bank<B, T>(AssetBankSelectMode mode, params T[] assets) where B : AssetBank<T> where T : Object
        {
            B bank = ScriptableObject.CreateInstance<B>();
            // assets may be empty, which gives a bank with nothing to pick.
            MenuPrefabs.Set(bank, "m_assets", assets);
            MenuPrefabs.Set(bank, "m_selectMode", mode);
            return bank;
        }

        // An item the game's audio data holds, among the game's sounds.
        internal static void Sound(string id)
        {
            AudioController audio = Object.FindObjectOfType<AudioController>();
            // First throws if the audio data has no category with that name.
            audio.AudioCategories.First(c => c.Name == "Master/Game/Sound").AudioItems.Add(new AudioItem { Name = id });
        }

        // An effect asset: a puff of particles with that emission, a decal and, when given, a sound.
        internal static Effect MakeEffect(string name, float emission, string audioId)
        {
            GameObject puff = Engine.CreatePrefab(name + "Puff");
            // The puff sits 0.2 m above the effect's origin; the first test checks that played
            // particles keep this offset.
            puff.transform.localPosition = new Vector3(0f, 0.2f, 0f);
            ParticleSystem particles = puff.AddComponent<ParticleSystem>();
            particles.emissionRate = emission;
            GameObject decal = Engine.CreatePrefab(name + "Decal");
            Effect effect = ScriptableObject.CreateInstance<Effect>();
            effect.name = name;
            // Linear banks of one asset each, so every play shows this same puff and decal.
            MenuPrefabs.Set(effect, "m_particleSystemBank", Bank<ParticleSystemBank, ParticleSystem>(AssetBankSelectMode.Linear, particles));
            MenuPrefabs.Set(effect, "m_decalBank", Bank<DecalBank, GameObject>(AssetBankSelectMode.Linear, decal));
            // Without an id, no audio item is set, so playing the effect asks nothing of the
            // audio.
            if (audioId != null)
            {
                Sound(audioId);
                MenuPrefabs.Set(effect, "m_audioItemId", audioId);
            }
            return effect;
        }

        [Fact]
        public void AnEffectPlaysItsParticlesDecalAndSoundWhereItIsAskedAndFadesAway()
        {
            Boot.Start();
            Effect step = MakeEffect("SnowStep", 40f, "SFX_Snow_Step");
            Effect dust = MakeEffect("Dust", 10f, null);
            Transform ground = new GameObject("Ground").transform;
            // Cleared so that the check after the dust plays sees only what these two plays log.
            Engine.Log.Clear();

            // Played under ground at world (3, 0, 0): the controller object is named after the
            // effect and parented there.
            EffectController played = step.Play(ground, new Vector3(3f, 0f, 0f), Quaternion.identity);
            Assert.Equal("Effect (SnowStep)", played.name);
            Assert.Same(ground, played.transform.parent);
            Assert.Equal(new Vector3(3f, 0f, 0f), played.transform.position);
            ParticleSystem particles = played.GetComponentInChildren<ParticleSystem>();
            Assert.Equal(new Vector3(0f, 0.2f, 0f), particles.transform.localPosition);
            // The decal is instantiated as a child, keeping the (Clone) suffix; the sound becomes
            // a child named AudioObject: plus its id.
            Assert.NotNull(played.transform.Find("SnowStepDecal(Clone)"));
            Assert.NotNull(played.transform.Find("AudioObject:SFX_Snow_Step"));

            // A dust cloud has no sound: nothing is asked of the audio.
            EffectController quiet = dust.Play();
            // Played with no arguments, the effect stays at the root.
            Assert.Null(quiet.transform.parent);
            Assert.Empty(Engine.Log);

            played.Intensity = 0.5f;
            // Intensity scales emission: 0.5 of 40 gives 20.
            Assert.Equal(20f, particles.emissionRate);
            played.FadeAway(0.2f);
            Boot.Frames(5);
            // Five frames are 0.1 s, half of the 0.2 s fade, so emission has dropped toward 10
            // from 20.
            Assert.InRange(particles.emissionRate, 5f, 15f);
            Boot.Frames(7);
            // Seven more frames bring the fade to 0.24 s, past its end, and the controller is
            // gone.
            Assert.True(played == null);
        }

        [Fact]
        public void AnEffectSourcePlaysOnceStartedAndEachTimeItIsEnabledAndStopsWhenDisabled()
        {
            Boot.Start();
            Effect embers = MakeEffect("Embers", 5f, null);
            EffectSource torch = null;
            Engine.Build(() =>
            {
                torch = new GameObject("Torch").AddComponent<EffectSource>();
                MenuPrefabs.Set(torch, "m_effect", embers);
            });
            // Built but not yet stepped, the source has not started.
            Assert.False(torch.IsPlaying);
            Boot.Frames(1);
            Assert.True(torch.IsPlaying);
            EffectController first = Object.FindObjectOfType<EffectController>();
            // The effect plays as a child of the source.
            Assert.Same(torch.transform, first.transform.parent);

            torch.gameObject.SetActive(false);
            Boot.Frames(1);
            Assert.False(torch.IsPlaying);
            // Disabling the source stops it and, within a frame, destroys its effect.
            Assert.True(first == null);
            torch.gameObject.SetActive(true);
            // Enabling plays again at once, without a frame; only the new controller exists.
            Assert.True(torch.IsPlaying);
            Assert.Single(Object.FindObjectsOfType<EffectController>());
        }

        [Fact]
        public void BanksPickInTurnOrAtRandomNeverTheSameTwice()
        {
            Boot.Start();
            GameObject[] decals = { Engine.CreatePrefab("A"), Engine.CreatePrefab("B"), Engine.CreatePrefab("C") };
            DecalBank inTurn = Bank<DecalBank, GameObject>(AssetBankSelectMode.Linear, decals);
            // Linear picks wrap round: after C comes A again.
            Assert.Equal(new[] { "A", "B", "C", "A" }, Enumerable.Range(0, 4).Select(i => inTurn.SelectNext().name));

            DecalBank random = Bank<DecalBank, GameObject>(AssetBankSelectMode.Random, decals);
            GameObject last = null;
            var seen = new HashSet<GameObject>();
            for (int i = 0; i < 50; ++i)
            {
                GameObject pick = random.SelectNext();
                // Random never repeats the previous pick, and over 50 picks each of the three
                // appears.
                Assert.NotSame(last, pick);
                seen.Add(pick);
                last = pick;
            }
            Assert.Equal(3, seen.Count);

            // An empty bank picks null; a bank of one returns its only asset.
            Assert.Null(Bank<DecalBank, GameObject>(AssetBankSelectMode.Random).SelectNext());
            Assert.Same(decals[1], Bank<DecalBank, GameObject>(AssetBankSelectMode.Random, decals[1]).SelectNext());
        }

        static EffectController Playing(string effect)
        {
            // Null when no effect plays under that name; SingleOrDefault throws if two do.
            return Object.FindObjectsOfType<EffectController>().SingleOrDefault(c => c.name == "Effect (" + effect + ")");
        }

        [Fact]
        public void ASpiritPlatformShowsIdlesAndHidesWithItsEffectsFollowingItAndARollingHeadWakesAndSleeps()
        {
            Boot.Start();
            SpiritObject platform = null, head = null;
            Engine.Build(() =>
            {
                platform = new GameObject("SpiritPlatform").AddComponent<SpiritObject>();
                // Each spirit object takes 0.2 s to appear or disappear.
                platform.m_transitionDuration = 0.2f;
                SpiritEffectsController effects = platform.gameObject.AddComponent<SpiritEffectsController>();
                MenuPrefabs.Set(effects, "m_showEffect", MakeEffect("Show", 10f, null));
                MenuPrefabs.Set(effects, "m_idleEffect", MakeEffect("Idle", 10f, null));
                MenuPrefabs.Set(effects, "m_hideEffect", MakeEffect("Hide", 10f, null));

                head = new GameObject("RollingHead").AddComponent<SpiritObject>();
                head.transform.position = new Vector3(5f, 0f, 0f);
                head.m_transitionDuration = 0.2f;
                RollingHeadEffectsController rolling = head.gameObject.AddComponent<RollingHeadEffectsController>();
                MenuPrefabs.Set(rolling, "m_awakeEffect", MakeEffect("Awake", 10f, null));
                MenuPrefabs.Set(rolling, "m_rollEffect", MakeEffect("Roll", 10f, null));
                MenuPrefabs.Set(rolling, "m_sleepEffect", MakeEffect("Sleep", 10f, null));
            });
            Boot.Frames(1);
            // The rolling head's roll effect runs from its first frame, before any activation.
            Assert.NotNull(Playing("Roll"));

            // Appearing: the show effect plays among the dynamic objects and follows the platform.
            platform.ActivatePlatform();
            head.ActivatePlatform();
            EffectController show = Playing("Show");
            // The show effect is parented to the dynamic objects container, not to the platform,
            // yet it follows the platform.
            Assert.Same(GamestateManager.Instance.DynamicObjectsContainer.transform, show.transform.parent);
            platform.transform.position = new Vector3(0f, 1f, 0f);
            Boot.Frames(1);
            // One frame after the platform moves, the effect has moved with it.
            Assert.Equal(new Vector3(0f, 1f, 0f), show.transform.position);

            // Appeared: the show fades as the idle effect plays; the head wakes.
            Boot.Frames(10);
            Assert.NotNull(Playing("Idle"));
            Assert.NotNull(Playing("Awake"));
            // Eleven frames, 0.22 s, are past the 0.2 s transition: the show effect is fading but
            // has not yet fallen below half.
            Assert.InRange(show.Intensity, 0.5f, 1f);
            Boot.Frames(55);
            // After 55 more frames, 1.1 s, the faded show effect is gone.
            Assert.True(show == null);

            // Disappearing: the idle fades as the hide effect plays; the head goes to sleep.
            platform.DeactivatePlatform();
            head.DeactivatePlatform();
            // Both disappearing effects start on the call, before any frame.
            Assert.NotNull(Playing("Hide"));
            Assert.NotNull(Playing("Sleep"));
            Boot.Frames(55);
            // The idle effect has faded out and been removed.
            Assert.Null(Playing("Idle"));
        }

        [Fact]
        public void MovementEffectsFollowTheSpeedOfABranchARollingHeadAndASpiritWalkerInAndUnderWater()
        {
            Boot.Start();
            Transform bone = null;
            SpiritObject head = null;
            GameObject walker = null;
            Engine.Build(() =>
            {
                GameObject branch = new GameObject("SpiritBranch");
                branch.AddComponent<SpiritObject>();
                bone = new GameObject("Tip").transform;
                bone.parent = branch.transform;
                SpiritBranchEffectsController creak = branch.AddComponent<SpiritBranchEffectsController>();
                MenuPrefabs.Set(creak, "m_showEffect", MakeEffect("Show", 10f, null));
                MenuPrefabs.Set(creak, "m_idleEffect", MakeEffect("Idle", 10f, null));
                MenuPrefabs.Set(creak, "m_hideEffect", MakeEffect("Hide", 10f, null));
                MenuPrefabs.Set(creak, "m_sourceBone", bone);
                MenuPrefabs.Set(creak, "m_creakEffect", MakeEffect("Creak", 10f, null));

                head = new GameObject("RollingHead").AddComponent<SpiritObject>();
                RollingHeadEffectsController rolling = head.gameObject.AddComponent<RollingHeadEffectsController>();
                MenuPrefabs.Set(rolling, "m_awakeEffect", MakeEffect("Awake", 10f, null));
                MenuPrefabs.Set(rolling, "m_rollEffect", MakeEffect("Roll", 10f, null));
                MenuPrefabs.Set(rolling, "m_sleepEffect", MakeEffect("Sleep", 10f, null));
                // The head's speed is measured against this hint of 2 m/s, so rolling at 1 m/s
                // gives an intensity of 0.5.
                MenuPrefabs.Set(rolling, "m_rollMaxSpeedHint", 2f);

                GameObject water = new GameObject("Lake");
                water.transform.position = new Vector3(20f, -5f, 0f);
                BoxCollider lake = water.AddComponent<BoxCollider>();
                lake.isTrigger = true;
                // Centered at (20, -5, 0), the trigger spans x 15 to 25 and y -10 to 0, so the
                // walker at y -2.5 stays inside it as it moves 0.3 m along x.
                lake.size = new Vector3(10f, 10f, 4f);
                water.AddComponent<SwimTrigger>();
                walker = new GameObject("SpiritWalker");
                walker.transform.position = new Vector3(20f, -2.5f, 0f);
                walker.AddComponent<SphereCollider>();
                walker.AddComponent<Rigidbody>().isKinematic = true;
                walker.AddComponent<WaterDetectionController>();
                walker.AddComponent<VelocityAggregate>();
                SpiritWalkerAnimationEffectsController wading = walker.AddComponent<SpiritWalkerAnimationEffectsController>();
                MenuPrefabs.Set(wading, "m_aboveWaterMovementEffect", MakeEffect("Above", 10f, null));
                MenuPrefabs.Set(wading, "m_belowWaterMovementEffect", MakeEffect("Below", 10f, null));
            });
            Boot.Frames(2);
            // Nothing has moved yet, so the movement effects play at zero intensity.
            Assert.Equal(0f, Playing("Creak").Intensity);
            Assert.Equal(0f, Playing("Above").Intensity);

            // The branch tip sways at 1.5 m/s, the head rolls at 1 m/s, the walker wades at 1.5 m/s
            // half way down the lake's 5 m.
            for (int i = 0; i < 10; ++i)
            {
                // Each frame moves by speed times Dt: 1.5 m/s over 0.02 s is 0.03 m.
                bone.position += new Vector3(1.5f * Boot.Dt, 0f, 0f);
                head.transform.position += new Vector3(Boot.Dt, 0f, 0f);
                walker.transform.position += new Vector3(1.5f * Boot.Dt, 0f, 0f);
                Boot.Frames(1);
            }
            // Compared to two decimal places after ten frames, 0.2 s of steady motion.
            Assert.Equal(0.5f, Playing("Creak").Intensity, 2);
            Assert.Equal(0.5f, Playing("Roll").Intensity, 2);
            Assert.Equal(0.5f, Playing("Above").Intensity, 2);
            Assert.Equal(0.5f, Playing("Below").Intensity, 2);
        }

        [Fact]
        public void AFootLandingOnSnowOrOnTheIcyCellOfAMeshPlaysThatSurfacesEffectWhereItLands()
        {
            Boot.Start();
            SurfaceEffectTable table = ScriptableObject.CreateInstance<SurfaceEffectTable>();
            MenuPrefabs.Set(table, "mSurfaceEffectSnow", MakeEffect("SnowHit", 10f, null));
            MenuPrefabs.Set(table, "mSurfaceEffectIce", MakeEffect("IceHit", 10f, null));
            GameObject snowbank = new GameObject("Snowbank");
            snowbank.transform.position = new Vector3(0f, -0.5f, 0f);
            // The box is 1 m tall around y -0.5, so its top face is at y 0, where the foot should
            // land.
            snowbank.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
            MenuPrefabs.Set(snowbank.AddComponent<SurfaceEffectReceiver>(), "m_surface", SurfaceEffectTable.SurfaceType.Snow);
            // A 4 m square of lake, its texture a 4 by 4 atlas of surfaces.
            GameObject lake = new GameObject("Lake");
            Mesh quad = new Mesh();
            // The quad lies at y 0 over x 10 to 14 and z 0 to 4, with u following x and v
            // following z.
            quad.vertices = new[] { new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, 4f), new Vector3(14f, 0f, 4f), new Vector3(14f, 0f, 0f) };
            quad.uv = new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
            quad.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            lake.AddComponent<MeshCollider>().sharedMesh = quad;
            MenuPrefabs.Set(lake.AddComponent<SurfaceEffectReceiver>(), "m_overrideSurfaceSample", false);
            // One foot falls over the snowbank's center. The other falls over the lake at u =
            // (11.2 - 10) / 4 = 0.3 and v = 1.2 / 4 = 0.3, in the second cell along each axis of a
            // 4 by 4 atlas.
            foreach (Vector3 at in new[] { new Vector3(0f, 1f, 0f), new Vector3(11.2f, 1f, 1.2f) })
            {
                Engine.Build(() =>
                {
                    GameObject stone = new GameObject("Foot");
                    stone.layer = LayerMask.NameToLayer("Characters");
                    stone.transform.position = at;
                    stone.AddComponent<SphereCollider>().radius = 0.2f;
                    // The Rigidbody is not kinematic, so the foot falls onto the surface below it.
                    stone.AddComponent<Rigidbody>();
                    MenuPrefabs.Set(stone.AddComponent<SurfaceEffectSender>(), "m_surfaceEffects", table);
                });
            }

            // 30 frames, 0.6 s, give both feet time to fall 1 m and land.
            Boot.Frames(30);
            EffectController snow = Playing("SnowHit");
            Assert.Same(snowbank.transform, snow.transform.parent);
            // The snow effect plays at the landing point, on the top face under the foot.
            Assert.InRange(snow.transform.position.y, -0.05f, 0.05f);
            Assert.InRange(snow.transform.position.x, -0.1f, 0.1f);
            EffectController ice = Playing("IceHit");
            Assert.Same(lake.transform, ice.transform.parent);
            // The ice effect plays under the lake where the foot hit, near x 11.2.
            Assert.InRange(ice.transform.position.x, 11.1f, 11.3f);
        }

        [Fact]
        public void AClipBankConfiguresEachSourceItMakesWithinItsRangesAndAPidControllerClosesOnItsTarget()
        {
            Boot.Start();
            AudioClip crunch1 = new AudioClip { name = "Crunch1" }, crunch2 = new AudioClip { name = "Crunch2" };
            AudioClipBank bank = Bank<AudioClipBank, AudioClip>(AssetBankSelectMode.Linear, crunch1, crunch2);
            MenuPrefabs.Set(bank, "m_volumeMin", 0.5f);
            MenuPrefabs.Set(bank, "m_volumeMax", 0.8f);
            MenuPrefabs.Set(bank, "m_pitchMin", 0.9f);
            MenuPrefabs.Set(bank, "m_pitchMax", 1.1f);
            MenuPrefabs.Set(bank, "m_dopplerMax", 1f);
            for (int i = 0; i < 4; ++i)
            {
                AudioSource source = bank.InstantiateAndConfigureAudioSource();
                // The linear bank alternates between the two clips.
                Assert.Same(i % 2 == 0 ? crunch1 : crunch2, source.clip);
                // Each source object is named after its clip.
                Assert.Equal(source.clip.name, source.gameObject.name);
                Assert.InRange(source.volume, 0.5f, 0.8f);
                Assert.InRange(source.pitch, 0.9f, 1.1f);
                // Volume, pitch and doppler level each fall within the ranges set on the bank.
                Assert.InRange(source.dopplerLevel, 0f, 1f);
            }

            var pid = new PidControllerFloat(1f, 0.5f, 0.2f, 0.01f);
            float value = 0f;
            value = pid.Step(value, 10f, 0.1f);
            // From 0 toward 10 with dt 0.1: the error 10 weighted 0.5 gives 5, its sum over the
            // step, 10 * 0.1 = 1, weighted 0.2 gives 0.2, and its rate, 10 / 0.1 = 100, weighted
            // 0.01 gives 1, so 6.2.
            Assert.Equal(0.5f * 10f + 0.2f * 1f + 0.01f * 100f, value, 3);
            for (int i = 0; i < 100; ++i)
                value = pid.Step(value, 10f, 0.1f);
            // After 100 more steps, the value holds at 10 to one decimal place.
            Assert.Equal(10f, value, 1);
        }

        // A player as a level holds it: its outline glow and the particles its highlight shows.
        static GameObject Player(string name, Vector3 at, ParticleSystem particles)
        {
            GameObject player = null;
            Engine.Build(() =>
            {
                player = new GameObject(name);
                player.transform.position = at;
                GameObject glow = new GameObject("Glow");
                glow.transform.parent = player.transform;
                // The glow starts off, so an enabled renderer shows that the swap lit this player.
                glow.AddComponent<OutlineGlowRenderer>().enabled = false;
                NeverAlone.OnPlayerHighlightPlayParticles highlight = player.AddComponent<NeverAlone.OnPlayerHighlightPlayParticles>();
                highlight.m_particlesPrefab = particles;
            });
            return player;
        }

        [Fact]
        public void SwappingPlayersHighlightsTheNewOneWithItsGlowOrItsParticlesAndSoundsTheSwap()
        {
            // Runs the swap on a fresh game each time: once with the outline glow controller, once
            // with the message controller and its particles.
            foreach (bool glowing in new[] { true, false })
            {
                Boot.Start();
                // Registered so that the swap has sounds to play; the test looks for SwapToFox.
                Sound("SwapToNuna");
                Sound("SwapToFox");
                GameObject sparkles = Engine.CreatePrefab("Sparkles");
                ParticleSystem particles = sparkles.AddComponent<ParticleSystem>();
                GameObject girl = Player("Nuna", Vector3.zero, particles);
                GameObject fox = Player("Fox", new Vector3(2f, 1f, 0f), particles);
                PlayerManager.RegisterPlayer(ActorType.Girl, girl);
                PlayerManager.RegisterPlayer(ActorType.Companion, fox);
                Camera.main.transform.position = new Vector3(0f, 1f, -10f);
                OutlineGlowEffectScript outline = null;
                Engine.Build(() =>
                {
                    GameObject camera = new GameObject("ZoneCamera");
                    camera.AddComponent<Camera>();
                    camera.AddComponent<ZoneCamera>();
                    outline = camera.AddComponent<OutlineGlowEffectScript>();
                    AnimationCurve glow = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f), new Keyframe(0.4f, 0f));
                    PlayerSwap swap = new GameObject("PlayerSwap").AddComponent<PlayerSwap>();
                    swap.m_playerSwapGlow = glow;
                    if (glowing)
                        swap.gameObject.AddComponent<NeverAlone.PlayerSwapOutlineGlowController>().m_playerSwapGlow = glow;
                    else
                        swap.highlightController = swap.gameObject.AddComponent<NeverAlone.PlayerSwapMessageController>();
                });
                Boot.Frames(2);
                // Before any swap, no sound has played.
                Assert.Null(Object.FindObjectOfType<AudioObject>());

                GamestateManager.Instance.SetActivePlayer(ActorType.Companion);
                Boot.Frames(5);
                // Swapping to the companion plays the fox's swap sound once.
                Assert.Equal("AudioObject:SwapToFox", Assert.Single(Object.FindObjectsOfType<AudioObject>()).name);
                if (glowing)
                {
                    Assert.True(fox.GetComponentInChildren<OutlineGlowRenderer>().enabled);
                    Assert.False(girl.GetComponentInChildren<OutlineGlowRenderer>().enabled);
                    // Five frames, 0.1 s, are halfway up the glow curve's rise from 0 to 1 at 0.2
                    // s.
                    Assert.InRange(outline.OutlineStrength, 0.3f, 0.7f);
                    Boot.Frames(20);
                    // By 25 frames, 0.5 s, the curve has ended at 0.4 s and the fox's glow is off
                    // again.
                    Assert.False(fox.GetComponentInChildren<OutlineGlowRenderer>().enabled);
                    continue;
                }
                // The fox's sparkles play 2 m from him toward the camera; the girl shows none.
                ParticleSystem shown = fox.GetComponentInChildren<ParticleSystem>();
                Assert.True(shown.isPlaying);
                Vector3 toCamera = (Camera.main.transform.position - fox.transform.position).normalized;
                // With the camera at (0, 1, -10), the fox at (2, 1, 0) is over 10 m away, so the
                // sparkles sit the full 2 m toward it.
                Assert.True(Vector3.Distance(fox.transform.position + toCamera * 2f, shown.transform.position) < 0.001f);
                // A camera closer than that pulls them in front of it, to 1.1 times its near
                // plane's depth on the same ray.
                Vector3 close = new Vector3(1f, 1f, -1.5f);
                Camera.main.transform.position = close;
                Boot.Frames(1);
                // The fox is 1.5 m in front of this camera along z, and 0.33 is 1.1 times a near
                // plane at 0.3, so the sparkles lie 0.33 / 1.5 of the way from the camera to the
                // fox.
                Vector3 inFront = close + (fox.transform.position - close) * (0.33f / 1.5f);
                Assert.True(Vector3.Distance(inFront, shown.transform.position) < 0.001f);
                // The girl, not active, gets no particles.
                Assert.Null(girl.GetComponentInChildren<ParticleSystem>());

                // Back from a pause, the active player is shown again.
                SystemNotifier.Instance.Notify((uint)SystemNotification.SystemReady, (uint)SystemReadyCommands.Resume);
                // The resume plays the swap sound again, which makes a second audio object.
                Assert.Equal(2, Object.FindObjectsOfType<AudioObject>().Length);
            }
        }
    }
}
