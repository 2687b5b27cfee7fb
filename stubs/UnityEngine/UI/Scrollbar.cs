// Stand-in for Unity's UI Scrollbar: its value, from 0 to 1.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        float m_value;

        public float value { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }
    }
}
