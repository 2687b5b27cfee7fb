using UnityEngine;

namespace NeverAlone.Mobile
{
	/// <summary>
	/// Lets a tap select the menu button it sits on, through the menu panel above it, while clicks
	/// are enabled.
	/// </summary>
	public class MenuButtonTouch : MonoBehaviour
	{
		public bool isClickEnabled = true;

		void OnClick()
		{
			if (!isClickEnabled)
			{
				return;
			}

			MenuPanel panel = NGUITools.FindInParents<MenuPanel>(transform);
			if (panel != null)
			{
				panel.SelectMenuItem(gameObject);
			}
		}
	}
}
