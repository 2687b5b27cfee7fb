/*
 * Drains health with water-type damage. On entry it deals a one-off hit of m_damageOnEnter, then
 * on each stay callback it deals m_drainPerSecond scaled by the fixed step. Both values default to
 * zero, so an unconfigured trigger deals nothing.
 */
using UnityEngine;

public class EnduranceTrigger : TriggerBase
{
    public float m_drainPerSecond = 0.0f;
    public float m_damageOnEnter = 0.0f;

    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

        if (m_skippedActor)
        {
            return;
        }

        // Drain endurance points this way. If the player dies they probably drowned :)
        Health health = m_currentTriggeringObj.GetComponent<Health>();
        if (health != null)
        {
            DamageDef damageInfo = new DamageDef("Water");
            damageInfo.Damagetype = DamageType.Water;
            damageInfo.InitialDamage = m_damageOnEnter;

            health.GiveDamage(this.gameObject, damageInfo, m_damageOnEnter );
        }
    }

    protected override void OnTriggerStay(Collider other)
    {
        base.OnTriggerStay(other);

        if (m_skippedActor)
        {
            return;
        }

        // Drain endurance points this way. If the player dies they probably drowned :)
        Health health = m_currentTriggeringObj.GetComponent<Health>();
        if (health != null)
        {
            DamageDef damageInfo = new DamageDef("Water");
            damageInfo.Damagetype = DamageType.Water;
            damageInfo.DamagePerSecond = m_drainPerSecond;

            // For example, 5 per second with a 0.02 fixed step gives 0.1 per callback, about 5
            // over a full second.
            health.GiveDamage(this.gameObject, damageInfo, m_drainPerSecond * Time.fixedDeltaTime );
        }
    }
}
