using UnityEngine;

/// <summary>
/// Turns the camera toward its target each frame: level (yaw only) by default, or also pitched
/// toward the target while a camera modifier asks for it.
/// </summary>
public class CameraBehavior : MonoBehaviour
{
	public Transform m_target;

	private bool m_pitchToTarget = false;

	public void ApplyMods(bool pitchToTarget)
	{
		m_pitchToTarget = pitchToTarget;
	}

	void LateUpdate()
	{
		if (m_target == null)
		{
			return;
		}
		Vector3 dir = m_target.position - transform.position;
		if (!m_pitchToTarget)
		{
			dir.y = 0.0f;
		}
		if (dir.sqrMagnitude > 0.0f)
		{
			transform.rotation = Quaternion.LookRotation(dir);
		}
	}
}
