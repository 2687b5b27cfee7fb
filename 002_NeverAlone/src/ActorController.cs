using UnityEngine;

/// <summary>
/// Moves a character's capsule: Move stops the capsule at what it runs into and slides the rest of
/// the motion along the surface, gravity pulls it while UseGravity is on, and each hit is passed
/// to the character's animation states.
/// </summary>
public class ActorController : MonoBehaviour
{
	/// <summary>
	/// Offset of the capsule's centre from the transform, in world axes.
	/// </summary>
	public Vector3 center = new Vector3(0.0f, 1.0f, 0.0f);
	public float radius = 0.3f;
	public float height = 2.0f;
	public float m_skinWidth = 0.02f;
	public float m_groundProbe = 0.1f;

	private bool m_bypass;
	private bool m_useGravity = true;
	private bool m_isDynamic;
	private bool m_isGrounded;
	private float m_verticalSpeed;
	private CharacterAnimBase m_animCtrl;

	void Awake()
	{
		m_animCtrl = GetComponent<CharacterAnimBase>();
	}

	/// <summary>
	/// While set, Move translates the transform as given, with no collision and no gravity.
	/// </summary>
	public bool Bypass
	{
		get { return m_bypass; }
		set { m_bypass = value; }
	}

	public bool UseGravity
	{
		get { return m_useGravity; }
		set
		{
			m_useGravity = value;
			if (!value)
				m_verticalSpeed = 0.0f;
		}
	}

	/// <summary>
	/// While set, the object's Rigidbody simulates it and this controller applies no gravity.
	/// </summary>
	public bool IsDynamic
	{
		get { return m_isDynamic; }
		set
		{
			m_isDynamic = value;
			Rigidbody body = GetComponent<Rigidbody>();
			if (body != null)
			{
				body.isKinematic = !value;
				body.useGravity = value;
			}
		}
	}

	/// <summary>
	/// When set, motion that hits a surface is mirrored off it instead of sliding along it.
	/// </summary>
	public bool UseReflectiveSliding { get; set; }

	public bool IsGrounded { get { return m_isGrounded; } }

	/// <summary>
	/// Vertical speed that gravity builds up; a jump sets it upward.
	/// </summary>
	public float VerticalSpeed
	{
		get { return m_verticalSpeed; }
		set { m_verticalSpeed = value; }
	}

	public Vector3 CapsuleCenterPoint
	{
		get { return transform.position + center; }
	}

	void Update()
	{
		if (m_bypass || m_isDynamic || !m_useGravity)
		{
			return;
		}

		m_verticalSpeed += Physics.gravity.y * Time.deltaTime;
		Move(new Vector3(0.0f, m_verticalSpeed * Time.deltaTime, 0.0f));
		// Landing, or bumping a ceiling, ends the vertical motion.
		if ((m_isGrounded && m_verticalSpeed < 0.0f) || (m_verticalSpeed > 0.0f && Blocked(Vector3.up, m_skinWidth * 2.0f)))
		{
			m_verticalSpeed = 0.0f;
		}
	}

	/// <summary>
	/// Moves by motion, stopping at the first surface hit and then sliding the remainder along
	/// it. Returns the distance actually moved.
	/// </summary>
	/// <summary>
	/// Leaves the object the actor rides (its parent), keeping its place in the world.
	/// </summary>
	public void UnparentFromObject()
	{
		transform.parent = null;
	}

	public Vector3 Move(Vector3 motion)
	{
		Vector3 start = transform.position;
		if (m_bypass)
		{
			transform.position = start + motion;
			return motion;
		}

		Vector3 remaining = motion;
		for (int pass = 0; pass < 2 && remaining.sqrMagnitude > 1e-10f; pass++)
		{
			float length = remaining.magnitude;
			Vector3 dir = remaining / length;
			RaycastHit hit;
			if (!Cast(dir, length, out hit))
			{
				transform.position += remaining;
				break;
			}

			float allowed = Mathf.Max(0.0f, hit.distance - Reach(dir) - m_skinWidth);
			transform.position += dir * allowed;
			Vector3 rest = dir * (length - allowed);
			remaining = UseReflectiveSliding ? Vector3.Reflect(rest, hit.normal) : Vector3.ProjectOnPlane(rest, hit.normal);

			if (m_animCtrl != null)
			{
				m_animCtrl.OnCapsuleHit(new ActorControllerHit(this, hit, dir, length));
			}
		}

		m_isGrounded = Blocked(Vector3.down, m_groundProbe);
		return transform.position - start;
	}

	/// <summary>
	/// Distance from the capsule's centre to its surface along dir.
	/// </summary>
	private float Reach(Vector3 dir)
	{
		float halfBody = Mathf.Max(radius, height * 0.5f);
		return Mathf.Lerp(radius, halfBody, Mathf.Abs(dir.y));
	}

	private bool Blocked(Vector3 dir, float distance)
	{
		RaycastHit hit;
		return Cast(dir, distance, out hit) && hit.distance <= Reach(dir) + distance;
	}

	/// <summary>
	/// The nearest solid collider along dir from the capsule's centre, ignoring triggers and this
	/// object's own colliders.
	/// </summary>
	private bool Cast(Vector3 dir, float distance, out RaycastHit nearest)
	{
		nearest = new RaycastHit();
		bool found = false;
		RaycastHit[] hits = Physics.RaycastAll(CapsuleCenterPoint, dir, distance + Reach(dir) + m_skinWidth);
		for (int i = 0; i < hits.Length; i++)
		{
			Collider c = hits[i].collider;
			if (c == null || c.isTrigger || c.transform == transform || c.transform.IsChildOf(transform))
				continue;
			if (!found || hits[i].distance < nearest.distance)
			{
				nearest = hits[i];
				found = true;
			}
		}
		return found;
	}
}
