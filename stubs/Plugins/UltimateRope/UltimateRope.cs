// Stand-in for Ultimate Rope Editor's UltimateRope: the rope component, whose links are child
// objects joined by ConfigurableJoints; the game only looks it up.
using UnityEngine;

public class UltimateRope : MonoBehaviour
{
}
