/*
 * Extends the asset bank with serialized volume, pitch and doppler ranges and an optional template
 * AudioSource. InstantiateAndConfigureAudioSource picks a clip through SelectNext, draws a random
 * value from each range, and builds a configured AudioSource object. OnEnable validates every
 * range after the base class has replaced a null asset array, and throws
 * ArgumentOutOfRangeException on a bad one.
 */
using System;
using UnityEngine;

namespace MIVIRO
{
    /// <summary>
    /// Container of AudioClips and AudioSource settings.
    /// </summary>
    public class AudioClipBank : AssetBank<AudioClip>
    {
        /// <summary>
        /// These bounds are shared by the inspector Range sliders and the OnEnable check, so
        /// editing one pair changes both.
        /// </summary>
        private const float s_volumeMinBound = 0;
        private const float s_volumeMaxBound = 1;

        private const float s_pitchMinBound = -3;
        private const float s_pitchMaxBound = 3;

        private const float s_dopplerMinBound = 0;
        private const float s_dopplerMaxBound = 5;

        /// <summary>
        /// Optional template. When it is set, its GameObject is cloned, keeping its other
        /// components and settings, instead of creating a bare AudioSource.
        /// </summary>
        [SerializeField]
        private AudioSource m_audioSource;
        
        [Range(s_volumeMinBound, s_volumeMaxBound)]
        [SerializeField]
        private float m_volumeMin = 1.0f;
        
        [Range(s_volumeMinBound, s_volumeMaxBound)]
        [SerializeField]
        private float m_volumeMax = 1.0f;

        [Range(s_pitchMinBound, s_pitchMaxBound)]
        [SerializeField]
        private float m_pitchMin = 1.0f;

        [Range(s_pitchMinBound, s_pitchMaxBound)]
        [SerializeField]
        private float m_pitchMax = 1.0f;

        [Range(s_dopplerMinBound, s_dopplerMaxBound)]
        [SerializeField]
        private float m_dopplerMin = 0.0f;

        [Range(s_dopplerMinBound, s_dopplerMaxBound)]
        [SerializeField]
        private float m_dopplerMax = 0.0f;

        /// <summary>
        /// Returns a random volume bounded by this instance's volume interval.
        /// </summary>
        public float SelectVolume()
        {
            // Random.Range with floats includes both ends, so with the default 1 to 1 range every
            // call returns 1.
            return UnityEngine.Random.Range(m_volumeMin, m_volumeMax);
        }

        /// <summary>
        /// Returns a random pitch bounded by this instance's pitch interval.
        /// </summary>
        public float SelectPitch()
        {
            return UnityEngine.Random.Range(m_pitchMin, m_pitchMax);
        }

        /// <summary>
        /// Returns a random doppler level bounded by this instance's doppler interval.
        /// </summary>
        public float SelectDoppler()
        {
            return UnityEngine.Random.Range(m_dopplerMin, m_dopplerMax);
        }
        
        /// <summary>
        /// Instantiates an AudioSource structured by this instance's properties.
        /// </summary>
        public AudioSource InstantiateAndConfigureAudioSource()
        {
            // The clip is chosen before the random values, so each call advances the bank's
            // selection state exactly once.
            var audioClip = SelectNext();
            var volume = SelectVolume();
            var pitch = SelectPitch();
            var dopplerLevel = SelectDoppler();

            GameObject asGo = null;
            AudioSource audioSource = null;

            if (m_audioSource == null)
            {
                asGo = new GameObject(audioClip.name);
                audioSource = asGo.AddComponent<AudioSource>();
            }
            else
            {
                asGo = UnityEngine.Object.Instantiate(m_audioSource.gameObject) as GameObject;
                audioSource = asGo.GetComponent<AudioSource>();
            }

            audioSource.clip = audioClip;
            audioSource.volume = volume;
            audioSource.pitch = pitch;
            audioSource.dopplerLevel = dopplerLevel;

            // The source is returned unplayed, and nothing here destroys its GameObject; the
            // caller owns it.
            return audioSource;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Each range is checked so that a reversed or out-of-bound pair fails on load, with
            // the range name passed as the exception parameter.
            AssertInOrderAndInBounds(m_volumeMin, m_volumeMax, s_volumeMinBound, s_volumeMaxBound, "volume");
            AssertInOrderAndInBounds(m_pitchMin,  m_pitchMax,  s_pitchMinBound,  s_pitchMaxBound,  "pitch");
            AssertInOrderAndInBounds(m_dopplerMin,m_dopplerMax,s_dopplerMinBound,s_dopplerMaxBound,"doppler");
        }

        /// <summary>
        /// Runs three checks: order first, then each end against the bounds. Pitch 2 to 1 fails the
        /// first check; volume 0.5 to 1.2 fails the third.
        /// </summary>
        private static void AssertInOrderAndInBounds(float minValue, float maxValue, float minBound, float maxBound, string name)
        {
            if (minValue > maxValue)
            {
                throw new ArgumentOutOfRangeException(name);
            }

            if (minValue < minBound || maxBound < minValue)
            {
                throw new ArgumentOutOfRangeException(name);
            }

            if (maxValue < minBound || maxBound < maxValue)
            {
                throw new ArgumentOutOfRangeException(name);
            }
        }
    }
}
