/*
 * Drives the coop option of the pause menu: adding a second player and dropping it. When the game
 * is single-player and a non-m_yes option is picked, it shows a confirmation and starts waiting;
 * Update then polls for a secondary input device and, once one exists, clears the menus and
 * unpauses. When two-player and an m_yes option is picked, the first pick shows a drop
 * confirmation and a second pick removes the user at index 1. Player join and leave notifications
 * only set a flag, which Update uses to resync the list.
 */
using System;
using UnityEngine;


public class PauseMenu : MonoBehaviour, ISystemNotifyReceiver
{
    #region ISystemNotifyReceiver implementation

    public void OnSystemNotification(uint notification, uint subnotification, System.EventArgs args)
    {
        switch (notification)
        {
            // player joined / player left
            case 22:
            case 101:
                // Handled in Update instead of here, so the coop list is resynced on the next
                // frame.
                m_updateCoopPending = true;
                break;
        }

    }

    #endregion

    public MenuPanel    m_pauseMenu;

    bool m_waitForPlayer2; 
    bool m_dropPlayer2;
    bool m_updateCoopPending = false;
    
    public MenuPanel m_confirmPlayer2;
    public MenuPanel m_confirmDropPlayer2;

    public int m_coopIndex;

    void Awake()
    {
        m_pauseMenu.MenuReady += new MenuPanel.MenuReadyHandler(MenuReady);
    }

    void Start()
    {
        SystemNotifier.Instance.Subscribe(this);
    }

    void Update()
    {
        // Set when the coop confirmation is shown and polled every frame until a secondary input
        // device appears.
        if (m_waitForPlayer2)
        {
            InputDevice device = InputSystem.SecondaryInputDevice;
            if (device != null)
            {
                m_waitForPlayer2 = false;

                // clear the menu...
                MenuPanel.ClearMenuStack();

                // ...and unpause the game
                GamestateManager gm = Game.AcquireComponent<GamestateManager>();
                
                UIManager ui = Game.AcquireComponent<UIManager>();                
                ui.HidePauseMenu();
                gm.SetPaused(false, true);
            }
        }

        if (m_updateCoopPending)
        {
            MenuList ml = m_pauseMenu.GetMenuOption<MenuList>(m_coopIndex);
            if (ml != null)
            {
                // Selects index 1 when two-player and index 0 otherwise.
                SetPlayerMode(ml);
            }
            m_updateCoopPending = false;
        }

        // backing out with Cancel (or Special) drops the pending coop confirmation
        InputDevice masterDevice = InputSystem.MasterInputDevice;
        if (InputSystem.GetButtonDown("CANCEL", false) || 
            (masterDevice != null && masterDevice.GetActionDown(InputAction.Action.Special)))
        {
            MenuList coop = m_pauseMenu.GetMenuOption<MenuList>(m_coopIndex);
            if (coop != null)
            {
                // Removes the confirmation panel that OnListSelected attached to the coop option.
                coop.m_option.m_confirmPrefab = null;
            }
        }
    }

    void OnDestroy()
    {
        m_pauseMenu.MenuReady -= new MenuPanel.MenuReadyHandler(MenuReady);
        SystemNotifier.Instance.Unsubscribe(this);
    }

    void MenuReady(MenuPanel p)
    {
        
    }

    void SetPlayerMode(MenuList m)
    {
        if (PlayerManager.IsTwoPlayer)
        {
            m.SetSelectedIndex(1);
        }
        else
        {
            m.SetSelectedIndex(0);
        }
    }


    public void OnListSelected(MenuList list)
    {
        // if coop
        if (list.Selected.m_yes)
        {
            if (PlayerManager.IsTwoPlayer)
            {
                // The first pick only shows the drop confirmation and arms m_dropPlayer2; a second
                // pick while it is armed drops the player, unpauses and disarms it.
                if (m_dropPlayer2 == false)
                {
                    list.m_option.m_confirmPrefab = m_confirmDropPlayer2.gameObject;
                    MenuPanel p = GetComponent<MenuPanel>();
                    p.Confirm(m_confirmDropPlayer2.gameObject, "UI.SwitchToSP.Confirmation.Title", "UI.SwitchToSP.Confirmation.Description.01");
                    m_dropPlayer2 = true;
                }
                else
                {
                    DropSecondPlayer();

                    // clear the menu...
                    MenuPanel.ClearMenuStack();

                    // ...and unpause the game
                    GamestateManager gm = Game.AcquireComponent<GamestateManager>();
                    
                    UIManager ui = Game.AcquireComponent<UIManager>();                
                    ui.HidePauseMenu();
                    gm.SetPaused(false, true);

                    m_dropPlayer2 = false;
                }
            }
        }
        else
        {
            if (!PlayerManager.IsTwoPlayer)
            {
                // Only shows a confirmation and starts the wait; the unpause happens in Update
                // once player 2's device exists.
                list.m_option.m_confirmPrefab = m_confirmPlayer2.gameObject;
                MenuPanel p = GetComponent<MenuPanel>();
                p.Confirm(m_confirmPlayer2.gameObject, "UI.SwitchToCoop.Confirmation.Title", "UI.SwitchToCoop.Confirmation.Description.01");
                m_waitForPlayer2 = true;
            }
        }
    }

    void DropSecondPlayer()
    {
        SessionManager sm = Game.Acquire<SessionManager>();
        sm.RemoveUserAtIndex(1);
    }

    public void CancelDropPlayer2()
    {
        // Disarms the drop, so the next pick shows the confirmation again.
        m_dropPlayer2 = false;
    }
}
