using UnityEngine;

/// <summary>
/// Fires its checkpoint when an accepted actor enters.
/// </summary>
public class CheckpointTrigger : TriggerBase
{
	public Checkpoint m_checkpoint;

	protected override void Start()
	{
		base.Start();
		if (m_checkpoint == null)
		{
			m_checkpoint = GetComponent<Checkpoint>();
		}
	}

	protected override void OnTriggerEnter(Collider other)
	{
		base.OnTriggerEnter(other);
		if (m_skippedActor || m_checkpoint == null)
		{
			return;
		}
		m_checkpoint.DoCheckpoint(m_currentTriggeringObj.gameObject);
	}
}
