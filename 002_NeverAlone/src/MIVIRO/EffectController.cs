using UnityEngine;

namespace MIVIRO
{
	/// <summary>
	/// Handle on a playing effect. Intensity scales the emission of its particle systems and the
	/// volume of its audio sources from the values they started with; FadeAway brings the
	/// intensity down to zero and then removes the effect (back to the pool when it came from one).
	/// </summary>
	public class EffectController : MonoBehaviour
	{
		private ParticleSystem[] m_particles;
		private float[] m_baseEmission;
		private AudioSource[] m_audio;
		private float[] m_baseVolume;
		private float m_intensity = 1.0f;
		private float m_fadeFrom;
		private float m_fadeDuration;
		private Timer m_fadeTimer = new Timer();

		void Awake()
		{
			m_particles = GetComponentsInChildren<ParticleSystem>();
			m_baseEmission = new float[m_particles.Length];
			for (int i = 0; i < m_particles.Length; i++)
				m_baseEmission[i] = m_particles[i].emissionRate;

			m_audio = GetComponentsInChildren<AudioSource>();
			m_baseVolume = new float[m_audio.Length];
			for (int i = 0; i < m_audio.Length; i++)
				m_baseVolume[i] = m_audio[i].volume;
		}

		public float Intensity
		{
			get { return m_intensity; }
			set
			{
				m_intensity = Mathf.Max(0.0f, value);
				for (int i = 0; i < m_particles.Length; i++)
				{
					if (m_particles[i] != null)
						m_particles[i].emissionRate = m_baseEmission[i] * m_intensity;
				}
				for (int i = 0; i < m_audio.Length; i++)
				{
					if (m_audio[i] != null)
						m_audio[i].volume = m_baseVolume[i] * m_intensity;
				}
			}
		}

		/// <summary>
		/// Fades out over seconds; zero or less removes the effect now.
		/// </summary>
		public void FadeAway(float seconds)
		{
			if (seconds <= 0.0f)
			{
				Remove();
				return;
			}
			m_fadeFrom = m_intensity;
			m_fadeDuration = seconds;
			m_fadeTimer.StartTiming();
		}

		void Update()
		{
			if (!m_fadeTimer.IsTiming())
				return;

			float t = Mathf.Clamp01(m_fadeTimer.GetElapsed() / m_fadeDuration);
			Intensity = Mathf.Lerp(m_fadeFrom, 0.0f, t);
			if (t >= 1.0f)
				Remove();
		}

		private void Remove()
		{
			m_fadeTimer.StopTiming();
			ObjectPoolController.Destroy(gameObject);
		}
	}
}
