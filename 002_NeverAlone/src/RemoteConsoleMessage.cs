/*
 * Base class for remote console messages that wraps a JSON object. Outgoing messages are stamped
 * with a version field, and incoming ones parse the given string. The query methods here return
 * only false or an empty string.
 */
using UnityEngine;

public class RemoteConsoleMessage
{
	protected JSONObject m_content;
	
	// outgoing constructor
	public RemoteConsoleMessage()
	{
		m_content = new JSONObject();
		m_content.AddField("version", RemoteConsoleSystem.Version);
	}
	
	// incoming constructor
	public RemoteConsoleMessage(string content)
	{
		m_content = new JSONObject(content);
	}
	
	public virtual bool IsOfType(string _type)
	{
		return false;
	}
	
	public bool HasValue(string key)
	{
		return false;
	}
	
	public string GetString()
	{
		return string.Empty;
	}
}
