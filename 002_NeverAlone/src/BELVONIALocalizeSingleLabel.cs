using UnityEngine;

/// <summary>
/// Gives the label on its object the text of one localization key; a panel refreshes it when it
/// opens.
/// </summary>
public class BELVONIALocalizeSingleLabel : MonoBehaviour
{
	public string m_key;

	/// <summary>
	/// A key with no translation leaves the label's text as it is.
	/// </summary>
	public void UpdateLocalization()
	{
		UILabel label = GetComponent<UILabel>();
		MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
		if (label == null || localization == null)
		{
			return;
		}

		string text = localization.GetString(m_key);
		if (!string.IsNullOrEmpty(text))
		{
			label.text = text;
		}
	}
}
