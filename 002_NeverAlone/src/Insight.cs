using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cultural insight video being shown in a VideoPlayback, and the insight data: the list read
/// once from FilePaths.InsightPath (JSON entries with ID, TITLE, THUMBNAIL, VIDEO and DURATION in
/// seconds) and the record of one insight the player unlocked. The video plays for the entry's
/// duration in real time; at its end the playback shows its close control and
/// MovieCloseOccurred fires.
/// </summary>
public class Insight : MonoBehaviour
{
	public class InsightEntry
	{
		public string m_id;
		/// <summary>
		/// The localization key of the title.
		/// </summary>
		public string m_title;
		public string m_thumbnail;
		public string m_videoPath;
		public float m_duration;
	}

	public class UnlockedInsight
	{
		public string m_id;
		/// <summary>
		/// When it was unlocked, as the save stores it (a Windows file time).
		/// </summary>
		public long m_unlockedOn;
		/// <summary>
		/// How much of its video was watched, from 0 to 1.
		/// </summary>
		public float m_amountViewed;
	}

	public delegate void MovieClosedHandler(Insight insight);

	public event MovieClosedHandler MovieCloseOccurred;

	public string m_videoFolder;
	public string m_videoFile;
	public Color m_background;
	public string m_movieTexture;
	public InsightEntry m_insight;

	private static List<InsightEntry> s_insights = null;

	private VideoPlayback m_playback = null;
	private Timer m_timer = new TimerReal();
	private float m_watched = 0.0f;

	/// <summary>
	/// Read on first use; empty when the file is missing.
	/// </summary>
	public static List<InsightEntry> Insights
	{
		get
		{
			if (s_insights == null)
			{
				LoadInsightList();
			}
			return s_insights;
		}
	}

	/// <summary>
	/// Reads the list again from the file.
	/// </summary>
	public static void LoadInsightList()
	{
		List<InsightEntry> insights = new List<InsightEntry>();
		JSONFile file = new JSONFile();
		file.Load(FilePaths.InsightPath, null, delegate(JSONObject obj)
		{
			InsightEntry entry = new InsightEntry();
			entry.m_id = JSONUtil.GetString(obj, "ID", string.Empty);
			entry.m_title = JSONUtil.GetString(obj, "TITLE", string.Empty);
			entry.m_thumbnail = JSONUtil.GetString(obj, "THUMBNAIL", string.Empty);
			entry.m_videoPath = JSONUtil.GetString(obj, "VIDEO", string.Empty);
			entry.m_duration = JSONUtil.GetFloat(obj, "DURATION", 0.0f);
			insights.Add(entry);
		});
		s_insights = insights;
	}

	/// <summary>
	/// True from StartMovie until the video ends or is stopped.
	/// </summary>
	public bool IsShowing
	{
		get { return m_timer.IsTiming(); }
	}

	public void StartMovie(VideoPlayback playback)
	{
		m_playback = playback;
		m_watched = 0.0f;
		m_playback.Play();
		m_timer.StartTiming();
	}

	public void StopMovie()
	{
		if (m_timer.IsTiming())
		{
			m_watched = Watched();
			m_timer.StopTiming();
		}
	}

	/// <summary>
	/// The share of the video watched so far, from 0 to 1.
	/// </summary>
	public float AmountViewed()
	{
		return m_timer.IsTiming() ? Watched() : m_watched;
	}

	void Update()
	{
		if (!m_timer.IsTiming() || Watched() < 1.0f)
		{
			return;
		}

		StopMovie();
		m_playback.MovieComplete();
		if (MovieCloseOccurred != null)
		{
			MovieCloseOccurred(this);
		}
	}

	private float Watched()
	{
		float duration = m_insight != null ? m_insight.m_duration : 0.0f;
		return duration > 0.0f ? Mathf.Clamp01(m_timer.GetElapsed() / duration) : 1.0f;
	}
}
