using UnityEngine;

/// <summary>
/// Marks an object that the Endurance action task may take as its subject.
/// </summary>
public class Endurance : MonoBehaviour
{
}
