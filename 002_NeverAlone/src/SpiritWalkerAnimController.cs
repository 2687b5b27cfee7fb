using UnityEngine;

/// <summary>
/// A spirit that walks its path at m_walkSpeed units a second, or straight ahead without one.
/// </summary>
public class SpiritWalkerAnimController : BasicAnimation
{
	public float m_walkSpeed = 1.0f;

	protected override void Update()
	{
		base.Update();
		PreUpdate();

		float step = m_walkSpeed * Time.deltaTime;
		if (m_pathController != null)
			m_pathController.MoveOnSpline(step);
		else
			transform.position += transform.forward * step;
		m_currentSpeedVal = m_walkSpeed;

		PostUpdate();
	}
}
