// Stand-in for NGUI's TweenAlpha: tweens the alpha of the widget or panel (UIRect) on its object,
// or else the first one under it, from `from` to `to`.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect m_rect;

    UIRect cachedRect
    {
        get
        {
            if (m_rect == null)
            {
                m_rect = GetComponent<UIRect>();
                if (m_rect == null)
                    m_rect = GetComponentInChildren<UIRect>();
            }
            return m_rect;
        }
    }

    public float value
    {
        get { return cachedRect != null ? cachedRect.alpha : 1f; }
        set { if (cachedRect != null) cachedRect.alpha = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }
}
