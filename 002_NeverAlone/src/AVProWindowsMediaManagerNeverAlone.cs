/*
 * Declares an empty component that adds no fields, state or behavior to its GameObject.
 */
using UnityEngine;

public class AVProWindowsMediaManagerNeverAlone : MonoBehaviour
{

}
