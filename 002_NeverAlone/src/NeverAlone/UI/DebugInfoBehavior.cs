/*
 * Fills two labels each time the object is enabled: a fixed version string, and the device model,
 * device type and processor type from SystemInfo, one per line.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
	/// <summary>
	/// Populates display with pertinent debug info on enable
	/// </summary>
	public class DebugInfoBehavior : MonoBehaviour
	{
		[SerializeField]
		private Text m_versionText;

		[SerializeField]
		private Text m_systemInfoText;

		private void OnEnable()
		{
			m_versionText.text = "VERSION: 0.7.744";
			m_systemInfoText.text = "SYSTEM: "
				+ "Model=" + SystemInfo.deviceModel
				+ "\nType=" + SystemInfo.deviceType
				+ "\nProc=" + SystemInfo.processorType;
		}
	}
}
