/*
 * Parses an incoming JSON string, rejects it if its version differs from Version, and reads its
 * Command field; every path returns false.
 */
using UnityEngine;
using System.Text;

public class RemoteConsoleSystem
{
	public static int	Version = 1;
	static bool HandleMessage(string msg)
	{
		JSONObject json = new JSONObject(msg);
		int msgversion = JSONUtil.GetInt(json, "version", 0);
		if( msgversion != Version)
			return false;
		
		string type = JSONUtil.GetString( json, "Command", "");
		return false;
	}
}
