/*
 * While an AI-controlled partner stays inside, sends it to the safe spot when the watched threat
 * AI is at the configured threat level, and takes it out of danger avoidance otherwise. The check
 * runs on every stay callback, so the partner follows threat level changes while it remains
 * inside. If the partner is under player control, it is only taken out of avoidance.
 */
using UnityEngine;

public class DangerTrigger : TriggerBase
{
    [SerializeField]
    private Transform m_safeSpot = null;

    [SerializeField]
    private BaseAI m_threatAI = null;

    [SerializeField]
    private int m_threatLevel = 0;

    public override void SetupNewTrigger()
    {
        base.SetupNewTrigger();

        // New triggers get a child Safety object at their own origin, which serves as the default
        // safe spot.
        GameObject safeObject = new GameObject("Safety");
        safeObject.transform.parent = transform;
        safeObject.transform.localPosition = Vector3.zero;
        m_safeSpot = safeObject.transform;
    }

    void Reset()
    {
        m_shape = TriggerBase.TriggerShape.Box;
        m_triggerColor = new Color(0.85f, 0.1f, 0.25f, 0.4f);
    }

    override protected void OnTriggerStay(Collider other)
    {
        base.OnTriggerStay(other);

        if (m_skippedActor)
        {
            return;
        }

        PartnerAI partnerAI = m_currentTriggeringObj.GetComponent<PartnerAI>();
        if (partnerAI != null)
        {
            if (partnerAI.AIEnabled)
            {
                // With no threat AI assigned this stays false, so the partner can only be taken
                // out of danger avoidance here, never sent into it.
                bool isOnThreatLevel = false;
                if (m_threatAI != null)
                {
                    isOnThreatLevel = (m_threatAI.ThreatLevel == m_threatLevel);
                }

                if (isOnThreatLevel)
                {
                    partnerAI.SafetySpot = m_safeSpot;
                    partnerAI.GotoDangerAvoidanceState();
                }
                else
                {
					// Exit is called only if the partner is actually in the avoidance state.
					if ( partnerAI.IsInDangerAvoidanceState() )
					{
                    	partnerAI.ExitDangerAvoidanceState();
					}
                }
            }
			else
			{
				// If we leave the to the player, but still in the trigger, make sure we leave the danger area!
				if ( partnerAI.IsInDangerAvoidanceState() )
				{
					partnerAI.ExitDangerAvoidanceState();
				}
			}
        }
    }
}
