// Stand-in for NGUI's UIAnchor: marks an object of the UI camera's hierarchy that hints are
// parented under. It places nothing here.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
}
