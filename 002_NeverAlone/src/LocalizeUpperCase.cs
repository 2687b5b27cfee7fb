/*
 * Fills the sibling UILabel with the localized string for a key, optionally upper-cased and
 * platformized, after a prefix that is platformized separately.
 */
using MIVIRO;
using System;
using UnityEngine;

public class LocalizeUpperCase : MonoBehaviour
{
	public string m_localizationKey;

	public string m_prefix;

	public bool m_platformize;

	public bool m_uppercase;

	public LocalizeUpperCase()
	{
	}

	public void Localize(string key, string prefix = "", bool forceGamepad = false)
	{
		this.m_localizationKey = key;
		this.m_prefix = prefix;
		UILabel label = base.GetComponent<UILabel>();
		if (label == null)
		{
			return;
		}
		MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
		string text = localization.GetString(this.m_localizationKey);
		if (this.m_uppercase)
		{
			text = text.ToUpper();
		}
		if (this.m_platformize)
		{
			text = PlatformUtils.PlatformizeString(text, false, forceGamepad);
		}
		// The prefix is always platformized, even when m_platformize is false. Without a UILabel,
		// the key and prefix are still stored.
		label.text = string.Concat(PlatformUtils.PlatformizeString(this.m_prefix, false, forceGamepad), text);
	}

	public void UpdateLanguage()
	{
		// Drops any earlier prefix and gamepad forcing when re-localizing.
		this.Localize(this.m_localizationKey, string.Empty, false);
	}
}
