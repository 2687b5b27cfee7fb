// Stand-in for Unity's RectOffset: the padding of a layout group on each side.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's RectOffset, this stub has no Add or Remove to grow or shrink a Rect.
    /// </summary>
    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_left;
        [SerializeField] int m_right;
        [SerializeField] int m_top;
        [SerializeField] int m_bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom)
        {
            m_left = left;
            m_right = right;
            m_top = top;
            m_bottom = bottom;
        }

        public int left { get { return m_left; } set { m_left = value; } }
        public int right { get { return m_right; } set { m_right = value; } }
        public int top { get { return m_top; } set { m_top = value; } }
        public int bottom { get { return m_bottom; } set { m_bottom = value; } }
        public int horizontal { get { return m_left + m_right; } }
        public int vertical { get { return m_top + m_bottom; } }
    }
}
