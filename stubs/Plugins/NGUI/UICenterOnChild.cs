// Stand-in for NGUI's UICenterOnChild: on a grid inside a scrolling panel, springs the panel so
// that a chosen child (CenterOn) or the child nearest the middle of the view (Recenter, also when
// it is enabled) comes to the middle; onFinished is called when the spring arrives.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;

    GameObject m_centeredObject;

    public GameObject centeredObject { get { return m_centeredObject; } }

    void OnEnable()
    {
        Recenter();
    }

    // Centers on the active child nearest to the middle of the panel's view.
    public void Recenter()
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel == null)
            return;
        Vector3[] corners = panel.worldCorners;
        Vector3 center = (corners[0] + corners[2]) * 0.5f;
        Transform closest = null;
        float best = float.MaxValue;
        Transform t = transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (!child.gameObject.activeInHierarchy)
                continue;
            float d = (child.position - center).sqrMagnitude;
            if (d < best)
            {
                best = d;
                closest = child;
            }
        }
        if (closest != null)
            CenterOn(closest);
    }

    public void CenterOn(Transform target)
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel == null || target == null)
            return;
        Transform pt = panel.transform;
        Vector3[] corners = panel.worldCorners;
        Vector3 center = (corners[0] + corners[2]) * 0.5f;
        Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(center);
        UIScrollView sv = panel.GetComponent<UIScrollView>();
        if (sv != null)
        {
            if (!sv.canMoveHorizontally)
                offset.x = 0f;
            if (!sv.canMoveVertically)
                offset.y = 0f;
        }
        offset.z = 0f;
        m_centeredObject = target.gameObject;
        SpringPanel.Begin(panel.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
    }
}
