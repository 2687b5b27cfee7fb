/*
 * Checks from Start and each Update until ZoneManager.Instance exists, then hides its object
 * unless the default zone is current and disables itself.
 */
using UnityEngine;

namespace NeverAlone
{
	public class DisplayOnTitleScreenOnly : MonoBehaviour
	{
		void Start()
		{
			HideIfNotTitleScreen();
		}
		
		void Update()
		{
			HideIfNotTitleScreen();
		}
		
		void HideIfNotTitleScreen()
		{
			if( ZoneManager.Instance == null ) return;
			
			if( !ZoneManager.Instance.InDefaultZone )
			{
				gameObject.SetActive( false );
			}
			
			enabled = false;
		}
	}
}
