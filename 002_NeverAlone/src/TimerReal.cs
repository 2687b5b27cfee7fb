/*
 * Timer that counts real seconds since startup, unaffected by Time.timeScale.
 */
using UnityEngine;

public class TimerReal : Timer
{
	public override float GetTime()
	{
	    return Time.realtimeSinceStartup;
	}
}
