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
            BoatTests.Set(bank, "m_assets", assets);
            BoatTests.Set(bank, "m_selectMode", mode);
            return bank;
        }

        // An item the game's audio data holds, among the game's sounds.
        internal static void Sound(string id)
        {
            AudioController audio = Object.FindObjectOfType<AudioController>();
            audio.AudioCategories.First(c => c.Name == "Master/Game/Sound").AudioItems.Add(new AudioItem { Name = id });
        }

        // An effect asset: a puff of particles with that emission, a decal and, when given, a sound.
        internal static Effect MakeEffect(string name, float emission, string audioId)
        {
            GameObject puff = Engine.CreatePrefab(name + "Puff");
            puff.transform.localPosition = new Vector3(0f, 0.2f, 0f);
            ParticleSystem particles = puff.AddComponent<ParticleSystem>();
            particles.emissionRate = emission;
            GameObject decal = Engine.CreatePrefab(name + "Decal");
            Effect effect = ScriptableObject.CreateInstance<Effect>();
            effect.name = name;
            BoatTests.Set(effect, "m_particleSystemBank", Bank<ParticleSystemBank, ParticleSystem>(AssetBankSelectMode.Linear, particles));
            BoatTests.Set(effect, "m_decalBank", Bank<DecalBank, GameObject>(AssetBankSelectMode.Linear, decal));
            if (audioId != null)
            {
                Sound(audioId);
                BoatTests.Set(effect, "m_audioItemId", audioId);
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
            Engine.Log.Clear();

            EffectController played = step.Play(ground, new Vector3(3f, 0f, 0f), Quaternion.identity);
            Assert.Equal("Effect (SnowStep)", played.name);
            Assert.Same(ground, played.transform.parent);
            Assert.Equal(new Vector3(3f, 0f, 0f), played.transform.position);
            ParticleSystem particles = played.GetComponentInChildren<ParticleSystem>();
            Assert.Equal(new Vector3(0f, 0.2f, 0f), particles.transform.localPosition);
            Assert.NotNull(played.transform.Find("SnowStepDecal(Clone)"));
            Assert.NotNull(played.transform.Find("AudioObject:SFX_Snow_Step"));

            // A dust cloud has no sound: nothing is asked of the audio.
            EffectController quiet = dust.Play();
            Assert.Null(quiet.transform.parent);
            Assert.Empty(Engine.Log);

            played.Intensity = 0.5f;
            Assert.Equal(20f, particles.emissionRate);
            played.FadeAway(0.2f);
            Boot.Frames(5);
            Assert.InRange(particles.emissionRate, 5f, 15f);
            Boot.Frames(7);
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
                BoatTests.Set(torch, "m_effect", embers);
            });
            Assert.False(torch.IsPlaying);
            Boot.Frames(1);
            Assert.True(torch.IsPlaying);
            EffectController first = Object.FindObjectOfType<EffectController>();
            Assert.Same(torch.transform, first.transform.parent);

            torch.gameObject.SetActive(false);
            Boot.Frames(1);
            Assert.False(torch.IsPlaying);
            Assert.True(first == null);
            torch.gameObject.SetActive(true);
            Assert.True(torch.IsPlaying);
            Assert.Single(Object.FindObjectsOfType<EffectController>());
        }

        [Fact]
        public void BanksPickInTurnOrAtRandomNeverTheSameTwice()
        {
            Boot.Start();
            GameObject[] decals = { Engine.CreatePrefab("A"), Engine.CreatePrefab("B"), Engine.CreatePrefab("C") };
            DecalBank inTurn = Bank<DecalBank, GameObject>(AssetBankSelectMode.Linear, decals);
            Assert.Equal(new[] { "A", "B", "C", "A" }, Enumerable.Range(0, 4).Select(i => inTurn.SelectNext().name));

            DecalBank random = Bank<DecalBank, GameObject>(AssetBankSelectMode.Random, decals);
            GameObject last = null;
            var seen = new HashSet<GameObject>();
            for (int i = 0; i < 50; ++i)
            {
                GameObject pick = random.SelectNext();
                Assert.NotSame(last, pick);
                seen.Add(pick);
                last = pick;
            }
            Assert.Equal(3, seen.Count);

            Assert.Null(Bank<DecalBank, GameObject>(AssetBankSelectMode.Random).SelectNext());
            Assert.Same(decals[1], Bank<DecalBank, GameObject>(AssetBankSelectMode.Random, decals[1]).SelectNext());
        }
    }
}
