// Stand-in for NGUI's UIRoot: marks the top of a UI hierarchy, which scripts find from a child
// (NGUITools.FindInParents) to anchor to it. It does no screen scaling here.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
