/*
 * Shows or hides a tutorial tooltip through the UIManager. When showing, DoWork localises and
 * platform-formats the text and picks the primary or secondary input device. On a
 * mouse-and-keyboard device it looks up key names for up to three input actions, and it can also
 * pause the game for the tutorial. Term hides the tooltip again for tasks set to show one.
 */
using System;
using UnityEngine;
using MIVIRO;

public class CES2ActionTaskTooltipPopup : CESActionTask
{
    public string m_tooltipText;
    public InputAction.Action m_tooltipActionL = InputAction.Action.None;
    public InputAction.Action m_tooltipActionR = InputAction.Action.None;
    public InputAction.Action m_tooltipActionC = InputAction.Action.None;
    public float m_tooltipActionValL = 1.0f;
    public float m_tooltipActionValR = 1.0f;
    public float m_tooltipActionValC = 1.0f;
    public bool m_dualCmdBoth = true;
    public bool m_show = false;
    /// <summary>
    /// With this set, the tooltip appears at most once per task instance, tracked by m_didShow.
    /// </summary>
    public bool m_showOnce = false;
    public bool m_useSecondaryInputDeviceIfAvailable = false;
    public bool m_pauseGame = false;
    public InputAction.Action m_unpauseOnInput = InputAction.Action.None;
    private bool m_didShow = false;
    
    public CES2ActionTaskTooltipPopup()
	{
		
	}
	
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.TooltipPopup;
	}
	
	public override string GetTaskIconPath()
	{
        return "Assets/Gizmos/CES/ces_action_tutorial.png";
	}
	
	static public string GetCategorizedType()
	{
        return CES2Object.GetTaskCategoryName( CESTaskCategory.Gameplay ) + "/" + CES2Action.GetTaskTypeName( ActionTaskType.TooltipPopup );
	}

    public override void DoWork()
    {
        // Completion is flagged before any checks, so the action finishes even when no UIManager
        // exists or the tooltip is skipped.
        m_parent.ActionCompleted = true;
        
        UIManager uiMan = Game.AcquireComponent<UIManager>();
        if (uiMan == null)
            return;

        if( m_show )
        {
            if( !m_showOnce || !m_didShow )
            {
                // The text is pre-platformized, then used as the localisation key, and the
                // localised result is platformized again. Without a Localization service, the
                // pre-platformized text is shown unchanged.
                string text = PlatformUtils.PrePlatformizeString( m_tooltipText, m_useSecondaryInputDeviceIfAvailable );
                string theText = text;
                
                MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
                if( localization != null )
                {
                    theText = localization.GetString( text );
                    theText = PlatformUtils.PlatformizeString( theText, false, false );
                }
                    
                var primaryDevice = InputSystem.MasterInputDevice;
                var secondaryDevice = InputSystem.SecondaryInputDevice;
                // The secondary device is used only when requested and present; otherwise the
                // primary one is used, which may itself be null.
                var device = m_useSecondaryInputDeviceIfAvailable 
                    ? (secondaryDevice ?? primaryDevice) 
                    : primaryDevice;
                if( device != null && device is MouseAndKeyboardInputDevice )
                {
                    // Keys are looked up on the chosen device.
                    KeyCode theCode = device.FindPrimaryKeyCode( m_tooltipActionL, m_tooltipActionValL );
                    // An action with no bound key gives an empty string instead of a key name.
                    string theKey1 =(theCode == KeyCode.None) ? string.Empty : KeyCodeUtils.GetKeyFriendlyName( theCode, true );
                    theCode = device.FindPrimaryKeyCode( m_tooltipActionR, m_tooltipActionValR );
                    string theKey2 = (theCode == KeyCode.None) ? string.Empty : KeyCodeUtils.GetKeyFriendlyName( theCode, true );
                    theCode = device.FindPrimaryKeyCode( m_tooltipActionC, m_tooltipActionValC );
                    string theKey3 = (theCode == KeyCode.None) ? string.Empty : KeyCodeUtils.GetKeyFriendlyName( theCode, true );

                    // Key names are passed in the order C, L, R.
                    uiMan.ShowTooltip( theText, device, theKey3, theKey1, theKey2, m_dualCmdBoth );   
                }
                else
                {
                    // Other or null devices get no key names, and the dual-command flag is forced
                    // to true.
                    uiMan.ShowTooltip( theText, device, string.Empty, string.Empty, string.Empty, true );
                }

                if( m_pauseGame )
                {
                    // m_unpauseOnInput is handed to the UIManager together with the pause request.
                    uiMan.PauseForTutorial( true, m_unpauseOnInput );
                }

                m_didShow = true;
            }
        }
        else
        {
            uiMan.HideTooltip();
        }
    }

    public override void Term()
    {
        base.Term();

        Dispose();
    }

    private void Dispose()
    {
        // Cleanup is skipped when no Game instance exists.
        if( Game.HasInstance() )
        {
            UIManager uiMan = Game.AcquireComponent<UIManager>();
            if (uiMan == null)
                return;

            // Only tasks set to show a tooltip hide it on termination, so a hide task does not
            // hide a second time.
            if( m_show )
            {
                uiMan.HideTooltip();
            }
        }
    }
}
