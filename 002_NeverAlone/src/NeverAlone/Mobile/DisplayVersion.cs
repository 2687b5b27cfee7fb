using UnityEngine;
using NeverAlone.Mobile;

namespace NeverAlone.Mobile
{
	public class DisplayVersion : MonoBehaviour 
	{
		public UILabel m_label;
		
		// Use this for initialization
		void Start () 
		{
			// If we don't have a display label then grab one from the component
			if( m_label == null )
			{
				m_label = GetComponentInChildren<UILabel>();
			}

			// Display
			UpdateDisplay();
		}
		
		void UpdateDisplay()
		{
			// Display the Text
			m_label.text = "VERSION: 0.7.744";
		}
	}
}
