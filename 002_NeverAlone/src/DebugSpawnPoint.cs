using UnityEngine;

/// <summary>
/// A place to spawn at while testing, tied to the checkpoint whose level state applies there. The
/// checkpoint is remembered by UUID, so after a respawn replaced it with a restored copy,
/// UpdateReferences finds the copy.
/// </summary>
public class DebugSpawnPoint : MonoBehaviour
{
	public Checkpoint m_checkpoint;

	private string m_checkpointUUID;

	void Start()
	{
		if (m_checkpoint == null)
		{
			return;
		}
		UniqueObject uo = m_checkpoint.GetComponent<UniqueObject>();
		if (uo != null)
		{
			m_checkpointUUID = uo.UUID;
		}
	}

	public void UpdateReferences()
	{
		GameObject go = RestoreSupport.GetUniqueGameObject(m_checkpointUUID);
		if (go != null)
		{
			m_checkpoint = go.GetComponent<Checkpoint>();
		}
	}
}
