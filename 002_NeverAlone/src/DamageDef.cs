/// <summary>
/// How a hit hurts: its kind, its amount on contact and per second, and whether it ragdolls or
/// kills outright.
/// </summary>
public class DamageDef : Def
{
	/// <summary>
	/// A hit this large empties a full endurance meter.
	/// </summary>
	public const float MAX_DAMAGE = 100.0f;

	private DamageType m_damageType = DamageType.Spirit;
	private float m_initialDamage = 0.0f;
	private float m_damagePerSecond = 0.0f;
	private bool m_ragdoll = false;
	private bool m_instaKill = false;

	public DamageDef(string name) : base(name)
	{
	}

	public DamageDef(int id, string name) : base(id, name)
	{
	}

	public DamageType Damagetype
	{
		get { return m_damageType; }
		set { m_damageType = value; }
	}

	public float InitialDamage
	{
		get { return m_initialDamage; }
		set { m_initialDamage = value; }
	}

	public float DamagePerSecond
	{
		get { return m_damagePerSecond; }
		set { m_damagePerSecond = value; }
	}

	public bool Ragdoll
	{
		get { return m_ragdoll; }
		set { m_ragdoll = value; }
	}

	public bool InstaKill
	{
		get { return m_instaKill; }
		set { m_instaKill = value; }
	}
}
