/*
 * Capsule trigger that hands accepted objects carrying an UnderwaterCurrentFollower to an
 * UnderwaterCurrent while they stay inside, and, when marked as an exit, releases them from that
 * current as they leave.
 */
using UnityEngine;

public class UnderwaterCurrentTrigger : TriggerBase
{
	[SerializeField] private UnderwaterCurrent m_current;
	[SerializeField] private bool m_exit = false;
	
	public override void SetupNewTrigger()
	{
		base.SetupNewTrigger();
		// Removes the box the base call added, when it is the first collider found, so that the
		// capsule becomes the trigger shape.
		BoxCollider boxCollider = gameObject.GetComponent<Collider>() as BoxCollider;
		if (boxCollider != null)
		{
			DestroyImmediate(boxCollider);
		}
		m_shape = TriggerShape.Capsule;
		CapsuleCollider collider = gameObject.AddComponent<CapsuleCollider>();
		collider.height = 2.0f;
		collider.isTrigger = true;
	}
	
	void Reset()
	{
		m_shape = TriggerShape.Capsule;
		m_triggerColor = new Color(0.6f, 0.0f, 0.8f, 0.4f);
	}
	
	protected override void OnTriggerStay(Collider other)
	{
		base.OnTriggerStay(other);
		// Stops when the base rejected the object; the follower is looked up on the collider's own
		// object.
		if (m_skippedActor)
		{
			return;
		}
		
		if (m_current == null)
		{
			return;
		}
		
		// Begin the attraction process
		UnderwaterCurrentFollower follower = other.GetComponent<UnderwaterCurrentFollower>();
		// AttractObject is called on every stay callback, not only on the first one.
		if (follower == null)
		{
			return;
		}
		
		// Pull it so we can move it
		m_current.AttractObject(follower);
	}
	
	protected override void OnTriggerExit (Collider other) 
	{
		base.OnTriggerExit(other);
		if (m_skippedActor)
		{
			return;
		}
		
		UnderwaterCurrentFollower follower = other.GetComponent<UnderwaterCurrentFollower>();
		if (follower == null)
		{
			return;
		}
		
		// Let it go when leaving through an exit
		if (m_exit)
		{
			m_current.ReleaseObject(follower);
		}
	}

	public UnderwaterCurrent Current
	{
		get { return m_current; }
		set { m_current = value; }
	}

	public bool IsExit
	{
		get { return m_exit; }
		set { m_exit = value; }
	}
}
