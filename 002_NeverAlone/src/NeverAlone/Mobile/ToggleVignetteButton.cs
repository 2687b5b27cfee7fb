/*
 * Debug button that toggles OptimizeCameras' vignette mode and shows it as "VIG:" followed by the
 * mode name, using the first child UILabel when none is assigned.
 */
using UnityEngine;
using NeverAlone.Mobile;

namespace NeverAlone.Mobile
{
	public class ToggleVignetteButton : MonoBehaviour 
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

			OptimizeCameras.ToggleVignetteMode();
			UpdateDisplay();
		}

		void UpdateDisplay()
		{
			m_label.text = "VIG: " + OptimizeCameras.vignetteMode.ToString();
		}
	}
}
