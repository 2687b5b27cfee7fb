using UnityEngine;

/// <summary>
/// A character's bola: it is deployed and spun while aiming, and Fire throws a BolaProjectile from
/// m_launchPoint along the aim at m_throwSpeed, telling listeners through GameEvent.BolaAttack.
/// </summary>
public class BolaAttack : MonoBehaviour
{
	public GameObject m_bolaPrefab;
	public Transform m_launchPoint;
	public float m_throwSpeed = 10.0f;

	private Vector3 m_aimDirection = Vector3.zero;

	public bool IsDeployed { get; set; }
	public bool IsSpinning { get; set; }

	/// <summary>
	/// Direction of the next throw; unset, the bola goes up and ahead at 45 degrees.
	/// </summary>
	public Vector3 AimDirection
	{
		get
		{
			if (m_aimDirection != Vector3.zero)
				return m_aimDirection.normalized;
			BasicAnimation anim = GetComponent<BasicAnimation>();
			float ahead = (anim == null || anim.IsForwardDirection) ? 1.0f : -1.0f;
			return new Vector3(ahead, 1.0f, 0.0f).normalized;
		}
		set { m_aimDirection = value; }
	}

	/// <summary>
	/// The bola stops spinning as the throw begins.
	/// </summary>
	public void StartThrow()
	{
		IsSpinning = false;
	}

	public void Fire()
	{
		IsSpinning = false;
		IsDeployed = false;
		if (m_bolaPrefab == null)
			return;

		Vector3 dir = AimDirection;
		m_aimDirection = Vector3.zero;
		Vector3 from = (m_launchPoint != null) ? m_launchPoint.position : transform.position;
		GameObject bola = (GameObject)Instantiate(m_bolaPrefab, from, Quaternion.LookRotation(dir));

		BolaProjectile projectile = bola.GetComponent<BolaProjectile>();
		if (projectile != null)
		{
			projectile.Hunter = this;
			CharacterAnimBase thrower = GetComponent<CharacterAnimBase>();
			projectile.UseWaterBola = thrower != null && thrower.IsSwimming;
		}

		Rigidbody body = bola.GetComponent<Rigidbody>();
		if (body != null)
			body.velocity = dir * m_throwSpeed;

		GameEventManager.Instance.FireEvent(GameEvent.BolaAttack, gameObject, new BolaEventArgs(this, BolaEventType.Launch, from, null));
	}

	/// <summary>
	/// Puts the bola away, as when the thrower is knocked back.
	/// </summary>
	public void CleanUp()
	{
		IsSpinning = false;
		IsDeployed = false;
		m_aimDirection = Vector3.zero;
	}
}
