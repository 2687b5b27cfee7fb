/*
 * Debug button handler that cycles the camera vignette mode and shows the current mode's name in
 * an optional label, refreshed on enable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
	/// <summary>
	/// Vignette mode cycler
	/// </summary>
	public class DebugVignetteToggleBehavior : MonoBehaviour
	{
		[SerializeField]
		private Text m_text;

		public void Toggle()
		{
			OptimizeCameras.ToggleVignetteMode();
			SetText();
		}

		private void OnEnable()
		{
			SetText();
		}

		private void SetText()
		{
			if (m_text)
			{
				m_text.text = OptimizeCameras.vignetteMode.ToString();
			}
		}
	}
}
