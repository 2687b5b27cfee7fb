using UnityEngine;

public class Framework
{
	/// <summary>
	/// The joystick, 1 to 4, whose button range holds the key code, e.g. Joystick2Button5 gives 2.
	/// Any other key code, the any-joystick buttons included, gives -1.
	/// </summary>
	public static int GetJoystickFromKeyCode(KeyCode code)
	{
		if (code < KeyCode.Joystick1Button0 || code > KeyCode.Joystick4Button19)
		{
			return -1;
		}
		return ((int)code - (int)KeyCode.Joystick1Button0) / 20 + 1;
	}
}
