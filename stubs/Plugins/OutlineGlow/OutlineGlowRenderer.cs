// Stand-in for the Outline Glow Effect asset's OutlineGlowRenderer: while enabled, its object is
// one that the camera's OutlineGlowEffectScript outlines.
using UnityEngine;

public class OutlineGlowRenderer : MonoBehaviour
{
}
