// Stand-in for Google Universal Analytics' Analytics component: while it is in the scene, gua is
// the tracker that the game sends its hits through.
using UnityEngine;

public class Analytics : MonoBehaviour
{
    public static GoogleUniversalAnalytics gua;

    static Analytics() { Engine.Resetting += () => gua = null; }

    void Awake()
    {
        if (gua == null)
            gua = new GoogleUniversalAnalytics();
    }
}
