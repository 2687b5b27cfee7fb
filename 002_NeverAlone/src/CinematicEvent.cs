using UnityEngine;

/// <summary>
/// A timeline event that names a cinematic parameter; firing it reports that name.
/// </summary>
[System.Serializable]
public class CinematicEvent : TimelineEvent
{
	[SerializeField]
	protected string m_parameterName = string.Empty;

	public string ParameterName
	{
		get { return m_parameterName; }
		set { m_parameterName = value; }
	}
}
