/*
 * Debug button that toggles OptimizeCameras' depth mode and shows it as "DOF:" followed by the
 * mode name, using the first child UILabel when none is assigned.
 */
using UnityEngine;
using NeverAlone.Mobile;

namespace NeverAlone.Mobile
{
	public class ToggleDepthButton : MonoBehaviour 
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
			OptimizeCameras.ToggleDepthMode();
			UpdateDisplay();
		}

		void UpdateDisplay()
		{
			m_label.text = "DOF: " + OptimizeCameras.depthMode.ToString();
		}
	}
}
