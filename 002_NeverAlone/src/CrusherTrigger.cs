/*
 * Pairs two box triggers, a bottom and a top, so that an actor takes damage only while it is
 * inside both halves. Each half holds a reference to the other. When a non-skipped actor enters
 * one half, that half asks the opposite half whether it already tracks the actor. If it does, the
 * initial damage of the configured damage definition is applied once.
 */
using UnityEngine;

public class CrusherTrigger : TriggerBase
{
    [HideInInspector]
    [SerializeField]
    public int m_damageDefID = Def.DefaultValue;

    public CrusherTrigger m_oppositeTrigger;

    protected DamageDef m_damageDef;

    public override void SetupNewTrigger()
    {
        base.SetupNewTrigger();
        gameObject.name = "CrusherTriggerBottom";

        // Editor setup creates the top half on the Triggers layer under the same parent and links
        // both halves, so either half can check the other's tracked actors.
        GameObject topObj = new GameObject("CrusherTriggerTop");
        topObj.layer = LayerMask.NameToLayer("Triggers");
        CrusherTrigger newTrigger = topObj.AddComponent<CrusherTrigger>();
        newTrigger.transform.parent = this.transform.parent;
        // This world position plus two units is written as a local position, so it lands two units
        // above only when the shared parent sits at the origin.
        newTrigger.transform.localPosition = transform.position + (Vector3.up*2);

        m_oppositeTrigger = newTrigger;
        m_oppositeTrigger.m_oppositeTrigger = this;
    }

    void Reset()
    {
        m_shape = TriggerBase.TriggerShape.Box;
        // Tracking must be on so that the opposite half's IsTrackedActor call can see actors
        // inside this one.
        m_trackActors = true;
        m_triggerColor = new Color(0.8f, 0.2f, 0.0f, 0.7f);
    }

    protected override void Start()
    {
        base.Start();

        // With the default ID no definition is looked up, so m_damageDef stays null and entries
        // deal no damage.
        if (m_damageDefID != Def.DefaultValue)
        {
            DamageDefDB damageDB = Game.AcquireDatabase<DamageDefDB>();
            if (damageDB != null)
            {
                m_damageDef = damageDB.Defs.FindByID(m_damageDefID) as DamageDef;
            }
        }
    }

    override protected void OnTriggerEnter( Collider other)
    {
        base.OnTriggerEnter(other);

        if (m_skippedActor)
        {
            return;
		}

        if ( !m_currentTriggeringObj )
        {
            return;
        }

        if (m_oppositeTrigger != null )
        {
            if (m_oppositeTrigger.IsTrackedActor(m_currentTriggeringObj.gameObject))
            {
                Health health = m_currentTriggeringObj.GetComponent<Health>();
                if (health != null && m_damageDef != null)
                {
                    health.GiveDamage(this.gameObject, m_damageDef, m_damageDef.InitialDamage);
                }
            } 
        }
	}
}
