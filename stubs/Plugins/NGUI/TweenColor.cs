// Stand-in for NGUI's TweenColor: tweens the color of the widget on its object from `from` to `to`.
using UnityEngine;

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    UIWidget m_widget;

    public Color value
    {
        get
        {
            if (m_widget == null)
                m_widget = GetComponent<UIWidget>();
            return m_widget != null ? m_widget.color : Color.white;
        }
        set
        {
            if (m_widget == null)
                m_widget = GetComponent<UIWidget>();
            if (m_widget != null)
                m_widget.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Color.Lerp(from, to, factor);
    }
}
