using UnityEngine;

/// <summary>
/// Gives an object a UUID that saves and checkpoints use to find it again. The UUID is serialized,
/// so copies made by Instantiate (backups and respawned objects) share it; GenerateUUID only fills
/// it when it is empty.
/// </summary>
public class UniqueObject : MonoBehaviour
{
	[SerializeField]
	private string m_uuid;
	/// <summary>
	/// True on a backup copy that RestoreSupport keeps to respawn from, which must not be mapped.
	/// </summary>
	[SerializeField]
	private bool m_isOriginalReference = false;
	/// <summary>
	/// Destroyed when the player respawns at a later checkpoint, instead of being restored.
	/// </summary>
	[SerializeField]
	private bool m_deleteOnRespawn = false;

	private bool m_isDeleting = false;

	public string UUID
	{
		get { return m_uuid; }
	}

	public void GenerateUUID()
	{
		if (string.IsNullOrEmpty(m_uuid))
		{
			m_uuid = System.Guid.NewGuid().ToString();
		}
	}

	public bool IsOriginalReference
	{
		get { return m_isOriginalReference; }
		set { m_isOriginalReference = value; }
	}

	/// <summary>
	/// Set while the object is being destroyed, so it is no longer mapped by UUID.
	/// </summary>
	public bool IsDeleting
	{
		get { return m_isDeleting; }
		set { m_isDeleting = value; }
	}

	public bool DeleteOnRespawn
	{
		get { return m_deleteOnRespawn; }
		set { m_deleteOnRespawn = value; }
	}
}
