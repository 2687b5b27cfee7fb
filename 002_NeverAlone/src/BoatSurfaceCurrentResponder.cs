using UnityEngine;

/// <summary>
/// Lets a boat drift with the surface current it floats in: it moves along X at the current's
/// speed and reports that speed to the boat.
/// </summary>
public class BoatSurfaceCurrentResponder : MonoBehaviour, ISurfaceCurrentResponder
{
	private float m_currentSpeed;

	/// <summary>
	/// Size of the current's speed; zero outside any current.
	/// </summary>
	public float CurrentSpeed
	{
		get { return Mathf.Abs(m_currentSpeed); }
	}

	public void ApplyCurrent(float speed)
	{
		m_currentSpeed = speed;
	}

	void Update()
	{
		transform.position += Vector3.right * m_currentSpeed * Time.deltaTime;
	}
}
