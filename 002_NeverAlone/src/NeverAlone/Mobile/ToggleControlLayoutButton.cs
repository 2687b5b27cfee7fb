/*
 * Debug button that toggles the virtual gamepad layout and shows the current layout preference;
 * Start takes the first child UILabel when none is assigned.
 */
using UnityEngine;
using NeverAlone.Mobile;

namespace NeverAlone.Mobile
{
	public class ToggleControlLayoutButton : MonoBehaviour 
	{
		public UILabel m_label;
		
		// Use this for initialization
		void Start () 
		{
			if( m_label == null )
			{
				m_label = GetComponentInChildren<UILabel>();
			}

			// Display
			UpdateDisplay();
		}

		public void ToggleEnabled()
		{
			Debug.LogError( "[" + name + "]::ToggleEnabled" );

			VirtualGamepad.ToggleControlLayout();
			// Runs after the toggle so GameSettingsService applies the new layout rather than the
			// old one.
			Game.Acquire<GameSettingsService>().ApplyGamepadLayoutSetting(VirtualGamepad.layoutPref);
			UpdateDisplay();
		}

		void UpdateDisplay()
		{
			m_label.text = "CTRLS: " + VirtualGamepad.layoutPref.ToString();
		}
	}
}
