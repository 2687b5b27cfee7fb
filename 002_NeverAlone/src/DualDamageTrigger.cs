/*
 * Extends the damage trigger with a second damage definition, applied after the first on entry and
 * on every stay callback. Either definition may be left unset; each one is applied only if it was
 * resolved.
 */
using UnityEngine;

//Apply damage to objects which become triggered
public class DualDamageTrigger : DamageTrigger
{
    [HideInInspector]
    [SerializeField]
    public int m_damageDefID2 = Def.DefaultValue;

    protected DamageDef m_damageDef2;

    protected override void Start()
    {
        base.Start();
        // Looked up the same way as the base definition. With the default ID, the second damage is
        // skipped.
        if (m_damageDefID2 != Def.DefaultValue)
        {
            DamageDefDB damageDB = Game.AcquireDatabase<DamageDefDB>();
            if (damageDB != null)
            {
                m_damageDef2 = damageDB.Defs.FindByID(m_damageDefID2) as DamageDef;
            }
        }
    }

    // This function can be overridden by a derived class
    protected override void DamageOnEnter(Collider other)
    {
        base.DamageOnEnter(other);

        Health health = other.gameObject.GetComponent<Health>();

        if (health != null && m_damageDef2 != null )
        {
            health.GiveDamage(gameObject, m_damageDef2, m_damageDef2.InitialDamage);
        }
    }

    // This function can be overridden by a derived class
    protected override void DamageOnStay(Collider other)
    {
        base.DamageOnStay(other);

        Health health = other.gameObject.GetComponent<Health>();

        if (health != null && m_damageDef2 != null )
        {
            // Per-stay damage is scaled by the fixed step, so it adds up to DamagePerSecond over a
            // second. For example, 10 per second with a 0.02 step gives 0.2 per call.
            health.GiveDamage(gameObject, m_damageDef2, m_damageDef2.DamagePerSecond * Time.fixedDeltaTime);
        }
    }
}
