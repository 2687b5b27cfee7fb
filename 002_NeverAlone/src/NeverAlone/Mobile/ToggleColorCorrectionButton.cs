/*
 * Debug button that cycles ColorCorrectionCamera's override mode and labels itself with the
 * resulting mode name; Start takes the first child UILabel when none is assigned.
 */
using UnityEngine;
using NeverAlone.Mobile;

namespace NeverAlone.Mobile
{
	public class ToggleColorCorrectionButton : MonoBehaviour 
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

			ColorCorrectionCamera.ToggleOverrideMode();
			UpdateDisplay();
		}

		void UpdateDisplay()
		{
			m_label.text = "COL CRCT: " + ColorCorrectionCamera.mode.ToString();
		}
	}
}
