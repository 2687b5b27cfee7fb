using UnityEngine;

/// <summary>
/// Marks an object that floats on water, so triggers for buoyant objects accept it.
/// </summary>
public class BuoyantObject : MonoBehaviour
{
}
