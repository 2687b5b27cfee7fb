/*
 * Ends the game through the game state manager as soon as any non-skipped actor enters.
 */
using UnityEngine;

public class EndOfLevelTrigger : TriggerBase 
{
    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

        if (m_skippedActor)
        {
            return;
        }

        GamestateManager.Instance.EndGame();
    }
}
