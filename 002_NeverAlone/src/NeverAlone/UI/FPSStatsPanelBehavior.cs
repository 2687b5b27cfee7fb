using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
	/// <summary>
	/// Controls data in a zone/area panel
	/// </summary>
	public class FPSStatsPanelBehavior : MonoBehaviour
	{
		[SerializeField]
		private Text m_label;

		[SerializeField]
		private Text m_frames;

		[SerializeField]
		private Text m_pct30Plus;

		[SerializeField]
		private Text m_pct20To30;

		[SerializeField]
		private Text m_pct12To20;

		[SerializeField]
		private Text m_pct0To12;

		public void Init(FPSStatsService.ZoneAreaStats s, string name = null)
		{
			// With no display name the label falls back to zone--area.
			m_label.text = string.IsNullOrEmpty(name) ? s.zone + "--" + s.area : name;
			m_frames.text = "Total Frames: " + s.nFramesTotal;
			// The 30+ bucket is the sum of the 60+ and 30-60 shares; the values are fractions, so
			// 0.5 prints as 50.00 %.
			m_pct30Plus.text = "30+: " + ToPct(s.pct60 + s.pct30to60);
			m_pct20To30.text = "20-30: " + ToPct(s.pct20to30);
			m_pct12To20.text = "12-20: " + ToPct(s.pct12to20);
			m_pct0To12.text = "0-12: " + ToPct(s.pct0to12);

			// Highlight errors
			// Only saw frames of > 30fps
			m_pct30Plus.color = (s.pct60 + s.pct30to60) >= 0.99 ? Color.green : Color.white;
			// Saw frames of 20 to 30 fps
			m_pct20To30.color = s.pct20to30 >= 0.0001 ? Color.yellow : Color.white;
			// Saw frames of 12 to 20 fps
			m_pct12To20.color = s.pct12to20 >= 0.0001 ? Color.red : Color.white;
			// Saw frames of 0 to 12 fps
			m_pct0To12.color = s.pct0to12 >= 0.0001 ? Color.red : Color.white;
		}

		private string ToPct(float p)
		{
			return p.ToString("P2");
		}
	}
}
