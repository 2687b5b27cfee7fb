// Stand-in for NGUI's UIButtonColor: colors the widget of its target (its own object by default)
// after the button's state: the widget's first color when Normal, `hover`, `pressed` or
// `disabledColor`. A hover message from the UI switches between Normal and Hover.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;

    State m_state = State.Normal;
    Color m_defaultColor = Color.white;
    bool m_initDone;
    UIWidget m_widget;

    void Init()
    {
        if (m_initDone)
            return;
        m_initDone = true;
        if (tweenTarget == null)
            tweenTarget = gameObject;
        m_widget = tweenTarget.GetComponent<UIWidget>();
        if (m_widget != null)
            m_defaultColor = m_widget.color;
    }

    // The color of the Normal state: the target widget's color when first asked.
    public Color defaultColor
    {
        get { Init(); return m_defaultColor; }
        set
        {
            Init();
            m_defaultColor = value;
            if (m_state == State.Normal)
                Apply();
        }
    }

    public State state
    {
        get { return m_state; }
        set { SetState(value, false); }
    }

    // Nothing tweens here, so the color is set at once either way.
    public virtual void SetState(State state, bool instant)
    {
        Init();
        m_state = state;
        Apply();
    }

    void Apply()
    {
        if (m_widget == null)
            return;
        switch (m_state)
        {
            case State.Hover: m_widget.color = hover; break;
            case State.Pressed: m_widget.color = pressed; break;
            case State.Disabled: m_widget.color = disabledColor; break;
            default: m_widget.color = m_defaultColor; break;
        }
    }

    protected virtual void OnHover(bool isOver)
    {
        if (enabled && m_state != State.Disabled)
            SetState(isOver ? State.Hover : State.Normal, false);
    }
}
