// Stand-in for NGUI's UIFont: a bitmap font asset that labels are given (loaded from Resources or
// set on a script). It carries no glyphs here, since nothing is drawn.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
