// Stand-in for Unity's Light: keeps its intensity, colour and range.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        internal float m_intensity = 1f;
        internal Color m_color = Color.white;
        internal float m_range = 10f;
        internal LightType m_type = LightType.Point;

        public float intensity { get { return m_intensity; } set { m_intensity = value; } }
        public Color color { get { return m_color; } set { m_color = value; } }
        public float range { get { return m_range; } set { m_range = value; } }
        public LightType type { get { return m_type; } set { m_type = value; } }
    }

    public enum LightType { Spot, Directional, Point, Area }
}
