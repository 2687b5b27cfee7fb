// Stand-in for NGUI's UIRoot: marks the top of a UI hierarchy, which scripts find from a child
// (NGUITools.FindInParents) to anchor to it. It scales its object so that one unit under it is one
// pixel of the screen's height for a UI camera of orthographic size 1 (NGUI's pixel-perfect style).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    void Awake()
    {
        UpdateScale();
    }

    void Update()
    {
        UpdateScale();
    }

    void UpdateScale()
    {
        if (Screen.height > 0)
            transform.localScale = Vector3.one * (2f / Screen.height);
    }
}
