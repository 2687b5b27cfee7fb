/*
 * After base Awake, sets the localization ID: the iOS ID on iPhone players, Android's elsewhere.
 */
using UnityEngine;

namespace NeverAlone.UI
{
	public class MobilePlatformLocalizeText : LocalizeText
	{
		[SerializeField] private string m_androidLocId;
		[SerializeField] private string m_iOSLocId;

		protected override void Awake()
		{
			base.Awake();
			LocalizationId = Application.platform == RuntimePlatform.IPhonePlayer ? m_iOSLocId : m_androidLocId;
		}
	}
}
