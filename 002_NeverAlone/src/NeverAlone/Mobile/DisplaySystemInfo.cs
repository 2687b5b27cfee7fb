using UnityEngine;
using NeverAlone.Mobile;

namespace NeverAlone.Mobile
{
	public class DisplaySystemInfo : MonoBehaviour 
	{
		public UILabel m_label;
		
		// Use this for initialization
		void Start () 
		{
			// If we don't have a display label then grab one from the component
			if( m_label == null )
			{
				// Falls back to the first UILabel found under this object when none is assigned in
				// the inspector.
				m_label = GetComponentInChildren<UILabel>();
			}

			// Display
			UpdateDisplay();
		}
		
		void UpdateDisplay()
		{
			// Display the Text
			m_label.text = "SYSTEM: Model=" + SystemInfo.deviceModel +
							"\nType=" + SystemInfo.deviceType + 
							"\nProc=" + SystemInfo.processorType; 
		}
	}
}
