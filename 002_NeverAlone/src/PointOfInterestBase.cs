using UnityEngine;

/// <summary>
/// A point that draws the camera's attention: its focus position is its own position moved by
/// m_focusOffset.
/// </summary>
public class PointOfInterestBase : MonoBehaviour
{
	public Vector3 m_focusOffset = Vector3.zero;

	protected virtual void Start()
	{
	}

	public Vector3 GetFocusPosition()
	{
		return transform.position + m_focusOffset;
	}

	protected virtual void OnDrawGizmos()
	{
		DebugTools.DrawWireSphere(transform.position, 0.25f, 16, Color.white);
	}
}
