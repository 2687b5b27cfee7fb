/*
 * Keeps a menu list in step with the gameplay hints setting. When the MenuPanel on the same object
 * reports it is ready, the list is set to the on or off index from GameSettingsService. Each left
 * or right list selection writes back whether the on index is chosen.
 */
using UnityEngine;

public class GameplayHintsSettings : MonoBehaviour 
{
	[SerializeField]
	private MenuList m_hintsList = null;
	[SerializeField]
	private int m_onIndex = 0;
	[SerializeField]
	private int m_offIndex = 1;		
	
	private void Save()
	{
		NeverAlone.GameSettingsService settings = Game.Acquire<NeverAlone.GameSettingsService>();
		// Any selected index other than m_onIndex counts as off, so m_offIndex is only used when
		// the list is filled in.
		settings.ApplyGameplayHintsSetting( m_hintsList.m_index == m_onIndex);
	}
		
	private void Awake()
	{
		MenuPanel panel = GetComponent<MenuPanel>();
		panel.MenuReady += new MenuPanel.MenuReadyHandler(MenuReady);
	}
	
	private void OnDestroy()
	{
		MenuPanel panel = GetComponent<MenuPanel>();
		panel.MenuReady -= new MenuPanel.MenuReadyHandler(MenuReady);
	}
	
	private void MenuReady(MenuPanel p)
	{
		NeverAlone.GameSettingsService settings = Game.Acquire<NeverAlone.GameSettingsService>();
		if (settings.GameplayHintsActive)
		{
			m_hintsList.SetSelectedIndex( m_onIndex );
		}
		else
		{
			m_hintsList.SetSelectedIndex( m_offIndex );			
		}
	}
	
	private void OnListLeftSelection()
	{
		Save();
	}
	
	private void OnListRightSelection()
	{
		Save();
	}
}
