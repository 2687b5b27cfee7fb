using UnityEngine;

public class TimerFixed : Timer 
{
	// Use fixed time for consistency across machines
	public override float GetTime()
	{
	    // Advances in fixed physics steps, so results do not depend on frame rate.
	    return Time.fixedTime;
	}
}
