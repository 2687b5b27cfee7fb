/*
 * Adds no behaviour to the base trigger: entry returns after its skip and null checks, and Start
 * only calls the base.
 */
using UnityEngine;

public class EnvironmentTrigger : TriggerBase
{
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
    }

    override protected void Start()
    {
        base.Start();
    }
}
