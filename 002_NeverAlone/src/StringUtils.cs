using System.Globalization;
using System.Text;

/// <summary>
/// Text conversions used by the data loaders and the profile files. Numbers are read in the
/// invariant culture, as the data files write them.
/// </summary>
public static class StringUtils
{
	public static int StringToInteger(string s)
	{
		return StringToInteger(s, 0);
	}

	/// <summary>
	/// Returns def when the text is missing or is not a whole number.
	/// </summary>
	public static int StringToInteger(string s, int def)
	{
		int value;
		if (s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return def;
	}

	public static float StringToFloat(string s)
	{
		float value;
		if (s != null && float.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return 0.0f;
	}

	/// <summary>
	/// Accepts true/false in any case and whole numbers (non-zero is true); anything else gives def.
	/// </summary>
	public static bool StringToBool(string s, bool def)
	{
		if (s == null)
		{
			return def;
		}

		bool value;
		if (bool.TryParse(s.Trim(), out value))
		{
			return value;
		}

		int number;
		if (int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
		{
			return number != 0;
		}
		return def;
	}

	public static byte[] StringToASCIIBytes(string s)
	{
		return Encoding.ASCII.GetBytes(s);
	}

	/// <summary>
	/// XORs each character with the key, repeating the key; applying it twice with the same key
	/// gives back the text.
	/// </summary>
	public static string TransformXor(string s, string key)
	{
		StringBuilder result = new StringBuilder(s.Length);
		for (int i = 0; i < s.Length; ++i)
		{
			result.Append((char)(s[i] ^ key[i % key.Length]));
		}
		return result.ToString();
	}
}
