using UnityEngine;

/// <summary>
/// A zone's clock. The time of day runs from 0 to 24 hours; with m_autoTimePassage a full day
/// takes m_dayLength seconds. Setting the time directly raises a Reset event, so followers snap
/// to it. Time-of-day effects can be suspended.
/// </summary>
public class EnvironmentManager : MonoBehaviour
{
	public delegate void TimeOfDayEventHandler(TimeOfDayEventArgs args);

	public bool m_autoTimePassage = true;
	/// <summary>
	/// Hours, from 0 to 24.
	/// </summary>
	public float m_timeOfDay = 12.0f;
	/// <summary>
	/// Real seconds for 24 hours.
	/// </summary>
	public float m_dayLength = 600.0f;
	public float m_sunrise = 6.0f;
	public float m_sunset = 18.0f;

	public TimeOfDayEventHandler TimeOfDayEventOccurred;

	private int m_day;
	private bool m_suspendTimeOfDayEffects;

	public bool SuspendTimeOfDayEffects
	{
		get { return m_suspendTimeOfDayEffects; }
		set { m_suspendTimeOfDayEffects = value; }
	}

	public bool IsDayTime
	{
		get { return m_timeOfDay >= m_sunrise && m_timeOfDay < m_sunset; }
	}

	public float GetTimeOfDay()
	{
		return m_timeOfDay;
	}

	/// <summary>
	/// Jumps to the given hour of the given day (a count of days passed).
	/// </summary>
	public void SetTimeOfDay(float hours, int day)
	{
		m_timeOfDay = Mathf.Repeat(hours, 24.0f);
		m_day = day;
		if (TimeOfDayEventOccurred != null)
		{
			TimeOfDayEventOccurred(new TimeOfDayEventArgs(TimeOfDayEventType.Reset));
		}
	}

	/// <summary>
	/// Once the zone's objects are awake, the ones that follow its time (IEnvironmentTimeSupport)
	/// hear that the zone has loaded, so they snap to the time of day and follow its events.
	/// </summary>
	void Start()
	{
		Zone zone = GetComponentInParent<Zone>();
		ZoneEventArgs args = new ZoneEventArgs(true, (zone != null) ? zone.ZoneID : -1);
		foreach (Object obj in FindObjectsOfType(typeof(MonoBehaviour)))
		{
			IEnvironmentTimeSupport follower = obj as IEnvironmentTimeSupport;
			if (follower != null)
			{
				follower.HandleZoneEvent(args);
			}
		}
	}

	void Update()
	{
		if (!m_autoTimePassage || m_dayLength <= 0.0f)
		{
			return;
		}
		m_timeOfDay += 24.0f * Time.deltaTime / m_dayLength;
		if (m_timeOfDay >= 24.0f)
		{
			m_timeOfDay -= 24.0f;
			m_day++;
		}
	}
}
