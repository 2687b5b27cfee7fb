/*
 * Tests that the effect actions in one script each change their target: a morph, a material blend,
 * particles, ambient and light colour, UV scroll rate, weather, time of day and time scale. Each
 * task is built with script.Task, filled in, and registered with script.Action. Boot.Frames then
 * runs the script, and the instant effects are checked first. CesScript.RunUntil then waits for
 * the timed effects before their end values are checked. The second test checks that a lighting
 * action with no light still completes, and that a channel given no fade duration, here the
 * colour, is applied at once.
 */
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class CesEffectsTaskTests
    {
        [Fact]
        public void AScriptMorphsBlendsEmitsLightsScrollsWeathersAndSetsTheTimeOfDayAndTheTimeScale()
        {
            Boot.Start();
            Zone zone = ZoneManager.Instance.ActiveZoneObject;
            CesScript script = new CesScript();

            MorphGroup morph = new GameObject("Morph").AddComponent<MorphGroup>();
            // A linear 0 to 1 slider curve, so the morph value moves evenly toward 0.8 over the
            // 0.3 s duration.
            morph.m_SliderCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            CES2ActionTaskAdjustMorph adjust = script.Task<CES2ActionTaskAdjustMorph>();
            adjust.m_morphGroup = morph;
            adjust.m_morphAmount = 0.8f;
            adjust.m_morphDuration = 0.3f;
            CES2Action morphing = script.Action(adjust);

            MeshRenderer ice = new GameObject("Ice").AddComponent<MeshRenderer>();
            ice.sharedMaterial = new Material(Shader.Find("Ice"));
            CES2ActionTaskBlendMaterial blend = script.Task<CES2ActionTaskBlendMaterial>();
            blend.m_materialObject = ice.gameObject;
            blend.m_materialAccess = CES2ActionTaskBlendMaterial.MaterialAccessType.Shared;
            blend.m_duration = 0.3f;
            // Subject Other makes the blend act on the object set in the task. This action is
            // never awaited by name. Its 0.3 s duration matches the awaited ones, so the _Blend
            // and tint alpha asserts expect 1 once those finish.
            script.Action(blend).m_subjectType = CESSubjectType.Other;

            ParticleSystem sparks = new GameObject("Sparks").AddComponent<ParticleSystem>();
            CES2ActionTaskEmitParticles emit = script.Task<CES2ActionTaskEmitParticles>();
            emit.m_particleSys = sparks;
            emit.m_pfxCount = 5;
            script.Action(emit);

            CES2ActionTaskLighting dusk = script.Task<CES2ActionTaskLighting>();
            dusk.m_useAmbientLight = true;
            dusk.m_lightingColor = Color.blue;
            script.Action(dusk);

            ScrollingUVs river = new GameObject("River").AddComponent<ScrollingUVs>();
            CES2ActionTaskUVSpeed uv = script.Task<CES2ActionTaskUVSpeed>();
            uv.m_uvObject = river;
            uv.m_speedX = 3f;
            uv.m_speedY = -2f;
            // Zero duration: the new rates are expected in place after the first two frames, with
            // no fade.
            uv.m_duration = 0f;
            script.Action(uv);

            // A blizzard: one weather system under the zone's weather manager.
            GameObject weather = new GameObject("Weather");
            weather.transform.parent = zone.transform;
            GameObject blizzard = new GameObject("Blizzard");
            blizzard.transform.parent = weather.transform;
            MenuPrefabs.Set(weather.AddComponent<WeatherManager>(), "m_weatherSystems", new[] { blizzard });
            CES2ActionTaskWeatherEffect storm = script.Task<CES2ActionTaskWeatherEffect>();
            storm.m_weatherPattern = blizzard;
            // The end values of the curves are the targets. After 0.3 s the first weather state
            // ends at 0.5 and the wind at 0.7, as the asserts after RunUntil check.
            storm.m_weatherChange = AnimationCurve.Linear(0f, 0f, 1f, 0.5f);
            storm.m_weatherWindChange = AnimationCurve.Linear(0f, 0f, 1f, 0.7f);
            storm.m_weatherChangeLength = 0.3f;
            CES2Action storming = script.Action(storm);

            EnvironmentManager environment = new GameObject("Environment").AddComponent<EnvironmentManager>();
            // Placed under the active zone like the weather manager; the time-of-day asserts read
            // this manager.
            environment.transform.parent = zone.transform;
            CES2ActionTaskTimeOfDay night = script.Task<CES2ActionTaskTimeOfDay>();
            night.m_pauseTime = true;
            night.m_setTime = true;
            night.m_timeOfDay = 21f;
            script.Action(night);
            // An environmental action with default settings; after the frames, time-of-day effects
            // are expected to be suspended.
            script.Action(script.Task<CES2ActionTaskEnvironmental>());

            CES2ActionTaskTimeScale slow = script.Task<CES2ActionTaskTimeScale>();
            slow.m_timeScaleValue = 0.5f;
            slow.m_timeScaleDuration = 0.3f;
            CES2Action slowing = script.Action(slow);

            Boot.Frames(2);
            Assert.Equal(5, sparks.GetParticles(new ParticleSystem.Particle[10]));
            Assert.Equal(Color.blue, RenderSettings.ambientLight);
            Assert.Equal(new Vector2(3f, -2f), river.uvAnimationRate);
            Assert.False(environment.m_autoTimePassage);
            Assert.Equal(21f, environment.GetTimeOfDay());
            Assert.True(environment.SuspendTimeOfDayEffects);
            Assert.Equal(0.5f, Time.timeScale);
            // Two frames into the 0.3 s morph, the value is expected to be partway, above 0.01 but
            // well short of 0.8.
            Assert.InRange(morph.GetValue(), 0.01f, 0.5f);

            // Waits at most one second for the three timed actions tracked here; time scale is
            // still 0.5 while the slow action runs.
            Assert.True(CesScript.RunUntil(() => morphing.IsComplete && storming.IsComplete && slowing.IsComplete, 1f));
            Assert.Equal(0.8f, morph.GetValue(), 1);
            Assert.Equal(1f, ice.sharedMaterial.GetFloat("_Blend"), 1);
            Assert.Equal(1f, ice.sharedMaterial.GetColor("_TintColor").a, 1);
            Assert.Equal(0.5f, weather.GetComponent<WeatherManager>().WeatherStates[0], 2);
            Assert.Equal(0.7f, WeatherManager.WindIntensity, 1);
            // Once the 0.3 s time-scale action completes, the scale is expected back at 1.
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void ALightingActionWithoutALightCompletesAndAChannelThatDoesNotFadeTakesItsTarget()
        {
            Boot.Start();
            CesScript script = new CesScript();
            // A lighting action with no light and default values, which the test expects to still
            // complete.
            CES2Action unlit = script.Action(script.Task<CES2ActionTaskLighting>());
            Light lamp = new GameObject("Lamp").AddComponent<Light>();
            CES2ActionTaskLighting dim = script.Task<CES2ActionTaskLighting>();
            dim.m_light = lamp;
            dim.m_lightingColor = Color.red;
            dim.m_lightingIntensity = 0.2f;
            dim.m_lightingIntensityDuration = 0.3f;
            dim.m_lightingIntensityCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            script.Action(dim);

            Boot.Frames(2);
            // No colour duration is set, so red is expected after two frames while the intensity
            // still fades over 0.3 s.
            Assert.Equal(Color.red, lamp.color);
            Assert.True(CesScript.RunUntil(() => unlit.IsComplete, 1f));
        }
    }
}
