using UnityEngine;

/// <summary>
/// Something projectiles can home on and hit. It is registered with the TargetManager while
/// enabled; a projectile that hits it takes it off the list, so no other one homes on it.
/// </summary>
public class Targetable : MonoBehaviour
{
	public TargetMotionType m_motionType = TargetMotionType.Ground;
	/// <summary>
	/// Where projectiles aim; the centre of the collider when unset.
	/// </summary>
	public Transform m_targetPoint;

	void OnEnable()
	{
		TargetManager manager = Game.Acquire<TargetManager>();
		if (manager != null)
			manager.RegisterTarget(this);
	}

	void OnDisable()
	{
		TargetManager manager = Game.Acquire<TargetManager>();
		if (manager != null)
			manager.UnregisterTarget(this);
	}

	public Vector3 TargetPosition
	{
		get
		{
			if (m_targetPoint != null)
				return m_targetPoint.position;
			Collider c = GetComponent<Collider>();
			return (c != null) ? c.bounds.center : transform.position;
		}
	}

	/// <summary>
	/// Whether the target lies within range of obj; flat ignores depth (Z).
	/// </summary>
	public bool IsInRangeOfObject(Transform obj, float range, bool flat)
	{
		Vector3 diff = TargetPosition - obj.position;
		if (flat)
			diff.z = 0.0f;
		return diff.sqrMagnitude <= range * range;
	}

	/// <summary>
	/// Once caught, the target moves with what caught it and no longer simulates itself.
	/// </summary>
	public void RemoveRigidBody()
	{
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null)
			Destroy(body);
	}

	void OnProjectileHit(Projectile projectile)
	{
		TargetManager manager = Game.Acquire<TargetManager>();
		if (manager != null)
			manager.UnregisterTarget(this);
	}
}
