/*
 * Maps m_Percentage in [0,1] through m_SliderCurve and pushes the result to every non-null
 * Morpher, but only on frames where the percentage changed. With m_startAutomatically set,
 * enabling starts a timer that ramps the percentage from 0 to 1 over m_automaticTime.
 */
using UnityEngine;
using System.Collections.Generic; //Required for Lists

public class MorphGroup : MonoBehaviour 
{
	/// <summary>
	/// -1 lies outside the clamped range, so the first Update always pushes a value.
	/// </summary>
	private float m_PrevPercentage = -1.0f;

	public AnimationCurve m_SliderCurve;
	public float m_Percentage;
	public List<Morpher> m_Sliders = new List<Morpher>();

	public bool m_startAutomatically;
	public float m_automaticTime = 1.0f;
	Timer m_timer = new Timer();

	void Update () 
	{
		// A zero automatic time skips the ramp, which avoids dividing by zero below.
		if (m_timer.IsTiming() && !Mathf.Approximately(m_automaticTime, 0.0f))
		{
			if (m_timer.HasElapsed(m_automaticTime))
			{
				m_timer.StopTiming();
				m_Percentage = 1.0f;
			}
			else
				m_Percentage = Mathf.Clamp(m_timer.GetElapsed() / m_automaticTime, 0.0f, 1.0f);
		}

		if (Mathf.Approximately( m_Percentage, m_PrevPercentage ))
			return;

		m_Percentage = Mathf.Clamp( m_Percentage, 0.0f, 1.0f );

		float act = m_SliderCurve.Evaluate( m_Percentage );

		foreach( Morpher Sl in m_Sliders )
		{
			if( Sl )
				Sl.SetSliderValue( act );
		}

		m_PrevPercentage = m_Percentage;
	}

	public void SetValue( float value )
	{
		m_Percentage = Mathf.Clamp( value, 0.0f, 1.0f );
	}
	
	public float GetValue()
	{
		return m_Percentage;
	}

	void OnEnable()
	{
		if (m_startAutomatically)
			m_timer.StartTiming();
	}
}
