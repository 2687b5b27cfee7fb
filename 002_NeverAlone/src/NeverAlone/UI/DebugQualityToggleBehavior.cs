using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
	public class DebugQualityToggleBehavior : MonoBehaviour
	{
		public Text textQuality;
		public Toggle toggleFog;
		public Text textVignette;
		public Text textDepth;
		public Text textColorCorrection;

		/// <summary>
		/// Quality is flipped first, because the fog, vignette, depth and color correction labels
		/// below must show the states that this change may have reset.
		/// </summary>
		public void Toggle()
		{
			// Change quality and update button text
			QualityManager.SetQuality(!QualityManager.qualityHigh);
			textQuality.text = QualityManager.qualityHigh ? "High" : "Low";

			// Update fog toggle with potentially-changed state
			toggleFog.isOn = !QualityManager.forceFogDisabled;

			// Update sub button-text with current states
			textVignette.text = OptimizeCameras.vignetteMode.ToString();
			textDepth.text = OptimizeCameras.depthMode.ToString();
			textColorCorrection.text = ColorCorrectionCamera.mode.ToString();
		}

		private void OnEnable()
		{
			// Only the quality label is refreshed on enable; the sub-button labels update only
			// after a quality toggle.
			textQuality.text = QualityManager.qualityHigh ? "High" : "Low";
		}
	}
}
