/*
 * Runs a horizontal carousel-style menu list that shows one option at a time and cycles through
 * the rest with left and right input, or hands control to an NGUI popup list when one exists among
 * its children. Populate picks an option builder by MenuListAction. Each builder fills
 * m_selectionOptions and calls Init, which rebuilds one child widget per option under m_grid and
 * shows only the one at m_index. LeftSelection and RightSelection fade and slide the current and
 * next widgets by one grid cell and report upward with SendMessageUpwards, while SetSelectedIndex
 * jumps straight to an entry. m_index is the shared cursor into m_options, m_selectionOptions and
 * the popup items, so it must stay inside whichever list is in use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MIVIRO;

/// <summary>
/// Menu item that keeps a selected option index and shows that option either through its own
/// sliding widgets or through a child UIPopupList.
/// </summary>
public class MenuList : MenuPanelItem
{
    public UILabel m_title;
    public UIGrid m_grid;
    /// <summary>
    /// Set by Populate to the kind of list that was built last.
    /// </summary>
    public MenuListAction m_type;

    /// <summary>
    /// Data for each entry, indexed in step with m_options once Init has run.
    /// </summary>
    public MenuListOption[] m_selectionOptions;
    /// <summary>
    /// Template cloned once per option by Init. Its clones need TweenAlpha and TweenPosition for
    /// the slide animations, and a MenuListSelection component.
    /// </summary>
    public UIWidget m_selectionPrefab;
    /// <summary>
    /// Left and right arrow labels. Init reads two entries here and hides both when there are fewer
    /// than two options.
    /// </summary>
    public UILabel[] m_selectionArrows;

    /// <summary>
    /// Serializable, so options can also be authored in the inspector and not only by the Populate
    /// builders.
    /// </summary>
    [System.Serializable]
    public class MenuListOption
    {
        /// <summary>
        /// Not set by the builders. The Selected getter writes the current position here before
        /// returning the option.
        /// </summary>
        public int m_index;
        public string m_title;
        public string m_titleKey;
        public string m_texture;
        public Insight.InsightEntry m_insight;
        public int m_levelIndex;
        public int m_checkpointIndex;
		/// <summary>
		/// Flag set on one entry by most builders. On resolution lists it is set on every real
		/// entry and left false on the padding copy.
		/// </summary>
		public bool m_yes;
        /// <summary>
        /// Filled by Init with the label of the widget created for this option, so callers can
        /// change the text later.
        /// </summary>
        public UILabel m_label;
		/// <summary>
		/// Payload the builders attach, such as the Language or SaveGame object, for callers to
		/// read back from Selected.
		/// </summary>
		public System.Object m_dataObject;
        /// <summary>
        /// Compared with plain string equality by SelectItemMatchingDataString.
        /// </summary>
        public string m_dataString;
    }

    public enum MenuListAction
    {
        ScreenResolution,
        Chapters,
        SaveGames,
        Insights,
        YesNo,
        OnOff,
        Languages,
        PlayerMode,
        VSync,
        Quality,
        ControlType,
        InvertedOptions,
        KeyBinding,
        HighLow,
        Shadows,
        VideoPreset,
    }

    /// <summary>
    /// Current selection. It indexes m_options and m_selectionOptions in carousel mode, and the
    /// popup items in popup mode.
    /// </summary>
    public int m_index;
    /// <summary>
    /// Pixel height Init gives every created option widget. Populate sets it before any builder
    /// runs.
    /// </summary>
    private float m_height;
    private bool m_init;
    /// <summary>
    /// Read by the arrow handlers and OnHover. Changing it alone does not repaint the item.
    /// </summary>
    private bool m_disabled;
    /// <summary>
    /// Widgets in display order. It is filled by Awake or by Init, and the arrow handlers wrap
    /// m_index over its count.
    /// </summary>
    private List<UIWidget> m_options = new List<UIWidget>();
    public UIPopupList m_popupList;
    /// <summary>
    /// Target tint for the colour tweens while hovered and enabled.
    /// </summary>
    public Color m_activeColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

    /// <summary>
    /// Picks the mode once. With a popup, changes from the popup feed OnPopupValueChanged. Without
    /// one, option widgets already present under this item are collected.
    /// </summary>
    void Awake()
    {
        m_popupList = GetComponentInChildren<UIPopupList>();
        if( m_popupList != null )
        {
            EventDelegate.Add( m_popupList.onChange, OnPopupValueChanged );
        }
        else
        {
            m_options.Clear();

            // Falls back to a grid above this item when none was assigned.
            if( m_grid == null )
                m_grid = GetComponentInParent<UIGrid>();

            MenuListSelection[] options = GetComponentsInChildren<MenuListSelection>();
            // Sorts by GameObject name with string comparison, so the list order follows the
            // children's names and not their order in the hierarchy.
            Array.Sort( options, delegate( MenuListSelection x, MenuListSelection y ) { return x.name.CompareTo( y.name ); } );
            foreach( MenuListSelection entry in options )
            {
                UIWidget widget = entry.GetComponent<UIWidget>();
                // A selection without a UIWidget is logged and skipped, so m_options can end up
                // shorter than the number of MenuListSelection children.
                if( widget == null )
                {
                    Debug.LogError( "[" + Time.frameCount + "] " + this.GetType() + "::Awake menu selection is missing required widget" );
                    continue;
                }
                m_options.Add( widget );
            }
        }
    }
    
	/// <summary>
	/// Rebuilds the visible options from m_selectionOptions. It needs m_grid, m_selectionPrefab and
	/// m_height ready, and m_index must already point at a valid option, because that option is
	/// shown at once.
	/// </summary>
	public void Init()
	{
		// Destroys the old option children first, so calling Init again does not stack duplicate
		// widgets.
		Clear();

	    UIManager manager = Game.AcquireComponent<UIManager>();
		m_title.bitmapFont = manager.m_fontUISmall;
		

	    for( int i=0; i < m_selectionOptions.Length; i++ )
	    {
	        // One child per option, named with its position so the name sort in Awake would keep
	        // the same order.
	        GameObject selection = NGUITools.AddChild( m_grid.gameObject, m_selectionPrefab.gameObject ) as GameObject;
	        selection.name = "SelectionOption_" + i;
	        selection.SetActive( true );

            UILabel label = selection.GetComponentInChildren<UILabel>();
            if( label != null )
            {
                label.text = m_selectionOptions[i].m_title;
                // Keeps the label on the option data so it can be reached later through Selected.
                m_selectionOptions[i].m_label = label;
            }

	        MenuListSelection menuSelection = selection.GetComponent<MenuListSelection>();
	        menuSelection.m_levelIndex = m_selectionOptions[i].m_levelIndex;
	        
	        UILocalize localize = selection.GetComponentInChildren<UILocalize>();
	        if( localize != null )
	        {
	            // When the prefab carries a UILocalize, its key comes from the option. An option
	            // without a key, such as a chapter or resolution, gets a null key.
	            localize.key = m_selectionOptions[i].m_titleKey;
	        }

			UIWidget widget = selection.GetComponent<UIWidget>();
			// Every option starts invisible. Only the one at m_index is made visible below.
			widget.alpha = 0.0f;
			widget.height = (int)m_height;
			m_options.Add( widget );
		}
		
		// A single option leaves nothing to cycle to, so both arrows are hidden. For example, the
		// key binding list has exactly one option.
		if( m_selectionOptions.Length < 2 )
		{
		    for( int i=0; i < 2; i++ )
		        m_selectionArrows[i].gameObject.SetActive( false );
		}
		
		// The true argument also reaches labels on inactive children, such as the arrows hidden
		// just above.
		UILabel[] labels = GetComponentsInChildren<UILabel>( true );
		foreach( UILabel label in labels )
		{
			label.bitmapFont = manager.m_fontUISmall;
		}
		
        m_options[m_index].alpha = 1.0f;
        // Puts the selected widget at the grid origin, which the slide tweens in LeftSelection and
        // RightSelection then use as their starting x.
        m_options[m_index].transform.localPosition = new Vector3(0,0,0);

        UIPanel panel = GetComponentInChildren<UIPanel>();
        if ( panel != null )
        {
            panel.depth = 1;
        }

        // Makes one grid cell as wide as the parent panel, so a slide of one cellWidth moves an
        // option fully out of view.
        UIPanel parent = m_grid.transform.parent.GetComponent<UIPanel>();
        if( parent != null )
        {
			m_grid.cellWidth = parent.width;
		}
		
		m_grid.Reposition();
		
		// force a hover repaint to fix any too early init
        OnHover( false );
	}

    /// <summary>
    /// Reads the child count once and then removes the first child on each pass, clearing the grid
    /// without walking indices that shift.
    /// </summary>
    private void Clear()
    {
        int childCount = m_grid.transform.childCount;
        for( int i = 0; i < childCount; i++ )
        {
            Transform t = m_grid.transform.GetChild( 0 );
            NGUITools.Destroy( t.gameObject );
        }
        m_options.Clear();
    }

    /// <summary>
    /// Sets hover visuals on every TweenColor and UILabel below this item. On is played forward and
    /// off is played in reverse over the same from and to colours.
    /// </summary>
    public void OnHover( bool on )
    {
        TweenColor[] colorTweens = GetComponentsInChildren<TweenColor>();
        foreach( TweenColor tween in colorTweens )
        {
            // Enabled and hovered tints from white to m_activeColor. Enabled but not hovered keeps
            // white at both ends, so nothing visibly changes.
            if( !m_disabled )
            {
                if( on )
                {
                    tween.to = m_activeColor;
                    tween.from = Color.white;
                }
                else
                {
                    tween.to = Color.white;
                    tween.from = Color.white;
                }
            }
            else
            {
                // A disabled item tweens between two greys whether or not it is hovered.
                tween.to = new Color(0.3f, 0.3f, 0.3f, 1f);
                tween.from = Color.gray;
            }

            if( on )
            {
                tween.GetComponent<TweenColor>().PlayForward();
            }
            else
            {
                tween.GetComponent<TweenColor>().PlayReverse();
            }
        }

        UILabel[] labels = base.gameObject.GetComponentsInChildren<UILabel>();
        foreach( UILabel label in labels )
        {
            
            // Only an enabled, hovered item gets a one-pixel white shadow on its labels. Every
            // other case clears the effect.
            if( on && !m_disabled )
            {
                label.effectStyle = UILabel.Effect.Shadow;
                label.effectDistance = new Vector2(1.0f, 1.0f);
                label.effectColor = Color.white;
            }
            else
            {
                label.effectStyle = UILabel.Effect.None;
            }
        }

    }

    /// <summary>
    /// Only stores the flag. Call OnHover afterwards if the tint should update straight away.
    /// </summary>
    public void Disable( bool d )
    {
        m_disabled = d;
    }    
    
    /// <summary>
    /// Moves the selection one step back, wrapping from the first option to the last.
    /// </summary>
    public void LeftSelection()
    {
		if( m_disabled ){ return; }

        // intercept with the popup list if we have one and isn't out of bounds
        if ( SetSelectedIndexPopup(m_index - 1) == true )
        {
            return;
        }

        // This check uses m_selectionOptions, but the wrap below uses m_options, so the two lists
        // must have the same length.
        if( m_selectionOptions.Length < 2 )
            return;

        AudioController.Play( "SFX_Menu_Slider" );

        // The outgoing widget fades from 1 to 0 while sliding one cell to the right.
        UIWidget selectedWidget = m_options[m_index].GetComponent<UIWidget>();
        TweenAlpha alphaTween = selectedWidget.GetComponent<TweenAlpha>();
        alphaTween.from = 1.0f;
        alphaTween.to = 0.0f;
        alphaTween.ResetToBeginning();
        alphaTween.PlayForward();

        TweenPosition positionTween = selectedWidget.GetComponent<TweenPosition>();
        positionTween.from = new Vector3( selectedWidget.transform.position.x, 0.0f );
        positionTween.to = new Vector3( selectedWidget.transform.position.x + m_grid.cellWidth, 0.0f );
        positionTween.ResetToBeginning();
        positionTween.PlayForward();

        // Wraps to the end. For example, with 3 options and m_index 0, the new index is 2.
        m_index--;
        if( m_index < 0 )
            m_index = m_options.Count-1;

        UIWidget newSelectedWidget = m_options[m_index].GetComponent<UIWidget>();
        TweenAlpha newAlphaTween = newSelectedWidget.GetComponent<TweenAlpha>();
        newAlphaTween.from = 0.0f;
        newAlphaTween.to = 1.0f;
        newAlphaTween.ResetToBeginning();
        newAlphaTween.PlayForward();

        TweenPosition newPositionTween = newSelectedWidget.GetComponent<TweenPosition>();
        // The incoming widget comes from one cell to the left of the outgoing widget's position
        // and slides into that spot.
        newPositionTween.from = new Vector3( selectedWidget.transform.position.x - m_grid.cellWidth, 0.0f );
        newPositionTween.to = new Vector3( selectedWidget.transform.position.x, 0.0f );
        newPositionTween.ResetToBeginning();
        newPositionTween.PlayForward();

        // Parents that do not handle OnListLeftSelection are ignored because of
        // DontRequireReceiver.
        SendMessageUpwards( "OnListLeftSelection", this, SendMessageOptions.DontRequireReceiver );
    }

    /// <summary>
    /// Mirror of LeftSelection. The outgoing widget slides left, the incoming one comes from the
    /// right, and the index wraps from the last option to 0.
    /// </summary>
    public void RightSelection()
    {
		if( m_disabled ){ return; }

        // intercept with the popup list if we have one and isn't out of bounds
        if ( SetSelectedIndexPopup(m_index + 1) == true )
        {
            return;
        }

        if ( m_selectionOptions.Length < 2 )
            return;

        AudioController.Play( "SFX_Menu_Slider" );

        UIWidget selectedWidget = m_options[m_index].GetComponent<UIWidget>();
        TweenAlpha alphaTween = selectedWidget.GetComponent<TweenAlpha>();
        alphaTween.from = 1.0f;
        alphaTween.to = 0.0f;
        alphaTween.ResetToBeginning();
        alphaTween.PlayForward();

        TweenPosition positionTween = selectedWidget.GetComponent<TweenPosition>();
        positionTween.from = new Vector3( selectedWidget.transform.position.x, 0.0f );
        positionTween.to = new Vector3( selectedWidget.transform.position.x - m_grid.cellWidth, 0.0f );
        positionTween.ResetToBeginning();
        positionTween.PlayForward();

        m_index++;
        // Wraps to the start. For example, with 3 options and m_index 2, the new index is 0.
        if( m_index >= m_options.Count )
            m_index = 0;

        UIWidget newSelectedWidget = m_options[m_index].GetComponent<UIWidget>();
        TweenAlpha newAlphaTween = newSelectedWidget.GetComponent<TweenAlpha>();
        newAlphaTween.from = 0.0f;
        newAlphaTween.to = 1.0f;
        newAlphaTween.ResetToBeginning();
        newAlphaTween.PlayForward();

        TweenPosition newPositionTween = newSelectedWidget.GetComponent<TweenPosition>();
        newPositionTween.from = new Vector3( selectedWidget.transform.position.x + m_grid.cellWidth, 0.0f );
        newPositionTween.to = new Vector3( selectedWidget.transform.position.x, 0.0f );
        newPositionTween.ResetToBeginning();
        newPositionTween.PlayForward();

        SendMessageUpwards( "OnListRightSelection", this, SendMessageOptions.DontRequireReceiver );
    }
    
    /// <summary>
    /// Sets the popup's value and m_index to the wrapped index. It returns false only when there is
    /// no popup, which tells callers to use the carousel path.
    /// </summary>
    public bool SetSelectedIndexPopup( int index )
    {
        if ( m_popupList == null )
        {
            return false;
        }
        else if ( m_popupList.items.Count == 0)
        {
            return true;
        }

        // The C# remainder keeps the sign of index, so negatives are shifted up. For example, with
        // 3 items, -1 % 3 is -1, which becomes 2, and 3 becomes 0.
        index %= m_popupList.items.Count;
        if ( index < 0 )
            index += m_popupList.items.Count;
        m_popupList.value = m_popupList.items[index];
        m_index = index;
        return true;
    }

    /// <summary>
    /// Selects the first option whose m_dataString equals data, through SetSelectedIndex. It
    /// returns false and changes nothing when no option matches.
    /// </summary>
    public bool SelectItemMatchingDataString(string data)
    {
        for (int i = 0; i < m_selectionOptions.Length; i++)
        {
            if (m_selectionOptions[i].m_dataString == data)
            {
                SetSelectedIndex(i);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Handles a popup change by syncing m_index to the chosen item and having the nearest parent
    /// MenuPanel select this item.
    /// </summary>
    void OnPopupValueChanged()
    {
        // IndexOf gives -1 if the value is not among the items, and that -1 is stored in m_index
        // as is.
        int itemIdx = m_popupList.items.IndexOf(m_popupList.value);
        m_index = itemIdx;

        MenuPanel panel = NGUITools.FindInParents<MenuPanel>( transform );
        if( panel == null )
        {
            Debug.LogError( "No menu panel for " + name );
            return;
        }

        panel.SelectMenuItem( this.gameObject );
    }

    /// <summary>
    /// Exists only in popup mode, because it reads the popup's current string.
    /// </summary>
    public string value
    {
        get
        {
            return m_popupList.value;
        }
    }

    /// <summary>
    /// Selects a popup entry by its text. It logs and leaves the selection unchanged when there is
    /// no popup or when the text is not an item.
    /// </summary>
    public void SetSelectedOption( string opt )
    {
        if( m_popupList == null )
        {
            Debug.LogError( GetType() + "[" + name + "]::SetSelectedOption only implemented for popuplist items" );
            return;
        }

        int index = m_popupList.items.IndexOf( opt );
        if( index < 0 )
        {
            Debug.LogError( GetType() + "[" + name + "]::SetSelectedOption '" + opt + "' NOT FOUND" );
            return;
        }

        SetSelectedIndex( index );
    }

    /// <summary>
    /// Jumps straight to an index. Tweens are given equal from and to values, so their end state
    /// shows at once with no visible slide. Popup mode hands off to SetSelectedIndexPopup.
    /// </summary>
    public void SetSelectedIndex( int index )
    {
        if ( SetSelectedIndexPopup(index) == true )
        {
            return;
        }

        // An index at or past the option count falls back to 0.
        if( index >= m_options.Count )
            index = 0;
        
		// m_index still holds the old selection here, so this widget is the one being hidden.
		UIWidget selectedWidget = m_options[m_index].GetComponent<UIWidget>();
        TweenAlpha alphaTween = selectedWidget.GetComponent<TweenAlpha>();
        // Pins the old widget at alpha 0 and parks it one cell to the left.
        alphaTween.from = 0.0f;
        alphaTween.to = 0.0f;
        alphaTween.ResetToBeginning();
        alphaTween.PlayForward();

        TweenPosition positionTween = selectedWidget.GetComponent<TweenPosition>();
        positionTween.from = new Vector3( selectedWidget.transform.position.x - m_grid.cellWidth, 0.0f );
        positionTween.to = new Vector3( selectedWidget.transform.position.x - m_grid.cellWidth, 0.0f );
        positionTween.ResetToBeginning();
        positionTween.PlayForward();

		// The cursor changes only after the old widget has been hidden. Assigning it earlier would
		// hide the new selection instead.
		m_index = index; 
        UIWidget newSelectedWidget = m_options[m_index].GetComponent<UIWidget>();
        TweenAlpha newAlphaTween = newSelectedWidget.GetComponent<TweenAlpha>();
        // Pins the new widget at alpha 1 where it already is.
        newAlphaTween.from = 1.0f;
        newAlphaTween.to = 1.0f;
        newAlphaTween.ResetToBeginning();
        newAlphaTween.PlayForward();

        TweenPosition newPositionTween = newSelectedWidget.GetComponent<TweenPosition>();
		newPositionTween.from = new Vector3( newSelectedWidget.transform.position.x, 0.0f );
		newPositionTween.to = new Vector3( newSelectedWidget.transform.position.x, 0.0f );
        newPositionTween.ResetToBeginning();
        newPositionTween.PlayForward();
    }

    /// <summary>
    /// Stores the height and list type and then runs the matching builder. Each builder ends in
    /// Init, so m_height must be set before the switch.
    /// </summary>
    public void Populate( MenuListAction action, float height )
    {
        m_height = height;
        m_type = action;
        switch( action )
        {
            case MenuListAction.Chapters:
                PopulateChapters();
                break;
            case MenuListAction.Insights:
                PopulateInsights() ;
                break;
            case MenuListAction.ScreenResolution:
                PopulateResolutions();
                break;
            case MenuListAction.OnOff:
                PopulateOnOff();
                break;
            case MenuListAction.YesNo:
                PopulateYesNo();
                break;
            case MenuListAction.Languages:
                PopulateLanguages();
                break;
            case MenuListAction.SaveGames:
                PopulateSaveGames();
                break;
            case MenuListAction.PlayerMode:
                PopulatePlayerMode();
                break;
            case MenuListAction.VSync:
                PopulateVSync();
                break;
            case MenuListAction.Quality:
                PopulateQuality();
                break;
            case MenuListAction.ControlType:
                PopulateControlTypes();
                break;
            case MenuListAction.InvertedOptions:
                PopulateInvertAxis();
                break;
            case MenuListAction.KeyBinding:
                PopulateKeyBinding();
                break;
            case MenuListAction.HighLow:
                PopulateHighLow();
                break;
            case MenuListAction.Shadows:
                PopulatShadows();
                break;
            case MenuListAction.VideoPreset:
                PopulateVideoPreset();
                break;
        }
    }


    /// <summary>
    /// Builds one option per level known to ZoneManager, with its title and level index.
    /// </summary>
    void PopulateChapters()
    {
        var levelManager = Game.Acquire<ZoneManager>();
        // Without a ZoneManager, the previous options are kept and only Init runs again. Unlike
        // the other builders, m_index is not reset here.
        if( levelManager != null )
        {
            var levels = levelManager.Levels;
            m_selectionOptions = new MenuListOption[levels.Count];
            int i = 0;
            
            foreach( ZoneManager.SceneEntry level in levels )
            {
                MenuListOption option = new MenuListOption();
                option.m_levelIndex = level.m_index;
                option.m_title = level.m_title;
                m_selectionOptions[i++] = option;
            }
        }
        Init();
    }

    /// <summary>
    /// Builds one option per Insight entry. The options carry no title or key, so their labels show
    /// an empty title.
    /// </summary>
    void PopulateInsights()
    {
        var entries = Insight.Insights;
        m_selectionOptions = new MenuListOption[entries.Count];
        int j = 0;
        
        foreach( Insight.InsightEntry entry in entries )
        {
            MenuListOption option = new MenuListOption();
            option.m_insight = entry;
            m_selectionOptions[j++] = option;
        }

        m_index = 0;
        Init();
    }
    
    /// <summary>
    /// Lists the device's screen resolutions as "width x height" entries and then selects the one
    /// matching the current screen.
    /// </summary>
    void PopulateResolutions()
    {
        Resolution[] resolutions = BELVONIADeviceCapabilities.GetScreenResolutions();
		Resolution currentResolution = Screen.currentResolution;
        
        // Reserves at least two slots, so arrows and sliding stay available even with a single
        // resolution. For example, 1 resolution gives size 2, and 5 give 5.
        int size = resolutions.Length < 2 ? 2 : resolutions.Length;
        
        m_selectionOptions = new MenuListOption[size];
        int selectionIndex = 0;
        
        for( int i = 0; i < resolutions.Length;i++ )
        {
            MenuListOption option = new MenuListOption();
            option.m_title = resolutions[i].width + "x" + resolutions[i].height;
            option.m_yes = true;
            m_selectionOptions[i] = option;
			// Matching needs both width and height. If several entries match, the last one wins,
			// and with no match the selection stays at 0.
			if(currentResolution.width == resolutions[i].width && currentResolution.height == resolutions[i].height )
			    selectionIndex = i;
        }
        
        // With one real resolution, the second slot becomes a copy carrying the same title, so
        // cycling shows the same text again.
        if( m_selectionOptions.Length == 2 && resolutions.Length == 1 )
        {
            MenuListOption option = new MenuListOption();
            option.m_title = m_selectionOptions[0].m_title;
            m_selectionOptions[1] = option;
        }
		
		// Init needs a valid m_index to show an option. The current resolution is applied
		// afterwards with SetSelectedIndex.
		m_index = 0;
        Init();
		SetSelectedIndex( selectionIndex );
    }

    /// <summary>
    /// Lists the available languages with upper-cased names, and keeps each Language on its option
    /// for the caller to read back.
    /// </summary>
    void PopulateLanguages()
    {
        MIVIRO.Localization localize = Game.Acquire<MIVIRO.Localization>();
        List<Language> avail = localize.GetAvailableLanguages();
        m_selectionOptions = new MenuListOption[avail.Count];
        int j = 0;
        int selected = 0;
        foreach( MIVIRO.Language language in avail )
        {
            MenuListOption option = new MenuListOption();
            option.m_title = language.m_name.ToUpper();
            option.m_titleKey = language.m_key;
            option.m_dataObject = language;
            // The option whose long code equals the current language becomes the selection after
            // Init. If none match, the first option stays selected.
            if( language.m_longcode == localize.CurrentLanguage )
                selected = j;
            m_selectionOptions[j++] = option;
        }


        m_index = 0;
        Init();
        SetSelectedIndex(selected);
    }

    /// <summary>
    /// Fixed two-entry list with Yes first, which is the entry flagged with m_yes.
    /// </summary>
    void PopulateYesNo()
    {
        m_selectionOptions = new MenuListOption[2];
        MenuListOption option = new MenuListOption();
        option.m_yes = true;
        option.m_title = "Yes";
        option.m_titleKey = "UI.Yes";
        m_selectionOptions[0] = option;

        option = new MenuListOption();
        option.m_title = "No";
        option.m_titleKey = "UI.No";
        m_selectionOptions[1] = option;

        m_index = 0;
        Init();
    }

    /// <summary>
    /// Fixed two-entry list with On first, which is the entry flagged with m_yes.
    /// </summary>
    void PopulateOnOff()
    {
        m_selectionOptions = new MenuListOption[2];
        MenuListOption option = new MenuListOption();
        option.m_title = "On";
        option.m_titleKey = "UI.On";
        option.m_yes = true;
        m_selectionOptions[0] = option;

        option = new MenuListOption();
        option.m_title = "Off";
        option.m_titleKey = "UI.Off";
        m_selectionOptions[1] = option;

        m_index = 0;
        Init();
    }

    /// <summary>
    /// One option per saved game from SaveLoadManager, titled with its upper-cased name and
    /// carrying the SaveGame itself.
    /// </summary>
    void PopulateSaveGames()
    {
        SaveLoadManager manager = Game.AcquireComponent<SaveLoadManager>();
        List<SaveGame> avail = manager.GetSavedGames();
        m_selectionOptions = new MenuListOption[avail.Count];
        int j = 0;
        foreach( SaveGame game in avail )
        {
            MenuListOption option = new MenuListOption();
            option.m_title = game.m_name.ToUpper();
            option.m_dataObject = game;
            m_selectionOptions[j++] = option;
        }

        m_index = 0;
        Init();
    }

    /// <summary>
    /// Fixed list of solo and co-op, with solo first and flagged with m_yes.
    /// </summary>
    void PopulatePlayerMode()
    {
        m_selectionOptions = new MenuListOption[2];
        MenuListOption option = new MenuListOption();
        option.m_title = "SOLO";
        option.m_titleKey = "UI.Options.GameMode.SinglePlayer";
        option.m_yes = true;
        m_selectionOptions[0] = option;

        option = new MenuListOption();
        option.m_title = "COOP";
        option.m_titleKey = "UI.Options.GameMode.Coop";
        m_selectionOptions[1] = option;

        m_index = 0;
        Init();
    }

    /// <summary>
    /// Three entries in the order off, full, half. The titles are the localization keys themselves,
    /// so the visible text relies on UILocalize.
    /// </summary>
    void PopulateVSync()
    {
        m_selectionOptions = new MenuListOption[3];
        MenuListOption option = new MenuListOption();
        option.m_title = "UI.Off";
        option.m_titleKey = "UI.Off";
        option.m_yes = true;
        m_selectionOptions[0] = option;

        option = new MenuListOption();
        option.m_title = "UI.VideoSettings.Vsync.Full";
        option.m_titleKey = "UI.VideoSettings.Vsync.Full";
        m_selectionOptions[1] = option;

        option = new MenuListOption();
        option.m_title = "UI.VideoSettings.Vsync.Half";
        option.m_titleKey = "UI.VideoSettings.Vsync.Half";
        m_selectionOptions[2] = option;

        m_index = 0;
        Init();
    }

    /// <summary>
    /// Low first, then High, with Low flagged with m_yes.
    /// </summary>
    void PopulateQuality()
    {
        m_selectionOptions = new MenuListOption[2];
        MenuListOption option = new MenuListOption();
        option.m_title = "UI.VideoSettings.Quality.Low";
        option.m_titleKey = "UI.VideoSettings.Quality.Low";
        option.m_yes = true;
        m_selectionOptions[0] = option;

        option = new MenuListOption();
        option.m_title = "UI.VideoSettings.Quality.High";
        option.m_titleKey = "UI.VideoSettings.Quality.High";
        m_selectionOptions[1] = option;

        m_index = 0;
        Init();
    }

    /// <summary>
    /// Keyboard and mouse first and flagged with m_yes, then gamepad.
    /// </summary>
    void PopulateControlTypes()
    {
        m_selectionOptions = new MenuListOption[2];
        MenuListOption option = new MenuListOption();
        option.m_title = "UI.PC.InputSettings.KeyboardMouse";
        option.m_titleKey = "UI.PC.InputSettings.KeyboardMouse";
        option.m_yes = true;
        m_selectionOptions[0] = option;

        option = new MenuListOption();
        option.m_title = "UI.PC.InputSettings.Gamepad";
        option.m_titleKey = "UI.PC.InputSettings.Gamepad";
        m_selectionOptions[1] = option;

        m_index = 0;
        Init();
    }

    /// <summary>
    /// Here the second entry, Inverted, is the one flagged with m_yes, not the first.
    /// </summary>
    void PopulateInvertAxis()
    {
        m_selectionOptions = new MenuListOption[2];
        MenuListOption option = new MenuListOption();
        option.m_title = "UI.PC.InputSettings.Normal";
        option.m_titleKey = "UI.PC.InputSettings.Normal";
        m_selectionOptions[0] = option;

        option = new MenuListOption();
        option.m_title = "UI.PC.InputSettings.Inverted";
        option.m_titleKey = "UI.PC.InputSettings.Inverted";
        option.m_yes = true;
        m_selectionOptions[1] = option;

        m_index = 0;
        Init();
    }

    /// <summary>
    /// Single-entry list, so Init hides both arrows and the arrow handlers return early outside
    /// popup mode.
    /// </summary>
    void PopulateKeyBinding()
    {
        m_selectionOptions = new MenuListOption[1];
        MenuListOption option = new MenuListOption();
        option.m_title = "W";
        option.m_titleKey = "W";
        m_selectionOptions[0] = option;
        m_index = 0;
        Init();
    }

    /// <summary>
    /// High first and flagged with m_yes, then Low.
    /// </summary>
    void PopulateHighLow()
    {
        m_selectionOptions = new MenuListOption[2];
        MenuListOption option = new MenuListOption();
        option.m_title = "High";
        option.m_titleKey = "UI.High";
        option.m_yes = true;
        m_selectionOptions[0] = option;

        option = new MenuListOption();
        option.m_title = "Low";
        option.m_titleKey = "UI.Low";
        m_selectionOptions[1] = option;
        m_index = 0;
        Init();
    }

    /// <summary>
    /// Three entries in the order soft, hard, off, with soft flagged with m_yes.
    /// </summary>
    void PopulatShadows()
    {
        m_selectionOptions = new MenuListOption[3];
        MenuListOption option = new MenuListOption();

        option.m_title = "Soft";
        option.m_titleKey = "UI.Shadow.Soft"; 
        option.m_yes = true;
        m_selectionOptions[0] = option;

        option = new MenuListOption();
        option.m_title = "Hard";
        option.m_titleKey = "UI.Shadow.Hard";
        m_selectionOptions[1] = option;

        option = new MenuListOption();
        option.m_title = "Off";
        option.m_titleKey = "UI.Off";
        m_selectionOptions[2] = option;

        m_index = 0;
        Init();
    }
    
    /// <summary>
    /// Three presets in the order quality, performance, custom, with quality flagged with m_yes.
    /// </summary>
    void PopulateVideoPreset()
    {
        m_selectionOptions = new MenuListOption[3];
        MenuListOption option = new MenuListOption();
        option.m_title = "Quality";
        option.m_titleKey = "UI.Preset.Quality";
        option.m_yes = true;
        m_selectionOptions[0] = option;

        option = new MenuListOption();
        option.m_title = "Performance";
        option.m_titleKey = "UI.Preset.Performance";
        m_selectionOptions[1] = option;
        
        option = new MenuListOption();
        option.m_title = "Custom";
        option.m_titleKey = "UI.Preset.Custom";
        m_selectionOptions[2] = option;

        m_index = 0;
        Init();
    }

	//
	// getters
	//
	public MenuListOption Selected
	{
		// Writes the current position into the option before returning it, so callers can read
		// both the data and its index. m_index must be a valid index into m_selectionOptions.
		get { m_selectionOptions[m_index].m_index = m_index; return m_selectionOptions[m_index]; }
	}
}
