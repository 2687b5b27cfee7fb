/*
 * Builds small scenes of morphers, environment-driven objects, fades, fur and an ability
 * controller, steps them frame by frame, and asserts on materials, meshes, animators and
 * transforms. Each test calls Boot.Start, creates its objects inside Engine.Build, advances with
 * Boot.Frames, and only then reads results. The helpers Part, Triangle, Skin and Painted create
 * parented components, meshes and white materials, so each morpher test controls exactly what it
 * drives. Several tests set static or platform state (wind, platform, shader level), and the wind
 * test restores it in a finally block.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class MorphTests
    {
        /// <summary>
        /// Creates a GameObject under the given parent, which may be null for a root, and returns
        /// the newly added component of type T.
        /// </summary>
        static T Part<T>(string name, Transform parent) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent;
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Builds a one-triangle mesh whose third vertex sits at the given height, so vertex 2's y
        /// shows how far a skeletal morph has blended between two key meshes.
        /// </summary>
        static Mesh Triangle(float height)
        {
            Mesh mesh = new Mesh();
            mesh.vertices = new[] { Vector3.zero, Vector3.right, new Vector3(0f, height, 0f) };
            mesh.triangles = new[] { 0, 1, 2 };
            return mesh;
        }

        // A seal's skin: one triangle lying flat, facing up.
        static Mesh Skin()
        {
            Mesh skin = new Mesh();
            skin.vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward };
            skin.normals = new[] { Vector3.up, Vector3.up, Vector3.up };
            skin.triangles = new[] { 0, 2, 1 };
            return skin;
        }

        [Fact]
        public void AMorphGroupDrivesEachOfItsMorphersByItsValue()
        {
            Boot.Start();
            AnimationCurve linear = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            MorphGroup group = null;
            GameObject crust = null;
            Transform pile = null;
            Renderer ground = null, water = null;
            SkinnedMeshRenderer drift = null;
            Animator driftAnim = null;
            Engine.Build(() =>
            {
                group = new GameObject("Snowdrift").AddComponent<MorphGroup>();
                group.m_SliderCurve = linear;
                Transform root = group.transform;

                ActivationMorpher activation = Part<ActivationMorpher>("Crust", root);
                activation.m_activationCurve = linear;
                crust = activation.gameObject;

                PositionMorpher position = Part<PositionMorpher>("Pile", root);
                position.m_motionCurve = linear;
                position.m_morphPosition = new Vector3(0f, -1f, 0f);
                pile = position.transform;

                ground = Part<MeshRenderer>("Ground", root);
                ground.material = new Material((Shader)null);
                SlopeDirectionMorpher slope = ground.gameObject.AddComponent<SlopeDirectionMorpher>();
                slope.m_morphCurve = linear;
                VertColorMorpher tint = ground.gameObject.AddComponent<VertColorMorpher>();
                tint.m_morphCurve = AnimationCurve.Linear(0f, -0.5f, 1f, 0.5f);

                water = Part<MeshRenderer>("Water", root);
                water.sharedMaterial = new Material((Shader)null);
                water.gameObject.AddComponent<WaterEx>().m_waveSpeed = 2f;
                WaterMorpher waves = water.gameObject.AddComponent<WaterMorpher>();
                waves.m_morphCurve = linear;

                drift = Part<SkinnedMeshRenderer>("Drift", root);
                drift.sharedMesh = Triangle(1f);
                drift.gameObject.AddComponent<MeshFilter>();
                var controller = new RuntimeAnimatorController();
                // Two layers, "Flat" at weight 1 and "Piled" at weight 0, give the skeletal
                // morpher weights to redistribute as the value changes.
                controller.AddLayer("Flat", 1f);
                controller.AddLayer("Piled", 0f);
                driftAnim = drift.gameObject.AddComponent<Animator>();
                driftAnim.runtimeAnimatorController = controller;
                SkeletalMeshMorpher skeletal = drift.gameObject.AddComponent<SkeletalMeshMorpher>();
                // The key meshes differ only in vertex 2's height (1 and 3), so at 0.75 the
                // blended height is expected to be 1 + 0.75 × 2 = 2.5, and at 0.25 it is 1.5.
                skeletal.m_Meshes = new[] { Triangle(1f), Triangle(3f) };
                skeletal.m_morphCurve = linear;
                skeletal.m_animator = driftAnim;

                // The group only drives morphers listed in m_Sliders; adding a component to a
                // child is not enough on its own.
                group.m_Sliders.AddRange(new Morpher[] { activation, position, slope, tint, waves, skeletal });
            });

            // With no value set yet, the activation morpher leaves the crust inactive.
            Boot.Frames(2);
            Assert.False(crust.activeSelf);

            // Dug three quarters of the way (as a dig sets it), every morpher follows.
            group.SetValue(0.75f);
            Boot.Frames(2);
            Assert.True(crust.activeSelf);
            // m_morphPosition is (0, -1, 0), so 0.75 of it gives a local y of -0.75.
            Assert.Equal(-0.75f, pile.localPosition.y, 3);
            Assert.Equal(3.75f, ground.material.GetVector("_SlopeDirection").y, 3);
            // The tint curve gives 0.25 at 0.75 and -0.25 at 0.25. The asserts expect a factor of
            // 0.75 with nothing added in the first case, and a factor of 1 with 0.25 added in the
            // second.
            Assert.Equal(0.75f, ground.material.GetFloat("_VertexColorFactor"), 3);
            Assert.Equal(0f, ground.material.GetFloat("_VertexColorAdd"));
            // The WaterEx wave speed of 2, scaled by 0.75, is 1.5.
            Assert.Equal(1.5f, water.sharedMaterial.GetFloat("_WaveSpeed"), 3);
            Assert.Equal(2.5f, drift.sharedMesh.vertices[2].y, 3);
            // The layer weights split as 1 - value and value: 0.25 and 0.75.
            Assert.Equal(0.25f, driftAnim.GetLayerWeight(0), 3);
            Assert.Equal(0.75f, driftAnim.GetLayerWeight(1), 3);

            // Back to a quarter: the crust goes, the tint adds instead of scaling.
            group.SetValue(0.25f);
            Boot.Frames(2);
            Assert.False(crust.activeSelf);
            Assert.Equal(-0.25f, pile.localPosition.y, 3);
            Assert.Equal(1f, ground.material.GetFloat("_VertexColorFactor"));
            Assert.Equal(0.25f, ground.material.GetFloat("_VertexColorAdd"), 3);
            Assert.Equal(1.5f, drift.sharedMesh.vertices[2].y, 3);
        }

        /// <summary>
        /// A mesh renderer with its own white material instance, so any alpha or property a
        /// component writes can be read back from r.material.
        /// </summary>
        static Renderer Painted(string name, Transform parent)
        {
            Renderer r = Part<MeshRenderer>(name, parent);
            r.material = new Material((Shader)null);
            r.material.color = Color.white;
            return r;
        }

        [Fact]
        public void TheZonesSkyFogSnowBeamsAndFlagsFollowTheTimeOfDayTheWindAndRealTime()
        {
            Boot.Start();
            Zone zone = ZoneManager.Instance.ActiveZoneObject;
            Texture2D dawn = new Texture2D(1, 1), day = new Texture2D(1, 1), dusk = new Texture2D(1, 1);
            Renderer sky = null, fog = null;
            ParticleSystem snow = null;
            Transform beam = null;
            Animation flag = null;
            Engine.Build(() =>
            {
                // An hour of the zone's day lasts a tenth of a second.
                EnvironmentManager clock = Part<EnvironmentManager>("Environment", zone.transform);
                // With a 2.4 s day, each of the 24 hours lasts 0.1 s.
                clock.m_dayLength = 2.4f;
                clock.m_timeOfDay = 9f;

                sky = Painted("Sky", zone.transform);
                BackgroundTransitionObject backdrop = sky.gameObject.AddComponent<BackgroundTransitionObject>();
                backdrop.m_transitionSource = TransitionSource.EnvironmentTime;
                backdrop.m_dataObjects = new List<Texture2D> { dawn, day, dusk };
                // Hour 6 maps to index 0 (dawn), 12 to 1 (day) and 18 to 2 (dusk). Hour 9 gives
                // 0.5, so dawn is expected as the main texture, day as the second, and a
                // percentage just above half.
                backdrop.m_transitionsCurve = new AnimationCurve(new Keyframe(6f, 0f), new Keyframe(12f, 1f), new Keyframe(18f, 2f));

                fog = Painted("Fog", zone.transform);
                AlphaBlendObject fogAlpha = fog.gameObject.AddComponent<AlphaBlendObject>();
                fogAlpha.m_transitionSource = TransitionSource.EnvironmentTime;
                // Alpha equals hour / 24, so the bounds 9.2/24 to 9.6/24 mean the clock has moved
                // a few tenths of an hour past nine.
                fogAlpha.m_strengthToAlphaCurve = AnimationCurve.Linear(0f, 0f, 24f, 1f);

                WeatherManager weather = Part<WeatherManager>("Weather", zone.transform);
                // A flat curve at 1 for the particle angle leaves the pivot's tilt depending only
                // on the wind.
                MenuPrefabs.Set(weather, "m_particleAngleCurve", AnimationCurve.Linear(0f, 1f, 1f, 1f));
                Transform pivot = new GameObject("SnowPivot").transform;
                pivot.parent = weather.transform;
                snow = Part<ParticleSystem>("Snow", pivot);
                snow.emissionRate = 100f;
                snow.Play();
                ParticleWindProperties wind = snow.gameObject.AddComponent<ParticleWindProperties>();
                wind.m_transitionSource = TransitionSource.WindStrength;
                // A wind of 0.3 on a curve from 0 to 2 gives 0.6, which scales the emission rate
                // of 100 to the asserted 60.
                wind.m_strengthToEmissionRateCurve = AnimationCurve.Linear(0f, 0f, 1f, 2f);

                LightbeamPulsate beams = new GameObject("Beams").AddComponent<LightbeamPulsate>();
                beam = Painted("Beam", beams.transform).transform;

                flag = new GameObject("Flag").AddComponent<Animation>();
                flag.AddClip(new AnimationClip { length = 2f }, "Flutter");
                // A 2 s clip offset by 0.25 starts at time 0.5.
                flag.gameObject.AddComponent<AnimationOffset>().m_offsetPercentage = 0.25f;
            });
            // WindIntensity is static, so it is set outside the build and reset in finally, or
            // later tests would inherit the wind.
            WeatherManager.WindIntensity = 0.3f;
            try
            {
                Boot.Frames(2);
                // At nine the sky is half way from dawn to day; the fog is as thick as the hour.
                Material sm = sky.material;
                Assert.Same(dawn, sm.GetTexture("_MainTex"));
                Assert.Same(day, sm.GetTexture("_SecondTex"));
                Assert.InRange(sm.GetFloat("_Percentage"), 0.5f, 0.6f);
                Assert.InRange(fog.material.color.a, 9.2f / 24f, 9.6f / 24f);
                // The snow falls more thickly and slants with the wind.
                Assert.Equal(60f, snow.emissionRate, 3);
                // Mathf.Lerp(-70, 70, 0.65) is 21 degrees, read from the z angle of the pivot that
                // parents the snow.
                Assert.Equal(Mathf.Lerp(-70f, 70f, 0.65f), snow.transform.parent.localEulerAngles.z, 2);
                foreach (AnimationState flutter in flag)
                    Assert.Equal(0.5f, flutter.time);
                float width = beam.GetComponent<Renderer>().material.GetFloat("_Width");
                // The beam width is only checked to lie in a band here, then to have changed after
                // further frames.
                Assert.InRange(width, 2f, 7f);

                // At noon the day shows, turning to dusk; through the evening the dusk stays.
                Boot.Frames(15);
                Assert.Same(day, sm.GetTexture("_MainTex"));
                Assert.Same(dusk, sm.GetTexture("_SecondTex"));
                // At about noon the index has just reached 1, so day becomes the main texture and
                // dusk the second, with the percentage near 0.
                Assert.InRange(sm.GetFloat("_Percentage"), 0f, 0.1f);
                Assert.NotEqual(width, beam.GetComponent<Renderer>().material.GetFloat("_Width"));
                Boot.Frames(45);
                // Deep into the evening, past 18, the clamped curve stays at 2 and SkyShows is
                // expected to return dusk.
                Assert.Same(dusk, SkyShows(sm));

                // Past the next dawn the dawn shows, turning to day.
                Boot.Frames(50);
                // After the day wraps past the next dawn, the pair goes back to dawn and day.
                Assert.Same(dawn, sm.GetTexture("_MainTex"));
                Assert.Same(day, sm.GetTexture("_SecondTex"));
            }
            finally
            {
                WeatherManager.WindIntensity = 0f;
            }
        }

        [Fact]
        public void AGroupRampsItselfOnEnableAndATimedFaderFadesAndTurnsBackWhereItWas()
        {
            Boot.Start();
            Renderer ghost = null, spirit = null;
            MorphGroup group = null;
            TimedAlphaMorpher fader = null;
            Engine.Build(() =>
            {
                group = new GameObject("Reveal").AddComponent<MorphGroup>();
                group.m_SliderCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                group.m_startAutomatically = true;
                // Over 0.5 s the group's linear curve ramps the ghost's alpha from 0 to 1, so
                // about half way it lies between 0.4 and 0.6.
                group.m_automaticTime = 0.5f;
                ghost = Painted("Ghost", group.transform);
                group.m_Sliders.Add(ghost.gameObject.AddComponent<AlphaMorpher>());

                spirit = Painted("Spirit", null);
                fader = spirit.gameObject.AddComponent<TimedAlphaMorpher>();
                fader.m_fadeDuration = 0.4f;
            });
            var completed = new List<string>();
            // Each event is recorded as direction plus m_finalized, so the list shows both the
            // order of events and whether each fade reached its end.
            fader.FadeComplete += (f, args) => completed.Add((args.m_fadeIn ? "in " : "out ") + args.m_finalized);

            Boot.Frames(12);
            Assert.InRange(ghost.material.color.a, 0.4f, 0.6f);
            fader.FadeIn();
            Boot.Frames(14);
            Assert.Equal(1f, ghost.material.color.a);
            // By this point the group has finished its ramp at 1, while the 0.4 s fader is still
            // mid-fade and has raised no event.
            Assert.Empty(completed);
            Assert.InRange(spirit.material.color.a, 0.6f, 0.8f);

            // Turned back part way, it goes out from where it was.
            fader.FadeOut();
            // Reversing fires the interrupted fade-in's event at once, with m_finalized false.
            Assert.Equal(new[] { "in False" }, completed);
            Boot.Frames(2);
            // The fade-out starts from the interrupted alpha of 0.6 to 0.8 rather than from 1, so
            // two frames later it has dropped only slightly.
            Assert.InRange(spirit.material.color.a, 0.55f, 0.75f);

            Boot.Frames(20);
            Assert.Equal(0f, spirit.material.color.a);
            Assert.Equal(new[] { "in False", "out True" }, completed);
        }

        [Fact]
        public void FurGrowsItsShellsOutAlongTheNormalsWhereTheDeviceCanDrawIt()
        {
            foreach (int shaderLevel in new[] { 50, 20 })
            {
                Boot.Start();
                // An Android device draws fur only with shader model 3.
                Application.platform = RuntimePlatform.Android;
                SystemInfo.graphicsShaderLevel = shaderLevel;
                FurGenerator fur = null;
                Engine.Build(() =>
                {
                    GameObject seal = new GameObject("Seal");
                    seal.AddComponent<MeshFilter>().sharedMesh = Skin();
                    seal.AddComponent<MeshRenderer>();
                    fur = seal.AddComponent<FurGenerator>();
                    fur.layers = 3;
                    fur.length = 0.3f;
                    fur.furMaterial = new Material((Shader)null);
                });
                Boot.Frames(2);

                // Below level 30 no shells are built; the loop moves on without the geometry
                // checks.
                if (shaderLevel < 30)
                {
                    Assert.Empty(fur.furShells);
                    continue;
                }
                Assert.Equal(3, fur.furShells.Count);
                GameObject outer = fur.furShells[2];
                Assert.Same(fur.transform, outer.transform.parent);
                Mesh shell = outer.GetComponent<MeshFilter>().sharedMesh;
                // Skin's vertex 1 lies on the x axis with an up normal, so the outermost of 3
                // shells with length 0.3 pushes it to y = 0.3.
                Assert.Equal(0.3f, shell.vertices[1].y, 4);
                Assert.Equal(1f, shell.colors[0].r, 4);
                // Shell i's vertex colour red is (i + 1) / layers: 1/3 for the innermost and 1 for
                // the outermost of three.
                Assert.Equal(1f / 3f, fur.furShells[0].GetComponent<MeshFilter>().sharedMesh.colors[0].r, 4);
                Assert.Equal(3012, outer.GetComponent<Renderer>().material.renderQueue);
            }
        }

        [Fact]
        public void ASkeletalMorpherWithOneKeyMeshLeavesItsMeshAsItIs()
        {
            Boot.Start();
            SkinnedMeshRenderer drift = null;
            Engine.Build(() =>
            {
                drift = new GameObject("Drift").AddComponent<SkinnedMeshRenderer>();
                drift.sharedMesh = Triangle(1f);
                drift.gameObject.AddComponent<MeshFilter>();
                SkeletalMeshMorpher skeletal = drift.gameObject.AddComponent<SkeletalMeshMorpher>();
                skeletal.m_Meshes = new[] { Triangle(3f) };
                skeletal.m_morphCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            });
            Boot.Frames(3);

            Assert.Equal(1f, drift.sharedMesh.vertices[2].y);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void ASecondSealThatCachesItsFurTakesTheFirstOnesShells()
        {
            Boot.Start();
            Application.platform = RuntimePlatform.Android;
            SystemInfo.graphicsShaderLevel = 50;
            var furs = new List<FurGenerator>();
            foreach (string name in new[] { "Seal", "Pup" })
            {
                Engine.Build(() =>
                {
                    GameObject seal = new GameObject(name);
                    seal.AddComponent<MeshFilter>().sharedMesh = Skin();
                    seal.AddComponent<MeshRenderer>();
                    FurGenerator fur = seal.AddComponent<FurGenerator>();
                    fur.layers = 3;
                    fur.furMaterial = new Material((Shader)null);
                    fur.m_cacheFur = true;
                    furs.Add(fur);
                });
                Boot.Frames(2);
            }

            Assert.Equal(3, furs[1].furShells.Count);
            Assert.Same(furs[1].transform, furs[1].furShells[0].transform.parent);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void ACharactersAbilityControllerTicksItsSpiritRevealWhichStaysReadyAndOff()
        {
            Boot.Start();
            AbilityController abilities = new GameObject("Nuna").AddComponent<AbilityController>();
            Boot.Frames(20);
            Ability reveal = Assert.Single(abilities.abilities);
            Assert.Equal(AbilityType.SpiritReveal, reveal.GetAbilityType());
            Assert.True(abilities.CanUseAbility(AbilityType.SpiritReveal));
            Assert.False(reveal.IsActive());
        }

        /// <summary>
        /// Returns whichever texture dominates the blend. A percentage below 0.5 means the main
        /// texture; 0.5 or more means the second.
        /// </summary>
        static Texture SkyShows(Material sky)
        {
            return sky.GetFloat("_Percentage") < 0.5f ? sky.GetTexture("_MainTex") : sky.GetTexture("_SecondTex");
        }
    }
}
