using UnityEngine;

/// <summary>
/// Either follows a subject with smoothed offsets or copies a locked transform. With
/// CalculateValuesOnly set, it only publishes the values.
/// </summary>
public class LockedCamera : MonoBehaviour
{
	// Target to lookat for our calculations. This will be used for FOV
	// and other calculations if CalculateValuesOnly is false.
	GameObject m_theSubject;
	
	// If values only...don't actually set transform.position and localrotation.
	public bool CalculateValuesOnly { get; set; }

	// RealtimeFlair requires PositionLock + RotationLock.
	public Vector3 PositionLock { get; set; }
	public Vector3 LookatLock { get; set; }
	public Quaternion RotationLock { get; set; }
	
	// Offsets.
	public Vector3 OffsetPosition { get; set; }
	public Vector3 OffsetLookat { get; set; }
	
	public float FovLocked { get; set; }
	
	public float ApertureLocked { get; set; }
	
	public float FocalSizeLocked { get; set; }
	
	public bool IsLocked { get; set; } 
	
	Vector3 m_prevLookat;
	Vector3 m_prevPosition;
	public float m_lerpSpeed = 3f;
	
	void Update()
	{
		if(m_theSubject != null)
		{
			Vector3 idealLookat = m_theSubject.transform.position + OffsetLookat;
			Vector3 idealPosition = idealLookat + OffsetPosition;
			
			// Vector3.zero marks "no previous value", so a genuine world-origin position is also
			// treated as unset.
			if(m_prevLookat == Vector3.zero)
				m_prevLookat = idealLookat;
			
			if(m_prevPosition == Vector3.zero)
				m_prevPosition = idealPosition;
			
			// Lerp by deltaTime times speed gives frame-rate-dependent exponential smoothing. At
			// 60 fps with speed 3, each frame closes 5% of the gap.
			LookatLock = Vector3.Lerp(m_prevLookat, idealLookat, Time.deltaTime * m_lerpSpeed);
			PositionLock = Vector3.Lerp(m_prevPosition, idealPosition, Time.deltaTime * m_lerpSpeed);
			
			if(!CalculateValuesOnly)
			{
				// Set actualgameplay camera transforms.
				transform.position = PositionLock;
				transform.LookAt(LookatLock);
				// RotationLock follows the transform when the transform is actually driven.
				RotationLock = transform.localRotation;
			}
			else
			{
				RotationLock = Quaternion.LookRotation(LookatLock - PositionLock);
			}
			
			m_prevLookat = LookatLock;
			m_prevPosition = PositionLock;
		}
		else if(m_lockedToTransform != null)
		{
			PositionLock = m_lockedToTransform.position;
			RotationLock = m_lockedToTransform.rotation;
			
			if(!CalculateValuesOnly)
			{
				// Set actual gameplay camera transforms.
				transform.position = PositionLock;
				transform.rotation = RotationLock;
			}
		}
	}

	public GameObject LockTarget
	{
		get { return m_theSubject; }
		// Setting a subject seeds the smoothing from the current camera, so the camera does not
		// snap.
		set
		{
			m_theSubject = value;
			
			if(m_theSubject != null)
				m_prevLookat = m_theSubject.transform.position;
			
			m_prevPosition = transform.position;
			// With a null subject, this uses the stale previous look-at.
			RotationLock = Quaternion.LookRotation(m_prevLookat - m_prevPosition);
		}
	}

	public Transform m_lockedToTransform;
	public Transform LockCamera { set { m_lockedToTransform = value; } }

	public void Reset()
	{
		// After Reset the camera only calculates values until a caller clears the flag.
		CalculateValuesOnly = true;
		m_theSubject = null;
		LockCamera = null;
		OffsetLookat = Vector3.zero;
		OffsetPosition = Vector3.zero;
	}
}
