using UnityEngine;

/// <summary>
/// m_time of -1 means stopped. m_pauseTime of 0 means not paused.
/// </summary>
public class Timer
{
	// float holding the start time of the timer
	private float	m_time;

	// float holding the time the timer was paused (0 if not paused)
	private float	m_pauseTime;
	
	// Timer's properties - mostly to be used with IsRunElapsed/IsRunNotElapsed
	public float   Epsilon { get; set; }

	// Constructor
	public Timer()
	{
		// Initialise start time to -1, indicating that the timer isn't currently timing
		m_time = -1f;

		// Initialise pause time to 0, indicating the timer isn't paused
		m_pauseTime = 0f;
		Epsilon = 0.0f;
	}

	// Functions

	public void StartTiming()
	{
		m_time = GetTime();
		m_pauseTime = 0;
	}
	
	public void StartTimingOffset(float f)
	{
		// A positive offset puts the start in the future. With offset 2, elapsed reads -2 at
		// first.
		m_time = GetTime() + f;
		m_pauseTime = 0;
	}

	public void StopTiming()
	{
		m_time = -1f;
		m_pauseTime = 0;
	}

	public virtual float GetTime()
	{
	    return Time.time;
	}

	public void Pause()
	{
		m_pauseTime = GetTime();
	}

	public void Resume()
	{
		// if we're paused, add the last paused delta to the start time
		if (m_pauseTime > 0)
		{
			// Shifts the start by the paused span. Start 4, paused at 10, resumed at 13: start
			// becomes 7 and elapsed continues from 6.
			m_time = m_time + (GetTime() - m_pauseTime);
			m_pauseTime = 0;
		}
	}

	public float GetElapsed()
	{
		// While paused, elapsed stays frozen at the pause moment.
		if (m_pauseTime == 0)
			return GetTime() - m_time;

		return m_pauseTime - m_time;
	}

	public void SetElapsed(float t)
	{
		m_time = GetTime() - t;
		// Clamped so it never reads as stopped. At time 3, SetElapsed(5) yields elapsed 3.
		if (m_time < 0)
			m_time = 0;
	}

	public bool IsPaused()
	{
		return m_pauseTime != 0;
	}

	public bool IsTiming()
	{
		// A paused or stopped timer is not timing, so IsRunElapsed and IsRunNotElapsed both return
		// false.
		return ((m_time >= 0) && (m_pauseTime == 0));
	}

	public bool HasElapsed(float fPeriod)
	{
		float fElapsed = GetElapsed();
		// Epsilon lets a period count as elapsed slightly early.
		return fElapsed >= (fPeriod - Epsilon);
	}

	public bool IsRunElapsed(float fPeriod)
	{
		return(IsTiming() && HasElapsed(fPeriod));
	}

	public bool IsRunNotElapsed(float fPeriod)
	{
		return(IsTiming() && !HasElapsed(fPeriod));
	}

	public void AddPeriod(float fPeriod)
	{
		// Moves the start later, so elapsed shrinks by fPeriod.
		m_time+= fPeriod;
	}
	
	/// <summary>Calculate how much of the timer has elapsed as a percentage (from 0-1), and of the given duration</summary>
	public float GetElapsedPercentage(float duration)
	{
		// Not clamped; goes past 1 once duration is exceeded.
		return (duration > 0.0f) ? this.GetElapsed() / duration : 0.0f;
	}
}
