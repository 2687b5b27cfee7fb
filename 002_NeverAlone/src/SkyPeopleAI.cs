using UnityEngine;

/// <summary>
/// One of the sky people: once a target comes within m_detectionDistance it absconds, rising away
/// at m_abscondSpeed.
/// </summary>
public class SkyPeopleAI : NonPlayerAI
{
	public float m_abscondSpeed = 3.0f;

	public bool IsAbsconding { get; private set; }

	protected override void Update()
	{
		base.Update();

		if (!IsAbsconding && HasValidTargets)
		{
			m_currentTarget = FindNearestTarget();
			IsAbsconding = m_currentTarget != null;
		}

		if (IsAbsconding)
			transform.position += Vector3.up * m_abscondSpeed * Time.deltaTime;
	}
}
