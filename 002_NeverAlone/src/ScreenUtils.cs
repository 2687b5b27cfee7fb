using UnityEngine;

public class ScreenUtils
{
	// Return the safe zone (http://en.wikipedia.org/wiki/Action_safe_and_title_safe)
	// This is a rectangle within the game view that should not be overlapped by
	// any GUI. This adjustment is for TVs that overscan by 10%.
	public static Rect SafeZone
	{
		get
		{
			// Keeps the middle 90%. On 1920x1080: x=96, y=54, size 1728x972.
			float sz = 0.9f;
			float x = Screen.width*(1.0f-sz)*0.5f;
			float y = Screen.height*(1.0f-sz)*0.5f;
			float width = Screen.width - (x*2);
			float height = Screen.height - (y*2);
			return new Rect(x, y, width, height);
		}
	}
}
