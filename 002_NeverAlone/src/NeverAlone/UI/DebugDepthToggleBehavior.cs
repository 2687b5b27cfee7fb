/*
 * Debug button handler that switches the camera depth mode and writes the new mode's name into an
 * optional label, which is also refreshed whenever the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
	/// <summary>
	/// Toggles the current depth mode
	/// </summary>
	public class DebugDepthToggleBehavior : MonoBehaviour
	{
		[SerializeField]
		private Text m_text;

		public void Toggle()
		{
			OptimizeCameras.ToggleDepthMode();
			SetText();
		}

		private void OnEnable()
		{
			SetText();
		}

		private void SetText()
		{
			if(m_text)
			{
				m_text.text = OptimizeCameras.depthMode.ToString();
			}
		}
	}
}
