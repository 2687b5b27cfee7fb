/*
 * An interaction trigger that can be attached to a companion. It turns the companion's AI off on
 * entry when m_disableAI is set, and turns it back on at exit whether or not that flag is set.
 * Skipped actors and colliders with no triggering object are ignored in both cases.
 */
using UnityEngine;

public class CompanionInteractionTrigger : InteractionTrigger 
{
    public bool m_disableAI = false;

    public void setNewCompanion(GameObject companion)
    {
        // Parenting first and then zeroing localPosition places the trigger exactly at the
        // companion's origin.
        transform.parent = companion.transform;
        transform.localPosition = Vector3.zero;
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

        if (m_disableAI)
        {
            CompanionAI ai = PlayerManager.GetComponent<CompanionAI>(ActorType.Companion);
            if ( ai != null )
            {
                ai.AIEnabled = false;
            }
        }
	}

    override protected void OnTriggerExit( Collider other)
    {
        base.OnTriggerExit(other);

        if (m_skippedActor)
        {
            return;
		}

        if ( !m_currentTriggeringObj )
        {
            return;
        }

        CompanionAI ai = PlayerManager.GetComponent<CompanionAI>(ActorType.Companion);
        if ( ai != null )
        {
            ai.AIEnabled = true;
        }
	}
}
