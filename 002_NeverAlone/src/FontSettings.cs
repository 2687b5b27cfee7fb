/*
 * Tags a UI object with a font category and TrueType flag, and loads TrueType fonts from
 * Resources.
 */
using UnityEngine;

public class FontSettings : MonoBehaviour
{
	public FontSettings.FontType m_type;

	public bool m_truetype;

	public FontSettings()
	{
	}

	public static Font GetTTF(string fontName)
	{
		Font font = Resources.Load<Font>(string.Concat("Fonts/Truetype/", fontName));
		return font;
	}

	public enum FontType
	{
		UILarge,
		UISmall,
		Subtitle,
		Ignore
	}
}
