// Stand-in for NGUI's UIScrollView: scrolls the contents of the clipping panel on its object by
// moving the panel and shifting its clip offset back by as much, so the view stays where it is
// while the content moves. `movement` limits the axes.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }

    public Movement movement = Movement.Horizontal;

    UIPanel m_panel;

    public UIPanel panel
    {
        get
        {
            if (m_panel == null)
                m_panel = GetComponent<UIPanel>();
            return m_panel;
        }
    }

    public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }

    public bool canMoveVertically { get { return movement != Movement.Horizontal; } }

    // Moves the contents by this much, in the panel's local space.
    public void MoveRelative(Vector3 relative)
    {
        if (!canMoveHorizontally)
            relative.x = 0f;
        if (!canMoveVertically)
            relative.y = 0f;
        relative.z = 0f;
        transform.localPosition += relative;
        if (panel != null)
        {
            Vector2 co = panel.clipOffset;
            co.x -= relative.x;
            co.y -= relative.y;
            panel.clipOffset = co;
        }
    }
}
