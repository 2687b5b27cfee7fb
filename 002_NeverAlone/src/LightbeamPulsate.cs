/*
 * Pulses the _Tweak and _Width floats on each child renderer's material between their min and max
 * values, reversing direction after each ramp of m_speed timer units.
 */
using UnityEngine;

public class LightbeamPulsate : MonoBehaviour {

	Timer m_timer;
	public float m_minWidth = 2.0f;
	public float m_maxWidth = 7.0f;
	public float m_minTweak = 3.0f;
	public float m_maxTweak = 12.0f;
	public float m_speed = 1.0f;
	
	bool m_increasing = true;

	// Use this for initialization
	void Start () 
	{
		m_timer = new Timer();
		m_timer.StartTiming();
	}
	
	// Update is called once per frame
	void Update () 
	{
		foreach(Transform child in this.transform)
		{
			float elapsed = m_timer.GetElapsed() / m_speed;
			
			// On reaching 1 the direction flips and the timer restarts; Lerp clamps this frame's t
			// of 1 or more to the end value.
			if(elapsed >= 1.0f)
			{
				m_increasing = !m_increasing;
				m_timer.StartTiming();
			}
		
			float tweak = 0.0f;
			float width = 0.0f;
			if(m_increasing)
			{
				tweak = Mathf.Lerp(m_minTweak, m_maxTweak, elapsed);
				width = Mathf.Lerp(m_minWidth, m_maxWidth, elapsed);
			}
			else
			{
				tweak = Mathf.Lerp(m_maxTweak, m_minTweak, elapsed);
				width = Mathf.Lerp(m_maxWidth, m_minWidth, elapsed);
			}
			
			child.GetComponent<Renderer>().material.SetFloat("_Tweak", tweak);
			child.GetComponent<Renderer>().material.SetFloat("_Width", width);
		}
	}
}
