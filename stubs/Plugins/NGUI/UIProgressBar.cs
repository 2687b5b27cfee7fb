// Stand-in for NGUI's UIProgressBar: a value from 0 to 1 (snapped to numberOfSteps when there are
// two or more) that runs onChange whenever it changes; the foreground widget is sized to that
// fraction of the background widget's width.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public int numberOfSteps = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] float m_value = 1f;

    public float value
    {
        get { return m_value; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (numberOfSteps > 1)
                v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
            if (v == m_value)
                return;
            m_value = v;
            ForceUpdate();
            EventDelegate.Execute(onChange);
        }
    }

    // Shows the value again on the widgets.
    public void ForceUpdate()
    {
        if (foregroundWidget != null && backgroundWidget != null)
            foregroundWidget.width = Mathf.RoundToInt(backgroundWidget.width * m_value);
    }
}
