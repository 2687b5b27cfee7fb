/*
 * Fills the controls screen once its menu panel reports ready. It picks the texture set for the
 * current language. It then either shows keyboard and mouse art with labels naming each bound key,
 * or hides the labels and shows gamepad art. Player two's menu reads the secondary input device,
 * and any other menu reads the master device. The handler is attached in Awake and detached in
 * OnDestroy.
 */
using UnityEngine;
using NeverAlone;
using MIVIRO;

public class ControlsMenu : MonoBehaviour
{
    public MenuPanel m_controlsMenu;
    public UITexture m_controlTexture;
    public LocalizedControl[] m_localizedControls;

    // keyboard and mouse labels
    public UILabel m_up;
    public UILabel m_down;
    public UILabel m_left;
    public UILabel m_right;
    public UILabel m_jump;
    public UILabel m_brace;
    public UILabel m_interact;
    public UILabel m_switch;
    public UILabel m_insight;
    public UILabel m_pause;

    private InputDevice m_device;

    void Awake()
    {
        m_controlsMenu.MenuReady += MenuReady;
    }

    void OnDestroy()
    {
        m_controlsMenu.MenuReady -= MenuReady;
    }

    void MenuReady(MenuPanel p)
    {
        // determine localized images
        Language loc = LanguageSettings.GetLanguage();
        LocalizedControl localizedControls = null;
        // The first entry is the fallback. It is replaced by the first entry whose long code
        // equals the current language's, and it stays null only when the array is empty.
        if (m_localizedControls.Length > 0)
        {
            localizedControls = m_localizedControls[0];
            foreach (LocalizedControl lc in m_localizedControls)
            {
                if (lc.m_longCode == loc.m_longcode)
                {
                    localizedControls = lc;
                    break;
                }
            }
        }

        // set the controls image and labels
        if(m_controlTexture != null)
        {
            InputDevice input = p.m_isMenuPlayer2 ? InputSystem.SecondaryInputDevice : InputSystem.MasterInputDevice;
            // A missing device is treated like keyboard and mouse, so the keyboard art still
            // shows. The labels keep whatever text they had, because no bindings can be read.
            if(input == null || input is MouseAndKeyboardInputDevice)
            {
                // keyboard and mouse are bound
                ToggleLabels(true);
                if (localizedControls != null)
                {
                    m_controlTexture.mainTexture = localizedControls.m_keyboardMouse;
                }

                if (input == null) { return; }

                // Axis actions are looked up by direction: Vertical 1 is up and -1 is down,
                // Horizontal -1 is left and 1 is right.
                KeyCode kc = input.FindPrimaryKeyCode(InputAction.Action.Vertical, 1f);
                m_up.text = KeyCodeUtils.GetKeyFriendlyName(kc, true);

                kc = input.FindPrimaryKeyCode(InputAction.Action.Vertical, -1f);
                m_down.text = KeyCodeUtils.GetKeyFriendlyName(kc, true);

                kc = input.FindPrimaryKeyCode(InputAction.Action.Horizontal, -1f);
                m_left.text = KeyCodeUtils.GetKeyFriendlyName(kc, true);

                kc = input.FindPrimaryKeyCode(InputAction.Action.Horizontal, 1f);
                m_right.text = KeyCodeUtils.GetKeyFriendlyName(kc, true);

                kc = input.FindPrimaryKeyCode(InputAction.Action.Jump);
                m_jump.text = KeyCodeUtils.GetKeyFriendlyName(kc, true);

                kc = input.FindPrimaryKeyCode(InputAction.Action.Special);
                m_brace.text = KeyCodeUtils.GetKeyFriendlyName(kc, true);

                kc = input.FindPrimaryKeyCode(InputAction.Action.Interact);
                m_interact.text = KeyCodeUtils.GetKeyFriendlyName(kc, true);

                kc = input.FindPrimaryKeyCode(InputAction.Action.Toggle);
                m_switch.text = KeyCodeUtils.GetKeyFriendlyName(kc, true);

                kc = input.FindPrimaryKeyCode(InputAction.Action.Insight);
                m_insight.text = KeyCodeUtils.GetKeyFriendlyName(kc, true);

                kc = input.FindPrimaryKeyCode(InputAction.Action.Pause);
                m_pause.text = KeyCodeUtils.GetKeyFriendlyName(kc, true);
            }
            else
            {
                // gamepad
                ToggleLabels(false);
                if (localizedControls != null)
                {
                    UIManager uiManager = Game.AcquireComponent<UIManager>();
                    // The UIManager's alternate mapping flag selects the alternate layout art;
                    // otherwise the standard gamepad art is used.
                    bool useAltControls = uiManager.UseAltControlMapping();
                    if(useAltControls)
                    {
                        m_controlTexture.mainTexture = localizedControls.m_xboxoneAltControls;
                    }
                    else
                    {
                        m_controlTexture.mainTexture = localizedControls.m_xbox360;
                    }
                }
            }
        }
    }

    private void ToggleLabels(bool on)
    {
        // This reaches every UILabel under this object, inactive ones included, not only the ten
        // key labels above.
        UILabel[] labels = GetComponentsInChildren<UILabel>(true);
        for (int i = 0; i < labels.Length; i++)
        {
            labels[i].gameObject.SetActive(on);
        }
    }

    /// <summary>
    /// Holds one texture per device layout for a language and can be edited in the inspector.
    /// MenuReady compares m_longCode against the language's long code.
    /// </summary>
    [System.Serializable]
    public class LocalizedControl
    {
        public Texture m_ps4;
        public Texture m_xboxone;
        public Texture m_xbox360;
        public Texture m_keyboardMouse;
        public Texture m_ps4AltControls;
        public Texture m_xboxoneAltControls;
        public string m_longCode = "default";
    }
}
