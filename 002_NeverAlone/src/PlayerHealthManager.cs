using UnityEngine;

/// <summary>
/// The players' shared health. Damage to a player lands here: it drains the zone's endurance
/// meter when the zone has one, and otherwise this pool, whose emptying kills the player who took
/// the last hit.
/// </summary>
public class PlayerHealthManager : MonoBehaviour
{
	public float m_maxHealth = DamageDef.MAX_DAMAGE;

	private float m_currentHealth;
	private bool m_enableDamage = true;

	void Awake()
	{
		Reset();
	}

	public float CurrentHealth
	{
		get
		{
			if (GameObjectUniqueSingleton<EnduranceManager>.HasInstance())
				return GameObjectUniqueSingleton<EnduranceManager>.Instance.CurrentEndurance;
			return m_currentHealth;
		}
	}

	/// <summary>
	/// While false, players take no damage.
	/// </summary>
	public bool EnableDamage
	{
		get { return m_enableDamage; }
		set { m_enableDamage = value; }
	}

	public void Reset()
	{
		m_currentHealth = m_maxHealth;
	}

	public void TakeDamage(GameObject player, DamageDef def, float amount)
	{
		if (!m_enableDamage || amount <= 0.0f)
			return;

		bool fatal = def.InstaKill || amount >= DamageDef.MAX_DAMAGE;
		if (GameObjectUniqueSingleton<EnduranceManager>.HasInstance())
		{
			EnduranceManager endurance = GameObjectUniqueSingleton<EnduranceManager>.Instance;
			if (fatal)
				endurance.Kill();
			else
				endurance.ApplyDamage(amount);
			return;
		}

		if (m_currentHealth <= 0.0f)
			return;

		m_currentHealth = fatal ? 0.0f : Mathf.Max(0.0f, m_currentHealth - amount);
		if (m_currentHealth > 0.0f)
			return;

		SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
		if (slm != null)
		{
			PlayerResetType reset = PlayerResetType.DeathActive;
			if (player == PlayerManager.GetPlayer(ActorType.Girl))
				reset = PlayerResetType.DeathGirl;
			else if (player == PlayerManager.GetPlayer(ActorType.Companion))
				reset = PlayerResetType.DeathFox;
			slm.SoftReset(reset, CameraDeathMode.Nothing, CameraDeathEffect.None, def.Ragdoll);
		}
	}
}
