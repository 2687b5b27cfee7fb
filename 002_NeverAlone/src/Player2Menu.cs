/*
 * Hooks a handler onto the assigned menu's MenuReady event on wake and removes it on destroy; the
 * handler does nothing.
 */
using UnityEngine;

public class Player2Menu : MonoBehaviour 
{
    public MenuPanel    m_player2Menu;
    public int          m_bindingsIndex;

    void Awake()
    {
        m_player2Menu.MenuReady += new MenuPanel.MenuReadyHandler(MenuReady);
    }
    
    void OnDestroy()
    {
        m_player2Menu.MenuReady -= new MenuPanel.MenuReadyHandler(MenuReady);
    }
    
    void MenuReady(MenuPanel p)
    {
        
    }
}
