using UnityEngine;

/// <summary>
/// A timeline of cinematic events. With a callback parameter it waits: its events fire only after
/// the timeline object is notified of that parameter, which also restarts it from that moment.
/// </summary>
[System.Serializable]
public class CinematicTimeline : Timeline<CinematicEvent>
{
	[SerializeField]
	protected string m_callbackParameter = string.Empty;

	public string CallbackParameter
	{
		get { return m_callbackParameter; }
		set { m_callbackParameter = value; }
	}

	public bool WasNotified { get; set; }

	/// <summary>
	/// The callback parameter and the events' parameter names follow a renamed parameter.
	/// </summary>
	public void OnParameterRename(string oldName, string newName)
	{
		if (m_callbackParameter == oldName)
		{
			m_callbackParameter = newName;
		}
		foreach (CinematicEvent e in m_eventList)
		{
			if (e.ParameterName == oldName)
			{
				e.ParameterName = newName;
			}
		}
	}

	public override bool RenderDuringPlayback
	{
		get { return string.IsNullOrEmpty(m_callbackParameter) || WasNotified; }
	}
}
