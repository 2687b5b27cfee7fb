/*
 * A time-scale message tagged with the command "TSC". Outgoing instances add this tag alongside
 * the base version field, and IsOfType returns true only for that tag, falling back to the base,
 * which returns false.
 */
using UnityEngine;

public class TimescaleRemoteConsoleMessage : RemoteConsoleMessage
{
	static string	c_type = "TSC";
	
	//outgoing
	public TimescaleRemoteConsoleMessage()
	{
		m_content.AddField("Command", c_type);
	}

	// incoming
	public override bool IsOfType(string _type)
	{
		if(c_type.CompareTo(_type) == 0)
			return true;
		
		return base.IsOfType(_type);
	}
}
