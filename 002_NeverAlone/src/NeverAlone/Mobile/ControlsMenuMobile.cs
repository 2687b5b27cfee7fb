/*
 * Keeps a menu list in step with the virtual gamepad layout: it selects the saved layout when the
 * panel is ready and applies each new choice through game settings.
 */
using UnityEngine;

namespace NeverAlone.Mobile {
public class ControlsMenuMobile : MonoBehaviour {
	public MenuPanel	m_menuPanel;

	public MenuList		m_layoutOptions;

	private void Awake() {
		m_menuPanel.MenuReady += MenuReady;
	}

	private void OnDestroy() {
		m_menuPanel.MenuReady -= MenuReady;
	}
	
	private void MenuReady(MenuPanel p) {
		m_layoutOptions.SetSelectedIndex((int)VirtualGamepad.layoutPref);
	}

	public void OnListSelected(MenuList list) {
		int index = list.m_index;
		// The list index is cast to the layout enum, so list order must match enum order.
		Game.Acquire<GameSettingsService>().ApplyGamepadLayoutSetting((VirtualGamepad.Layout)index);
	}
}

}
