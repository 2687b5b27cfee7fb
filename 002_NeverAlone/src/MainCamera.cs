/*
 * Marks whether this camera is the master camera, which is read through IsMasterCamera.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    [SerializeField]
	bool m_masterCamera;

	public bool IsMasterCamera { get { return m_masterCamera; } }
}
