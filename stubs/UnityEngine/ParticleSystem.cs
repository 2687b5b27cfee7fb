// Stand-in for Unity's ParticleSystem (Unity 4 settings): one set to play on awake starts playing
// as its object first wakes in the scene; while playing it emits emissionRate
// particles a second (FrameStep), each leaving the system's position along its forward axis at
// startSpeed and living startLifetime seconds, never more than maxParticles; Emit adds particles
// at once, Pause freezes them, Stop ends the emission and lets the living ones run out.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            internal Vector3 m_position, m_velocity;
            internal float m_remainingLifetime;

            public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
        }

        internal float m_emissionRate = 10f;
        internal float m_startLifetime = 5f;
        internal float m_startSpeed = 5f;
        internal int m_maxParticles = 1000;
        internal bool m_isPlaying;
        internal bool m_isPaused;
        internal float m_toEmit;
        readonly List<Particle> m_particles = new List<Particle>();

        public float emissionRate { get { return m_emissionRate; } set { m_emissionRate = value; } }
        public float startLifetime { get { return m_startLifetime; } set { m_startLifetime = value; } }
        public float startSpeed { get { return m_startSpeed; } set { m_startSpeed = value; } }
        public int maxParticles { get { return m_maxParticles; } set { m_maxParticles = value; } }
        public bool isPlaying { get { return m_isPlaying && !m_isPaused; } }
        public bool playOnAwake { get; set; } = true;

        public void Play()
        {
            m_isPlaying = true;
            m_isPaused = false;
        }
        public void Stop()
        {
            m_isPlaying = false;
            m_isPaused = false;
            m_toEmit = 0f;
        }
        public void Pause() { m_isPaused = true; }

        public void Emit(int count)
        {
            for (int i = 0; i < count && m_particles.Count < m_maxParticles; ++i)
                m_particles.Add(new Particle { m_position = transform.position, m_velocity = transform.forward * m_startSpeed, m_remainingLifetime = m_startLifetime });
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Mathf.Min(particles.Length, m_particles.Count);
            m_particles.CopyTo(0, particles, 0, n);
            return n;
        }
        public void SetParticles(Particle[] particles, int size)
        {
            m_particles.Clear();
            for (int i = 0; i < size && i < particles.Length; ++i)
                m_particles.Add(particles[i]);
        }

        internal void Advance(float dt)
        {
            if (m_isPaused)
                return;
            for (int i = m_particles.Count - 1; i >= 0; --i)
            {
                Particle p = m_particles[i];
                p.m_remainingLifetime -= dt;
                p.m_position += p.m_velocity * dt;
                if (p.m_remainingLifetime <= 0f)
                    m_particles.RemoveAt(i);
                else
                    m_particles[i] = p;
            }
            if (!m_isPlaying)
                return;
            m_toEmit += m_emissionRate * dt;
            int count = (int)m_toEmit;
            m_toEmit -= count;
            Emit(count);
        }
    }
}
