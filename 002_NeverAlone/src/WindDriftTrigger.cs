/*
 * Registers itself as a character's active wind drift trigger for every frame the character stays
 * inside, and clears the registration on exit.
 */
using UnityEngine;

public class WindDriftTrigger : TriggerBase
{
	public float m_mitigationFactor;

	void Reset()
	{  // default values
		m_shape = TriggerShape.Box;
		m_triggerColor = new Color(0.15f, 0.15f, 0.45f, 0.4f);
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
			// Only one drift trigger is held per character, and a later stay from another trigger
			// replaces it.
			charAnim.ActiveWindDriftTrigger = this;
		}
	}

	protected override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit(other);

		if (m_skippedActor)
		{
			return;
		}

		CharacterAnimBase charAnim = m_currentTriggeringObj.GetComponent<CharacterAnimBase>();
		if (charAnim)
		{
			charAnim.ActiveWindDriftTrigger = null;
		}
	}
}
