// Stand-in for NGUI's UIButtonScale: scales its target (its own transform by default) by `hover`
// while the pointer is over it and by `pressed` while it is held, back to the first scale after.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);

    Vector3 m_scale;
    bool m_initDone;

    void Init()
    {
        if (m_initDone)
            return;
        m_initDone = true;
        if (tweenTarget == null)
            tweenTarget = transform;
        m_scale = tweenTarget.localScale;
    }

    void OnHover(bool isOver)
    {
        if (!enabled)
            return;
        Init();
        tweenTarget.localScale = isOver ? Vector3.Scale(m_scale, hover) : m_scale;
    }

    void OnPress(bool isPressed)
    {
        if (!enabled)
            return;
        Init();
        tweenTarget.localScale = isPressed ? Vector3.Scale(m_scale, pressed) : m_scale;
    }
}
