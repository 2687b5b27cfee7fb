/*
 * Tells a character inside the trigger that it is in wind cover and gives it the cover point, then
 * clears both on exit. SetupNewTrigger creates a "CoverPos" child at the trigger's origin to serve
 * as that point.
 */
using UnityEngine;

public class WindCoverTrigger : TriggerBase
{
	public Transform m_coverPosition;
	public float m_recoveryPerSecond;
	public bool m_stopEnduranceDrain;

	protected override void Start()
	{
		base.Start();
	}
	
	public override void SetupNewTrigger()
	{
		base.SetupNewTrigger();
		
		// The cover point starts at the trigger centre and is stored in m_coverPosition for later
		// placement.
		GameObject coverPos = new GameObject("CoverPos");
		coverPos.transform.parent = this.transform;
		coverPos.transform.localPosition = Vector3.zero;
		m_coverPosition = coverPos.transform;
	}
	
	void Reset()
	{  // default values
		m_shape = TriggerShape.Box;
		m_triggerColor = new Color(0.1f, 0.3f, 0.7f, 0.4f);
		m_trackActors = true;
	}
	
	protected override void OnTriggerStay(Collider other)
	{
		base.OnTriggerStay(other);
		
		if (m_skippedActor)
		{
			return;
		}
		
		CharacterAnimBase charAnim = m_currentTriggeringObj.GetComponent<CharacterAnimBase>();
		if (charAnim)
		{
			// These are reassigned every stay frame, so a character inside overlapping cover
			// triggers ends up with the last one reported.
			charAnim.WindCoverPosition = m_coverPosition;
			charAnim.InWindCoverTrigger = true;
		}
	}

	protected override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit(other);
		
		if (m_skippedActor)
		{
			return;
		}
		
		// Exit clears the cover state outright, without checking other cover triggers the
		// character may still be in.
		CharacterAnimBase charAnim = m_currentTriggeringObj.GetComponent<CharacterAnimBase>();
		if (charAnim)
		{
			charAnim.WindCoverPosition = null;
			charAnim.InWindCoverTrigger = false;
		}
	}
}
