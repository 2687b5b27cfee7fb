using UnityEngine;

/// <summary>
/// Hands a hit to the target's Health.
/// </summary>
public static class DamageUtils
{
	/// <summary>
	/// Does nothing when the target has no Health.
	/// </summary>
	public static void GiveDamage(GameObject source, GameObject target, DamageDef def, float amount)
	{
		Health health = target.GetComponent<Health>();
		if (health != null)
		{
			health.GiveDamage(source, def, amount);
		}
	}
}
