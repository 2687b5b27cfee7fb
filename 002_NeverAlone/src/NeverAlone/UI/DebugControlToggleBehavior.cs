/*
 * Debug button handler that switches the virtual gamepad layout preference and writes the
 * resulting preference into a label, which is also refreshed on each enable.
 */
using NeverAlone.Mobile;

using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
	/// <summary>
	/// Toggles the current virtual gamepad layout preference
	/// </summary>
	public class DebugControlToggleBehavior : MonoBehaviour
	{
		[SerializeField]
		private Text m_text;

		public void Toggle()
		{
			VirtualGamepad.ToggleControlLayout();
			SetText();
		}

		private void OnEnable()
		{
			SetText();
		}

		private void SetText()
		{
			// A missing label is tolerated; the layout still changes.
			if(m_text)
			{
				m_text.text = VirtualGamepad.layoutPref.ToString();
			}
		}
	}
}
