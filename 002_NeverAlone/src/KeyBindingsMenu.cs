/*
 * Lets a player rebind the keyboard keys for nine movement and action controls. When the panel
 * becomes ready it copies the player's device bindings into a three-set snapshot.
 * ConfirmAnyChanges compares against that snapshot, ResetToCurrent restores it, and ApplySettings
 * writes the config file and takes a new snapshot. Selecting a row opens a key prompt, and the
 * chosen key comes back through OnSystemNotification, which edits the device's bindings. Update
 * resolves the device every frame and rewrites the row labels from its primary keys.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyBindingsMenu : MonoBehaviour, ISystemNotifyReceiver 
{
    public MenuPanel       m_keyBindingsMenu;

    /// <summary>
    /// Set from the panel's m_isMenuPlayer2 in MenuReady; it chooses the secondary rather than the
    /// master device, both for the snapshot and for the per-frame lookup in Update.
    /// </summary>
    private bool            m_isPlayer2;
    /// <summary>
    /// Assigned only in Update, to the device of the current player; every binding query and edit
    /// in this class goes through it.
    /// </summary>
    private InputDevice     m_device;
    /// <summary>
    /// Snapshot of the device's bindings, one list per binding set (three), taken in MenuReady and
    /// used to detect or undo edits.
    /// </summary>
    private List<InputBindings.InputBinding>[] m_arBindings;

    #region ISystemNotifyReceiver implementation

    public void OnSystemNotification(uint notification, uint subnotification, System.EventArgs args)
    {
        // key rebinding finished
        if (notification == 92u)
        {
            KeyRebindingArgs kra = args as KeyRebindingArgs;
            if (kra != null)
            {
                MenuPanel p = GetComponent<MenuPanel>();
                // The selected row index picks the action and value from the two parallel arrays
                // below, so menu rows and array entries must stay in the same order.
                int idx = p.GetSelectedButtonIndex();

                // remove all bindings over the button code, regardless of binding set
                List<InputBindings.InputBinding> bindings = m_device.FindAllBindings(InputPrefs.Bindset.BIND_PRIMARY, m_bindableActions[idx], m_bindableValues[idx]);
                for (int i=0; i < bindings.Count; ++i)
                {
                    // Only codes below KeyCode.Mouse0, which are keyboard keys in Unity's enum,
                    // are removed; mouse and joystick bindings of the action stay.
                    if (bindings[i].Code < KeyCode.Mouse0)
                    {
                        // Each keyboard code found in the primary set is deleted from every set
                        // below value 3, the same range the snapshot keeps lists for.
                        for (InputPrefs.Bindset set = InputPrefs.Bindset.BIND_DEFAULT; set < (InputPrefs.Bindset)3; ++set)
                        {
                            m_device.DeleteBinding(set, bindings[i].Code);
                        }
                    }
                }
                

                // remove the assigned new code from all previous bindings inside all sets
                for (InputPrefs.Bindset set = InputPrefs.Bindset.BIND_DEFAULT; set < (InputPrefs.Bindset)3; ++set )
                {
                    // If the new key already drives an action in this set, every keyboard binding
                    // of that action and value is cleared, so the key ends up on one action only;
                    // e.g. assigning a key that is on Jump also clears Jump's other keyboard keys.
                    InputBindings.InputBinding ib = m_device.FindBinding(set, kra.m_code);
                    if (ib == null)
                    {
                        continue;
                    }

                    bindings = m_device.FindAllBindings(set, ib.Action, ib.Value);

                    for (int i=0; i < bindings.Count; ++i)
                    {
                        if (bindings[i].Code < KeyCode.Mouse0)
                        {
                            m_device.DeleteBinding(set, bindings[i].Code);
                        }
                    }
                }

                // create new bindings for the new key code inside the target binding set
                for (InputPrefs.Bindset set = InputPrefs.Bindset.BIND_DEFAULT; set < (InputPrefs.Bindset)3; ++set)
                { 
                    // The new key is then bound to the row's action and value in each set.
                    m_device.CreateBinding(set, m_bindableActions[idx], m_bindableValues[idx], kra.m_code);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Row order is Vertical +1, Vertical -1, Horizontal -1, Horizontal +1, then five button
    /// actions with value 1; Update uses the same indices 0 to 8.
    /// </summary>
    private InputAction.Action[] m_bindableActions = {  InputAction.Action.Vertical, InputAction.Action.Vertical, 
                                                        InputAction.Action.Horizontal, InputAction.Action.Horizontal,
                                                        InputAction.Action.Jump,
                                                        InputAction.Action.Special,
                                                        InputAction.Action.Interact,
                                                        InputAction.Action.Toggle,
                                                        InputAction.Action.Insight
                                                     };
    private float[]   m_bindableValues = { 1.0f, -1.0f, -1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f };
    void Awake()
    {
        m_keyBindingsMenu.MenuReady += new MenuPanel.MenuReadyHandler(MenuReady);
    }

    void Start()
    {
        SystemNotifier.Instance.Subscribe(this);
    }

    void OnDestroy()
    {
        // Restores the standard dim level when the menu goes away, undoing the extra dim that
        // MenuReady turned on.
        DoExtraDimming(false);
        m_keyBindingsMenu.MenuReady -= new MenuPanel.MenuReadyHandler(MenuReady);
        SystemNotifier.Instance.Unsubscribe(this);
    }

    void DoExtraDimming(bool on)
    {
        UIManager uim = Game.AcquireComponent<UIManager>();
        if (uim != null)
        {
            // The background is adjusted only while it is already above 0.1, so a nearly hidden
            // background is left alone.
            if (uim.m_background.value > 0.1f)
            {
                uim.m_background.value = on ? UIManager.ExtraDimValue : UIManager.StandardDimValue;
            }
        }
    }

    void MenuReady(MenuPanel p)
    {
        DoExtraDimming(true);

        // initialize the settings menu to match the 
        // input device bindings
        m_isPlayer2 = p.m_isMenuPlayer2;

        InputDevice device = m_isPlayer2 ? InputSystem.SecondaryInputDevice : InputSystem.MasterInputDevice;
        // Three empty lists are created before CopyBindings fills them by ref, one per binding
        // set.
        m_arBindings = new List<InputBindings.InputBinding>[3];
        for( int i=0; i < 3; ++i)
        {
            m_arBindings[i] = new List<InputBindings.InputBinding>();
        }
        device.CopyBindings(ref m_arBindings);


    }

    public bool ConfirmAnyChanges(MenuPanel p)
    {
        // True when the device's current bindings no longer match the MenuReady snapshot.
        return ! m_device.CompareBindings(ref m_arBindings);
    }

    public void ApplySettings()
    {
        // Nothing is saved unless SystemServices and its online service are both available.
        SystemServices c = Game.Acquire<SystemServices>();
        if (c == null)
        {
            return;
        }
        
        MIVIRO.IOnlineService os = c.OnlineService;
        if (os == null)
        {
            return;
        }
        
        string fullpath = FilePaths.PersistentDataPath + "/" + FilePaths.KeyBindingsFileName;
        InputSystem.SaveInputConfig(fullpath); 
        // The saved bindings become the snapshot, so leaving the menu keeps them.
        MenuReady(m_keyBindingsMenu);
    }
    
    public void ResetToCurrent()
    {
        // Puts the snapshot back onto the device, undoing unsaved edits.
        m_device.RestoreBindings(ref m_arBindings);
    }
    
    public void ResetToDefault()
    {
        // Reloads from FilePaths.InputConfigFilename, not from the key bindings file that
        // ApplySettings writes.
        InputSystem.LoadInputConfig(FilePaths.InputConfigFilename);
    }

    void Update()
    {
        InputDevice device = m_isPlayer2 ? InputSystem.SecondaryInputDevice : InputSystem.MasterInputDevice;
        if (m_device != device)
        {
            m_device = device;
        }

        // only for mouse/keyboard device
        if (device is MouseAndKeyboardInputDevice)
        { 
            // Labels are rewritten every frame, so they show the new primary key right after a
            // rebind.
            SetKeyBindingSelectionText(0, InputAction.Action.Vertical, 1.0f);
            SetKeyBindingSelectionText(1, InputAction.Action.Vertical, -1.0f);
            SetKeyBindingSelectionText(2, InputAction.Action.Horizontal, -1.0f);
            SetKeyBindingSelectionText(3, InputAction.Action.Horizontal, 1.0f);
            SetKeyBindingSelectionText(4, InputAction.Action.Jump);
            SetKeyBindingSelectionText(5, InputAction.Action.Special);
            SetKeyBindingSelectionText(6, InputAction.Action.Interact);
            SetKeyBindingSelectionText(7, InputAction.Action.Toggle);
            SetKeyBindingSelectionText(8, InputAction.Action.Insight);
        }
    }
    
    /// <summary>
    /// Writes the friendly name of the action's primary key into the row's first option title and,
    /// if one exists, its label.
    /// </summary>
    void SetKeyBindingSelectionText(int idx, InputAction.Action action)
    {
        MenuList ml = m_keyBindingsMenu.GetMenuOption<MenuList>(idx);
        if (ml != null)
        {
            KeyCode c = m_device.FindPrimaryKeyCode(action);
            
            string kbs = KeyCodeUtils.GetKeyFriendlyName(c, /*forScript=*/true);
            ml.m_selectionOptions[0].m_title = kbs;
            if(ml.m_selectionOptions[0].m_label != null)
            { 
                ml.m_selectionOptions[0].m_label.text = kbs;
            }
        }
    }
    /// <summary>
    /// Same as the overload above, but for an axis action, where the value selects the direction.
    /// </summary>
    void SetKeyBindingSelectionText(int idx, InputAction.Action action, float val)
    {
        MenuList ml = m_keyBindingsMenu.GetMenuOption<MenuList>(idx);
        if (ml != null)
        {
            KeyCode c = m_device.FindPrimaryKeyCode(action, val);
            
            string kbs = KeyCodeUtils.GetKeyFriendlyName(c, /*forScript=*/true);
            ml.m_selectionOptions[0].m_title = kbs;
            if(ml.m_selectionOptions[0].m_label != null)
            { 
                ml.m_selectionOptions[0].m_label.text = kbs;
            }
        }        
    }
    
    public void OnListSelected(MenuList list)
    {
        MenuPanel p = GetComponent<MenuPanel>();
        int idx = p.GetSelectedButtonIndex();

        // Opens the key prompt; the chosen key arrives later through OnSystemNotification, which
        // reads the selected row index again.
        ErrorHandler.Instance.PushError(ErrorHandler.ErrorDialogType.PromptForKeyBinding);
        
        MenuList ml = m_keyBindingsMenu.GetMenuOption<MenuList>(idx);
        
        KeyCode c = m_device.FindPrimaryKeyCode(m_bindableActions[idx], m_bindableValues[idx]);
        string kbs = KeyCodeUtils.GetKeyFriendlyName(c, /*forScript=*/true);
        ErrorHandler.Instance.ShowExtras(ml.m_title.text, kbs);            
    }
}
