// Stand-in for Ultimate Rope Editor's UltimateRopeLink: marks an object as one link of a rope.
using UnityEngine;

public class UltimateRopeLink : MonoBehaviour
{
}
