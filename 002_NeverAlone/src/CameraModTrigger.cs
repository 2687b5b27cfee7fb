/*
 * While the configured target transform stays inside this trigger, it pushes look-ahead,
 * look-height and lerp values into the SplineCamera on the configured camera during each physics
 * step.
 */
using UnityEngine;

public class CameraModTrigger : MonoBehaviour 
{
	[SerializeField] Transform m_targetCamera;
	[SerializeField] Transform m_triggerTarget;
	
	[SerializeField] float m_lookAheadPercentage;
	[SerializeField] float m_lookHeightPercentage;
	[SerializeField] float m_Lerp = 1.0f;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnTriggerStay(Collider other)
	{
		if (!m_triggerTarget)
		{
			return;
		}
		
		if (!m_targetCamera)
		{
			return;
		}
		
		// Compares transforms, so only a collider on the target transform itself matches, and a
		// collider on one of its children does not.
		if (m_triggerTarget != other.transform)
		{
			return;
		}
		
		SplineCamera splineCam = m_targetCamera.GetComponent<SplineCamera>();
		
		if ((bool) splineCam)
		{
			splineCam.ApplyMods(m_lookAheadPercentage, m_lookHeightPercentage, m_Lerp);
		}
	}
}
