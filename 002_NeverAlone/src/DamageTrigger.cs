using UnityEngine;
using System.Collections.Generic;

//Apply damage to objects which become triggered
public class DamageTrigger : TriggerBase
{
    [HideInInspector]
    [SerializeField]
    public int m_damageDefID = Def.DefaultValue;

    protected DamageDef m_damageDef;

    [SerializeField]
    private bool m_isSticky = false;

    [SerializeField]
    private Transform m_stickyVector = null;

    private Vector3 m_prevPosition;
    private List<Rigidbody> m_stuck = new List<Rigidbody>();

    protected override void Start()
    {
        base.Start();
        if (m_damageDefID != Def.DefaultValue)
        {
            DamageDefDB damageDB = Game.AcquireDatabase<DamageDefDB>();
            if (damageDB != null)
            {
                m_damageDef = damageDB.Defs.FindByID(m_damageDefID) as DamageDef;
            }
        }

        m_prevPosition = transform.position;
    }

    protected override void Update()
    {
        base.Update();

        var diff = transform.position - m_prevPosition;
        for(int i = m_stuck.Count - 1; i >= 0; i--)
        {
            var rb = m_stuck[i];
            if (rb == null)
                m_stuck.RemoveAt(i);
            else
                rb.transform.position += diff;
        }

        m_prevPosition = transform.position;
    }

	override protected void OnTriggerEnter( Collider other)
	{
		base.OnTriggerEnter(other);

        if (m_isSticky && other.GetComponent<Rigidbody>() != null && ! other.GetComponent<Rigidbody>().isKinematic)
        {
            // Demo spirit bridge spikes don't use physics reliably, to make things nice and deterministic
            // we will use a hack solution - joints and a hidden rigidbody

            if( m_stickyVector != null )
            {
                // Force the collider to move in the direction of the vector for a single frame, so that the
                // Rigidbody/DamageTrigger Collision system will push it
                Vector3 force = (m_stickyVector.TransformDirection( Vector3.forward ) * 0.01f );
                other.GetComponent<Rigidbody>().velocity = force;
                other.GetComponent<Rigidbody>().useGravity = false;
                other.transform.position += force;
            }

            // Create a dummy rigidbody that doesn't move, which we can anchor to with a physics joint
            GameObject rbGameObject = new GameObject();
            rbGameObject.transform.parent = this.transform;
            rbGameObject.transform.position = other.transform.position;
            rbGameObject.transform.localScale = Vector3.one;
            rbGameObject.transform.localRotation = Quaternion.identity;
            rbGameObject.name = "SpikeConnectionRB";
            Rigidbody kinematicRigidbody = rbGameObject.AddComponent<Rigidbody>();
            kinematicRigidbody.isKinematic = true;
            kinematicRigidbody.useGravity = false;

            // Add a fixed joint between the log body and the dummy kinematic rigidbody
            FixedJoint connection = other.gameObject.AddComponent<FixedJoint>();
            connection.connectedBody = kinematicRigidbody;

            m_stuck.Add(other.GetComponent<Rigidbody>());
        }

        if (m_skippedActor)
        {
            return;
        }

        DamageOnEnter(other);
    }

    override protected void OnTriggerStay( Collider other)
	{
		base.OnTriggerStay(other);

        if (m_skippedActor)
        {
            return;
		}

        DamageOnStay(other);
	}

    override protected void OnTriggerExit(Collider c)
    {
        base.OnTriggerExit(c);

        if (m_isSticky && c.GetComponent<Rigidbody>() != null && m_stuck.Contains(c.GetComponent<Rigidbody>()))
        {
            m_stuck.Remove(c.GetComponent<Rigidbody>());
            c.GetComponent<Rigidbody>().isKinematic = false;

            // Remove the joint to the dummy kinematic rigidbody, and the dummy itself
            foreach (FixedJoint joint in c.GetComponents<FixedJoint>())
            {
                if (joint.connectedBody != null && joint.connectedBody.transform.parent == transform)
                {
                    Destroy(joint.connectedBody.gameObject);
                    Destroy(joint);
                }
            }

            if (m_stickyVector != null)
            {
                // Push the trigger colliding object forwards
                Vector3 force = (m_stickyVector.TransformDirection(-Vector3.forward) * 0.6f);

                c.GetComponent<Rigidbody>().velocity = force;
                c.GetComponent<Rigidbody>().useGravity = true;
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_stuck.Clear();
    }

	// This function can be overridden by a derived class
	virtual protected void DamageOnEnter(Collider other)
	{
		Health health = other.gameObject.GetComponent<Health>();

		if (health != null && m_damageDef != null )
		{
			health.GiveDamage(gameObject, m_damageDef, m_damageDef.InitialDamage);
		}
	}

    // This function can be overridden by a derived class
    virtual protected void DamageOnStay(Collider other)
    {
        Health health = other.gameObject.GetComponent<Health>();

        if (health != null && m_damageDef != null)
        {
            health.GiveDamage(gameObject, m_damageDef, m_damageDef.DamagePerSecond * Time.fixedDeltaTime);
        }
    }


    #if UNITY_EDITOR || WRITE_OCCLUSION_DATA
    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        if (m_isSticky && m_stickyVector != null)
        {
            Gizmos.color = Color.red;
            Vector3 forceVector = (m_stickyVector.TransformDirection(Vector3.forward) * 5.0f);
            Gizmos.DrawRay(m_stickyVector.position, forceVector);
        }
    }
#endif
}
