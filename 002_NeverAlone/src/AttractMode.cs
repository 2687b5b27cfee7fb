/*
 * Puts a localized confirm prompt over the UI camera and resets the demo when the jump action is
 * pressed twice within m_leaveTime. Start builds the prompt, and Update and OnDestroy rely on it
 * existing. The first press fades the prompt in and starts m_leaveTimer. A second press while the
 * timer runs calls ResetGameDemo. If no second press comes before the timer passes m_leaveTime,
 * the timer stops and the prompt fades back out.
 */
using UnityEngine;

public class AttractMode : MonoBehaviour {
    public UIWidget m_pressToConfirmPrefab;
    private TweenAlpha m_pressToConfirm=null;
    private Timer m_leaveTimer=new Timer();
    public float m_leaveTime=3.0f;

    public void Start()
    {
        UIManager uiManager = Game.AcquireComponent<UIManager>();
        GameObject panel = uiManager.GetComponentInChildren<UICamera>().gameObject;
        // The prefab copy is parented under the UI camera's object so that it lays out and renders
        // with the rest of the UI.
        GameObject Go=NGUITools.AddChild(panel, m_pressToConfirmPrefab.gameObject);
        m_pressToConfirm = Go.GetComponent<TweenAlpha>();
        var pressToConfirmWidget = m_pressToConfirm.GetComponent<UIWidget>();
        UIManager.AnchorToParent(pressToConfirmWidget);
        // Anchored to the parent, spanning 75% to 90% of its height.
        pressToConfirmWidget.bottomAnchor.relative = 0.75f;
        pressToConfirmWidget.topAnchor.relative = 0.9f;
        uiManager.DisplayInputInit(false, true);
        UILabel pressToConfirm=Go.GetComponentInChildren<UILabel>();
        pressToConfirm.bitmapFont = uiManager.m_fontUILarge;
        MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
        string textStr = localization.GetString("UI.ResumeGame");
        string Buttoncode = PlatformUtils.PlatformizeString("xb1-A");
        pressToConfirm.text = Buttoncode + " " + textStr;
    }

    void OnDestroy()
    {
        if (m_pressToConfirm && m_pressToConfirm.gameObject)
        {
            NGUITools.Destroy(m_pressToConfirm.gameObject);
        }
    }

    void Update()
    {
        // Returning early skips both the input check and the timeout check, so nothing fades in or
        // out while paused.
        if (GameObjectSingleton<GamestateManager>.Instance.IsGamePaused())
        {
            return;
        }

        InputDevice inputDevice=InputSystem.MasterInputDevice;
        if (inputDevice != null)
        {
            if (inputDevice.GetActionDown(InputAction.Action.Jump))
            {
                // With m_leaveTime 3, a press at 0s shows the prompt and a press at 2s resets the
                // demo. A press at 4s finds the timer already stopped at 3s and only shows the
                // prompt again.
                if (!m_leaveTimer.IsTiming())
                {
                    m_pressToConfirm.PlayForward();
                    m_leaveTimer.StartTiming();
                }
                else
                {
                    GameObjectSingleton<GamestateManager>.Instance.ResetGameDemo(); 
                }
            }
        }
        
        // The timeout runs even on frames without input or with no master device, which lets the
        // prompt hide itself.
        if (m_leaveTimer.IsTiming())
        {
            if (m_leaveTimer.HasElapsed(m_leaveTime))
            {
                m_leaveTimer.StopTiming();
                m_pressToConfirm.PlayReverse();
            }
        }
    }
}
