using UnityEngine;

/// <summary>
/// Marks an object that underwater currents carry along.
/// </summary>
public class UnderwaterCurrentFollower : MonoBehaviour
{
}
