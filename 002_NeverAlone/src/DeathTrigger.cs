/*
 * Kills any non-skipped actor with a Health component that enters the box, by dealing instant-kill
 * spirit damage of the maximum amount. The hidden fields hold death presentation settings, none of
 * which are read in this class.
 */
using UnityEngine;

public class DeathTrigger : TriggerBase
{
    // Container type for what type of death animation to play (if any)
    public enum DeathType
    {
        Ragdoll,
        Drowned,
        Crushed,
    }

    [HideInInspector]
    public DeathType m_deathType = DeathType.Ragdoll;

    [HideInInspector]
    public AudioClip m_soundEffectOnDeath;

    [HideInInspector]
    public bool m_cameraFollowOnDeath = false;

    [HideInInspector]
    public CameraDeathEffect m_deathEffect;

    [HideInInspector]
    public bool m_lock = false;

    [HideInInspector]
    public float m_lockValue = 0.0f;

    [HideInInspector]
    public bool m_waitForInputToRespawn = false;

    void Reset()
    {
        m_shape = TriggerBase.TriggerShape.Box;
        m_triggerColor = new Color(1.0f, 0.0f, 0.0f, 0.9f);
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

        if (m_skippedActor)
        {
            return;
        }

        // Also stops when the base trigger found no triggering object for this collider.
        if(m_currentTriggeringObj == null)
        {
            return;
        }

        Health health = m_currentTriggeringObj.gameObject.GetComponent<Health>();
        if (health != null)
        {
            // A fresh definition is built on each entry rather than taken from the database, so no
            // damage ID needs to be configured.
            DamageDef damageInfo = new DamageDef("Death");
            damageInfo.InstaKill = true;
            damageInfo.Damagetype = DamageType.Spirit;
            damageInfo.InitialDamage = DamageDef.MAX_DAMAGE;
            health.GiveDamage(gameObject, damageInfo, DamageDef.MAX_DAMAGE);
        }
    }
}
