/*
 * Stores the menu option a menu entry represents, behind a get/set property, and a confirmation
 * prefab.
 */
using UnityEngine;

public class MenuPanelItem : MonoBehaviour 
{
    public MenuPanel.MenuOption m_option;
	public GameObject m_confirmActionPrefab;
	
    public MenuPanel.MenuOption option
    {
        set { m_option = value; }
        get { return m_option; }
    }
}
