// Stand-in for Unity's AudioClip, AudioSource, AudioListener and AudioReverbZone: they keep the
// settings that the scripts give them. Nothing is heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal int m_samples, m_frequency;

        // Seconds: the samples over the sample rate.
        public float length { get { return m_frequency > 0 ? (float)m_samples / m_frequency : 0f; } }

        /// <summary>
        /// channels and stream are dropped here; Unity's clip keeps its channel count.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_samples = lengthSamples, m_frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        internal AudioClip m_clip;
        internal float m_volume = 1f;
        internal float m_pitch = 1f;
        internal float m_dopplerLevel = 1f;

        public AudioClip clip { get { return m_clip; } set { m_clip = value; } }
        public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_pitch; } set { m_pitch = value; } }
        public float dopplerLevel { get { return m_dopplerLevel; } set { m_dopplerLevel = Mathf.Clamp(value, 0f, 5f); } }
    }

    public class AudioListener : Behaviour { }

    public class AudioReverbZone : Behaviour
    {
        internal float m_minDistance = 10f;
        internal float m_maxDistance = 15f;

        public float minDistance { get { return m_minDistance; } set { m_minDistance = value; } }
        public float maxDistance { get { return m_maxDistance; } set { m_maxDistance = value; } }
    }
}
