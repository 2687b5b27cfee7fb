using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class WeatherTests
    {
        [Fact]
        public void AWindRegionsGustsTravelAcrossItFromTheUpwindEdge()
        {
            Boot.Start();
            // Calm for the first second of each two, then wind at full speed, 10 a second, to the
            // right across a region 20 wide.
            WindRegion pass = WorldScene.Volume<WindRegion>(new Vector3(10f, 0f, 0f), new Vector3(20f, 4f, 4f), ActorType.Girl);
            pass.m_patternType = WindPatternType.Timed;
            pass.m_windPattern = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0f), new Keyframe(0.51f, 1f), new Keyframe(1f, 1f));
            pass.m_cycleDuration = 2f;
            pass.m_windDirection = GameDirection.LeftToRight;
            ParticleSystem flurry = new GameObject("Flurry").AddComponent<ParticleSystem>();
            flurry.emissionRate = 100f;
            pass.m_particleSystems = new[] { flurry };
            Boot.Frames(1);

            Engine.Run(0.5f, Boot.Dt);
            Assert.Equal(0f, flurry.startSpeed);
            Assert.Equal(0f, flurry.emissionRate);
            Engine.Run(1f, Boot.Dt);
            Assert.Equal(10f, flurry.startSpeed);
            Assert.Equal(100f, flurry.emissionRate);
            // Half a second into the gust its front is five units in, and has not reached 15.
            Assert.Equal(10f, pass.FindWindSpeedAtPoint(5f));
            Assert.Equal(0f, pass.FindWindSpeedAtPoint(15f));

            // A second later the pattern is calm again at the edge, but the gust has reached 15.
            Engine.Run(1f, Boot.Dt);
            Assert.Equal(0f, pass.GetCurrentWindSpeed());
            Assert.Equal(Vector3.right * 10f, pass.GetCurrentWindVelocity(15f));
            Assert.Equal(0f, pass.FindWindSpeedAtPoint(0f));
            WorldScene.NoExceptions();
        }

        // The blizzard's three loops, as the level's audio controller holds them.
        static void BlizzardSounds()
        {
            AudioController audio = Object.FindObjectOfType<AudioController>();
            var weather = new AudioCategory { Name = "Master/Game/Weather" };
            foreach (string id in new[] { "SFX_GLO_Blizzard_Light", "SFX_GLO_Blizzard_Medium", "SFX_GLO_Blizzard_Heavy" })
            {
                var item = new AudioItem { Name = id, Loop = true };
                item.subItems.Add(new AudioSubItem());
                weather.AudioItems.Add(item);
            }
            audio.AudioCategories.Add(weather);
        }

        // A pivot with a particle system under it that the weather tilts (and pushes, if cloth).
        static ParticleWindProperties WindBlown(Transform parent, string name)
        {
            GameObject pivot = new GameObject(name + "Pivot");
            pivot.transform.parent = parent;
            GameObject go = new GameObject(name);
            go.transform.parent = pivot.transform;
            go.AddComponent<ParticleSystem>().Play();
            ParticleWindProperties wind = go.AddComponent<ParticleWindProperties>();
            wind.m_registerWithWeatherType = ParticleRegisterType.Parent;
            return wind;
        }

        [Fact]
        public void TheWeatherAveragesTheWindTiltsTheSnowPushesClothCrossfadesTheBlizzardAndRumbles()
        {
            Zone zone = WorldScene.Chapter();
            BlizzardSounds();
            WeatherManager weather = null;
            GameObject blizzard = new GameObject("Blizzard");
            ParticleWindProperties snow = null, flag = null;
            Engine.Build(() =>
            {
                weather = new GameObject("Weather").AddComponent<WeatherManager>();
                weather.transform.parent = zone.transform;
                MenuPrefabs.Set(weather, "m_weatherSystems", new[] { blizzard });
                MenuPrefabs.Set(weather, "m_particleAngleCurve", AnimationCurve.Linear(0f, 1f, 1f, 1f));
                MenuPrefabs.Set(weather, "m_rumbleCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
                snow = WindBlown(weather.transform, "Snow");
                flag = WindBlown(weather.transform, "Flag");
                flag.gameObject.AddComponent<InteractiveCloth>();
            });
            Boot.Frames(1);
            Assert.Same(weather, zone.WeatherManager);
            weather.SetWeatherSystemValue(blizzard, 0.7f);
            Assert.Equal(0.7f, weather.GetWeatherSystemValue(blizzard), 3);

            // Two weather effects each report their wind, 0.2 and 0.6, then their sound at half.
            for (int i = 0; i < 10; ++i)
            {
                WeatherManager.AccumulateWindIntensity(0.2f);
                WeatherManager.AccumulateAudioIntensity(0.5f);
                WeatherManager.AccumulateWindIntensity(0.6f);
                WeatherManager.AccumulateAudioIntensity(0.5f);
                Boot.Frames(1);
            }
            Assert.Equal(0.4f, WeatherManager.WindIntensity, 3);
            Assert.Equal(new Vector3(4f, 0f, 0f), WeatherManager.WindVelocity);
            // The snow leans with the wind: 0.4 of the way from the middle to 70 degrees.
            Assert.Equal(28f, snow.transform.parent.localEulerAngles.z, 2);
            Assert.True(WorldScene.Get<Vector3>(flag.GetComponent<InteractiveCloth>(), "m_force").x > 0f);
            // At half strength the light loop is full, the medium one half, the heavy one silent.
            var loops = new List<float>();
            foreach (AudioObject loop in weather.GetComponentsInChildren<AudioObject>())
                loops.Add((float)System.Math.Round(loop.volume, 3));
            Assert.Equal(new[] { 1f, 0.5f, 0f }, loops);
            // The pad rumbles, harder on the side the wind blows from.
            RumbleSystem rumble = Game.Acquire<RumbleSystem>();
            Assert.Equal(0.4f, WorldScene.Get<float>(rumble, "m_left"), 3);
            Assert.Equal(0.2f, WorldScene.Get<float>(rumble, "m_right"), 3);
            WorldScene.NoExceptions();
        }

        static void Near(Color expected, Color actual)
        {
            Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) < 0.001f, expected + " != " + actual);
        }

        [Fact]
        public void TheSunAndTheAmbientLightFollowTheTimeOfDay()
        {
            WorldScene.Chapter();
            Color night = new Color(0f, 0f, 0.2f), dawn = new Color(0.8f, 0.5f, 0.3f), day = Color.white, dusk = new Color(0.6f, 0.3f, 0.4f);
            // A zone whose clock runs an hour a second from noon, with the sun's pivot and the
            // ambient light keyed at midnight, six, noon and six in the evening.
            GameObject sun = new GameObject("Sun");
            Zone zone = null;
            EnvironmentManager clock = null;
            Engine.Build(() =>
            {
                AmbientLightTransitions ambient = new GameObject("Ambient").AddComponent<AmbientLightTransitions>();
                ambient.m_transitionSource = TransitionSource.EnvironmentTime;
                ambient.m_transitionsCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(6f, 1f), new Keyframe(12f, 2f), new Keyframe(18f, 3f));
                ambient.m_dataObjects = new List<Color> { night, dawn, day, dusk };
                new GameObject("SunRotation").AddComponent<WorldRotation>().m_sunRoot = sun;
                zone = new GameObject("Valley").AddComponent<Zone>();
                zone.m_zoneID = WorldScene.Chapter1Zone;
                ambient.transform.parent = zone.transform;
                clock = new GameObject("Clock").AddComponent<EnvironmentManager>();
                clock.transform.parent = zone.transform;
                clock.m_timeOfDay = 12f;
                clock.m_dayLength = 24f;
            });
            Boot.Frames(1);
            Assert.Same(zone, ZoneManager.Instance.ActiveZoneObject);
            Assert.Equal(180f, sun.transform.localEulerAngles.z, 0);

            // A script sets the clock: the light snaps to the hour, then follows the day.
            clock.SetTimeOfDay(12f, 0);
            Boot.Frames(1);
            Near(day, RenderSettings.ambientLight);
            Engine.Run(6.5f, 0.1f);
            Near(dusk, RenderSettings.ambientLight);
            clock.SetTimeOfDay(6f, 1);
            Boot.Frames(1);
            Near(dawn, RenderSettings.ambientLight);
            WorldScene.NoExceptions();
        }
    }
}
