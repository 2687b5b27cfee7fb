// Stand-in for Unity 4's InteractiveCloth: a cloth that reacts to forces. The cloth is not
// simulated; it keeps whether it is enabled and the forces given to it while enabled.
namespace UnityEngine
{
    public class InteractiveCloth : Component
    {
        internal bool m_enabled = true;
        internal Vector3 m_force;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

        public void AddForceAtPosition(Vector3 force, Vector3 position, float radius)
        {
            if (m_enabled)
                m_force += force;
        }
    }
}
