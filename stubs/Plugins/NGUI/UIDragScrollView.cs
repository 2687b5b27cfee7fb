// Stand-in for NGUI's UIDragScrollView: passes drags on its object (the UI's OnDrag message) to the
// scroll view above it, while enabled.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void OnDrag(Vector2 delta)
    {
        if (!enabled)
            return;
        if (scrollView == null)
            scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (scrollView != null && scrollView.enabled)
            scrollView.MoveRelative(new Vector3(delta.x, delta.y, 0f));
    }
}
