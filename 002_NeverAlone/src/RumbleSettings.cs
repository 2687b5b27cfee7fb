/*
 * Keeps a settings menu's rumble list in step with RumbleSystem.Enabled. When the menu is ready it
 * selects index 0 if rumble is on and 1 otherwise. Picking an m_yes option enables rumble and
 * plays a large, sharp, medium rumble as feedback, and any other option disables it. Either way
 * the settings are then written to the save serializer and committed.
 */
using UnityEngine;

public class RumbleSettings : MonoBehaviour 
{
    public MenuPanel        m_settingsMenu;
    public int              m_rumbleIndex;

    void Awake()
    {
        m_settingsMenu.MenuReady += new MenuPanel.MenuReadyHandler(MenuReady);
    }
    
    void OnDestroy()
    {
        m_settingsMenu.MenuReady -= new MenuPanel.MenuReadyHandler(MenuReady);
    }

    void MenuReady(MenuPanel p)
    {
        RumbleSystem rs = Game.Acquire<RumbleSystem>();

        MenuList ml = m_settingsMenu.GetMenuOption<MenuList>(m_rumbleIndex);
        if (ml != null)
        {
            ml.SetSelectedIndex(rs.Enabled ? 0 : 1);
        }
    }
        
    public void OnListSelected(MenuList list)
    {
        RumbleSystem rs = Game.Acquire<RumbleSystem>();

        if (list.Selected.m_yes)
        {
            rs.Enabled = true;
            rs.Rumble(RumbleConstants.RumbleSize.Large, RumbleConstants.RumbleAttack.Sharp, RumbleConstants.RumbleDuration.Medium);
        }
        else
        {
            rs.Enabled = false;
        }

        // save the new setting
        SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();        
        Game.OnSaveSetttings(slm.GetSerializer());    
        slm.GetSerializer().Commit();
    }
}
