using UnityEngine;

/// <summary>
/// What an ActorController's capsule ran into during a Move, passed to the animation states.
/// </summary>
public class ActorControllerHit
{
	public ActorController m_controller;
	public Collider m_collider;
	public Vector3 m_point;
	public Vector3 m_normal;
	public Vector3 m_moveDirection;
	public float m_moveLength;

	public ActorControllerHit(ActorController controller, RaycastHit hit, Vector3 moveDirection, float moveLength)
	{
		m_controller = controller;
		m_collider = hit.collider;
		m_point = hit.point;
		m_normal = hit.normal;
		m_moveDirection = moveDirection;
		m_moveLength = moveLength;
	}
}
