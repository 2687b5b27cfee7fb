// Stand-in for NGUI's UIButton: a UIButtonColor that runs its onClick delegates when it is clicked
// (the OnClick message that the UI sends) while it is enabled. isEnabled follows the component and
// its collider; setting it switches the collider and the Disabled state.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public bool isEnabled
    {
        get
        {
            if (!enabled)
                return false;
            Collider c = GetComponent<Collider>();
            return c == null || c.enabled;
        }
        set
        {
            if (isEnabled == value)
                return;
            Collider c = GetComponent<Collider>();
            if (c != null)
                c.enabled = value;
            else
                enabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    protected virtual void OnClick()
    {
        if (isEnabled)
            EventDelegate.Execute(onClick);
    }
}
