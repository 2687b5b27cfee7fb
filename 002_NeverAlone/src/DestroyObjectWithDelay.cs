/*
 * Destroys its game object once the Timer started in Awake reports m_delay elapsed, checked every
 * Update.
 */
using UnityEngine;

public class DestroyObjectWithDelay : MonoBehaviour 
{
	public float m_delay = 1.0f;

	private Timer m_timer = new Timer();
	
	void Awake()
	{
		m_timer.StartTiming();
	}
	
	void Update()
	{
		if( m_timer.IsRunElapsed( m_delay ) )
		{
			Destroy( gameObject );
		}
	}
}
