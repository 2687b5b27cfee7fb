using UnityEngine;

///<summary>Saves the object's initial position and rotation and reverts
///them back on command</summary>
public class QuickFix : MonoBehaviour
{
	// Add ID per object that needs fix to run it independently (unique)
	[SerializeField]
	private int m_ID = -1;
	public int ID { get { return m_ID; } }

	private Quaternion 	m_initialQuat;
	private Vector3 	m_initialPosition;

	/// <summary>
	/// Captured in Awake so FixIt restores the world-space pose from load time, before any Start
	/// runs.
	/// </summary>
	private void Awake()
	{
		m_initialQuat 		= transform.rotation;
		m_initialPosition 	= transform.position;
	}

	public void FixIt()
	{
		transform.rotation 	= m_initialQuat;
		transform.position 	= m_initialPosition;
	}
}
