using UnityEngine;

/// <summary>
/// Lets an object take damage. A player's damage goes to the PlayerHealthManager; any other object
/// keeps its own health and is destroyed when it runs out.
/// </summary>
public class Health : MonoBehaviour
{
	public float m_maxHealth = DamageDef.MAX_DAMAGE;

	private float m_health;

	void Awake()
	{
		m_health = m_maxHealth;
	}

	public void GiveDamage(GameObject source, DamageDef def, float amount)
	{
		if (def.InstaKill)
			amount = Mathf.Max(amount, DamageDef.MAX_DAMAGE);

		if (gameObject == PlayerManager.GetPlayer(ActorType.Girl) || gameObject == PlayerManager.GetPlayer(ActorType.Companion))
		{
			PlayerHealthManager manager = Game.AcquireComponent<PlayerHealthManager>();
			if (manager != null)
				manager.TakeDamage(gameObject, def, amount);
			return;
		}

		if (m_health <= 0.0f || amount <= 0.0f)
			return;

		m_health -= amount;
		if (m_health <= 0.0f)
		{
			m_health = 0.0f;
			Destroy(gameObject);
		}
	}
}
