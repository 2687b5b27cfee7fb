using UnityEngine;

public class FollowDistanceTrigger : DirectionalTrigger 
{
	// Defines the max distance the partner should try to follow if it's moving
	public float m_followDistance = 1.0f;
	
	// Defines the max distance the partner should try to follow if idle
    public float m_followIdleDistance = 1.0f;

    private void Reset()
    {
        m_shape = TriggerBase.TriggerShape.Box;
        m_triggerColor = new Color(0.65f, 0.3f, 0.1f, 0.4f);
    }

    override protected void OnTriggerEnter( Collider other)
    {
        base.OnTriggerEnter(other);

        if (m_skippedActor)
        {
            return;
		}

		// Set the Partner's follow distances
        PartnerAI partner = m_currentTriggeringObj.GetComponent<PartnerAI>();
        CharacterAnimBase animCtrl = m_currentTriggeringObj.GetComponent<CharacterAnimBase>();
		// Distances change only for an AI-driven partner moving in the required direction. A
		// player-controlled partner keeps its current distances.
		if (partner != null && animCtrl != null && animCtrl.InputProxy.IsAI() && CheckDirection()) //Last check ensures player control in AI pack
        {
            partner.SetTrailDistance(m_followDistance);
            partner.SetTrailIdleDistance(m_followIdleDistance);
        }
	}
}
