// Stand-in for NGUI's UITweener: the base of the tweens. While enabled it moves a factor from 0 to 1
// (or back, when played in reverse) over `duration` seconds after `delay`, in Update, with scaled
// or unscaled time; the subclass applies the animation curve's value of that factor. Style Once
// stops at the end, disables the tween and runs onFinished (in both directions); Loop starts over;
// PingPong turns round at each end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public bool ignoreTimeScale = true;
    public float delay = 0f;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float m_factor;
    float m_direction = 1f;
    bool m_started;
    float m_delayLeft;

    // Applies the tween's value at this point of the curve.
    protected abstract void OnUpdate(float factor, bool isFinished);

    protected virtual void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!m_started)
        {
            m_started = true;
            m_delayLeft = delay;
        }
        if (m_delayLeft > 0f)
        {
            m_delayLeft -= delta;
            return;
        }

        m_factor += (duration > 0f ? delta / duration : 1f) * m_direction;
        bool finished = false;
        if (style == Style.Loop)
        {
            if (m_factor > 1f || m_factor < 0f)
                m_factor -= Mathf.Floor(m_factor);
        }
        else if (style == Style.PingPong)
        {
            if (m_factor > 1f)
            {
                m_factor = 1f - (m_factor - Mathf.Floor(m_factor));
                m_direction = -m_direction;
            }
            else if (m_factor < 0f)
            {
                m_factor = -m_factor;
                m_factor -= Mathf.Floor(m_factor);
                m_direction = -m_direction;
            }
        }
        else if (m_factor >= 1f || m_factor <= 0f)
        {
            m_factor = Mathf.Clamp01(m_factor);
            finished = true;
        }

        Sample(m_factor, finished);
        if (finished)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    void Sample(float factor, bool isFinished)
    {
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(factor) : factor, isFinished);
    }

    // Plays towards the end (forward) or back towards the start.
    public void Play(bool forward)
    {
        m_direction = forward ? 1f : -1f;
        enabled = true;
    }

    public void PlayForward() { Play(true); }

    public void PlayReverse() { Play(false); }

    // Goes back to the start of the current direction (0 forward, 1 in reverse), shows that value,
    // and waits `delay` again on the next play.
    public void ResetToBeginning()
    {
        m_started = false;
        m_factor = m_direction < 0f ? 1f : 0f;
        Sample(m_factor, false);
    }

    public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }

    public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }
}
