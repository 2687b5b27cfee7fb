/*
 * Hides a widget every time the object is enabled and shows it again after m_nFrames LateUpdate
 * calls.
 */
using UnityEngine;

namespace NeverAlone.Mobile {
public class DelayShowWidget : MonoBehaviour
{
	public UIWidget		m_widget;
	public int			m_nFrames = 1;

	private int			m_frameCounter;

	private void OnEnable() {
		// start on wait
		m_frameCounter = m_nFrames;

		if (m_widget == null) {
			m_widget = GetComponent<UIWidget>();
		}

		m_widget.enabled = false;
	}

	private void LateUpdate() {
		// If m_nFrames is 0 the counter starts at 0, so the widget stays hidden.
		if (m_frameCounter == 0) {
			return;
		}

		m_frameCounter--;

		if (m_frameCounter == 0) {
			m_widget.enabled = true;
		}
	}
}

}
