// Stand-in for NGUI's SpringPanel: springs a panel to a target local position over the frames
// (each frame covers 1 - e^(-strength * dt) of what is left, on unscaled time), shifting the panel's
// clip offset back so the view stays put, then disables itself and calls onFinished.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    void Update()
    {
        float delta = Time.unscaledDeltaTime;
        Transform t = transform;
        Vector3 before = t.localPosition;
        float step = strength * delta;
        float amount = float.IsNaN(step) ? 1f : 1f - Mathf.Exp(-step);
        Vector3 after = before + (target - before) * amount;
        bool finished = (after - target).sqrMagnitude < 0.01f;
        if (finished)
            after = target;
        t.localPosition = after;

        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector2 co = panel.clipOffset;
            co.x -= after.x - before.x;
            co.y -= after.y - before.y;
            panel.clipOffset = co;
        }

        if (finished)
        {
            enabled = false;
            if (onFinished != null)
                onFinished();
        }
    }

    // Starts springing go's panel to pos with this strength, adding the component if needed.
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
            sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
