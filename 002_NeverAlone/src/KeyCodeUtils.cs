using System;
using System.Text;
using UnityEngine;

public class KeyCodeUtils
{
	/// <summary>
	/// Reads a key name as KeyCode.ToString() writes it, in any case ("space" gives Space). An
	/// unknown name, or a number, gives None.
	/// </summary>
	public static KeyCode ConvertStringToKeyCode(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return KeyCode.None;
		}

		string trimmed = name.Trim();
		if (trimmed.Length == 0 || !char.IsLetter(trimmed[0]))
		{
			return KeyCode.None;
		}

		KeyCode code;
		if (Enum.TryParse(trimmed, true, out code) && Enum.IsDefined(typeof(KeyCode), code))
		{
			return code;
		}
		return KeyCode.None;
	}

	/// <summary>
	/// The name a player reads for a key: "7" for Alpha7, "Num 7" for Keypad7, "Up" for UpArrow,
	/// "Enter" for Return, "Left Mouse" for Mouse0, and otherwise the name split into words
	/// ("Left Shift"). Text for the on-screen prompts (forScript) is in capitals. None gives an
	/// empty string.
	/// </summary>
	public static string GetKeyFriendlyName(KeyCode code, bool forScript)
	{
		string name;
		if (code == KeyCode.None)
		{
			name = string.Empty;
		}
		else if (code >= KeyCode.Alpha0 && code <= KeyCode.Alpha9)
		{
			name = ((int)(code - KeyCode.Alpha0)).ToString();
		}
		else if (code >= KeyCode.Keypad0 && code <= KeyCode.Keypad9)
		{
			name = "Num " + (int)(code - KeyCode.Keypad0);
		}
		else
		{
			switch (code)
			{
			case KeyCode.UpArrow:		name = "Up"; break;
			case KeyCode.DownArrow:		name = "Down"; break;
			case KeyCode.LeftArrow:		name = "Left"; break;
			case KeyCode.RightArrow:	name = "Right"; break;
			case KeyCode.Return:		name = "Enter"; break;
			case KeyCode.Mouse0:		name = "Left Mouse"; break;
			case KeyCode.Mouse1:		name = "Right Mouse"; break;
			case KeyCode.Mouse2:		name = "Middle Mouse"; break;
			default:					name = SplitWords(code.ToString()); break;
			}
		}

		return forScript ? name.ToUpperInvariant() : name;
	}

	/// <summary>
	/// "LeftShift" gives "Left Shift" and "JoystickButton10" gives "Joystick Button 10"; "F1" stays
	/// whole.
	/// </summary>
	private static string SplitWords(string name)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < name.Length; i++)
		{
			char c = name[i];
			if (i > 0)
			{
				char prev = name[i - 1];
				bool upper = char.IsUpper(c) && !char.IsUpper(prev);
				bool digit = char.IsDigit(c) && char.IsLower(prev);
				if (upper || digit)
				{
					sb.Append(' ');
				}
			}
			sb.Append(c);
		}
		return sb.ToString();
	}
}
