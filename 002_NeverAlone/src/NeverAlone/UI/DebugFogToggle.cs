/*
 * Binds a UI Toggle to the forced-fog flag inversely: the toggle is on when fog is not forced off,
 * and setting it writes the opposite value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
	[RequireComponent(typeof(Toggle))]
	public class DebugFogToggle : MonoBehaviour
	{
		public void SetFogActive(bool active)
		{
			QualityManager.ForceFogDisabled(!active);
		}

		private void OnEnable()
		{
			Toggle toggle = GetComponent<Toggle>();
			toggle.isOn = !QualityManager.forceFogDisabled;
		}
	}
}
