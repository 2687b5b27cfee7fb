// Stand-in for the Outline Glow Effect asset's camera script: it keeps the strength of the glow
// drawn around the objects that have an enabled OutlineGlowRenderer; nothing is drawn.
using UnityEngine;

public class OutlineGlowEffectScript : MonoBehaviour
{
    public float OutlineStrength = 1f;
}
