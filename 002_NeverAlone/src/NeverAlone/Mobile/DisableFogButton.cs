/*
 * Debug button that flips QualityManager's forced fog-off flag and shows its state: "FOG: -" means
 * fog is forced off, "FOG: +" means it is not. Start takes the first child UILabel when none is
 * assigned.
 */
using UnityEngine;
using NeverAlone.Mobile;

namespace NeverAlone.Mobile
{
	public class DisableFogButton : MonoBehaviour 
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

		public void ToggleDisabled()
		{
			Debug.LogError( "[" + name + "]::ToggleDsiabled" );

			QualityManager.ForceFogDisabled( ! QualityManager.forceFogDisabled );
			UpdateDisplay();
		}

		void UpdateDisplay()
		{
			m_label.text = "FOG: " + (QualityManager.forceFogDisabled ? "-" : "+");
		}
	}
}
