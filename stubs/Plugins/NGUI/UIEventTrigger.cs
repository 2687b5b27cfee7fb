// Stand-in for NGUI's UIEventTrigger: runs its delegate lists on the UI's messages to its object:
// onPress when a touch on it begins, onRelease when that touch ends, onDrag while it moves.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onDrag = new List<EventDelegate>();

    void OnPress(bool pressed)
    {
        EventDelegate.Execute(pressed ? onPress : onRelease);
    }

    void OnDrag(Vector2 delta)
    {
        EventDelegate.Execute(onDrag);
    }
}
