using UnityEngine;
using System;
using System.Collections.Generic;

using MIVIRO.UI;

public class MenuPanelRuntimeSetup : MenuPanel
{
    private float m_maxCellHeight = 50.0f;
    
    public override void SetupMenu(bool top)
    {
        AdjustCellHeightForScreen();
        
        ClearMenuItems ();
        ConfigureMenuTitle ( top, m_cellHeight );
        AddMenuItems ();
        
    }

    protected override void DoReset()
    {
        if ( m_menu == null )
            return;

        if (m_menu != null)
        {
            int count = m_menu.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                Transform obj = m_menu.transform.GetChild(0);
                NGUITools.Destroy(obj.gameObject);
            }
        }
    }

    private float gridCellWidth
    {
        get
        {
            UIGrid grid = m_menu.GetComponent<UIGrid>();
            if ( grid == null ) 
                return 0.0f;
            return grid.cellWidth;
        }
        set
        {
            UIGrid grid = m_menu.GetComponent<UIGrid>();
            if ( grid == null ) 
                return;
            grid.cellWidth = value;
        }
    }
    private float gridCellHeight
    {
        get
        {
            UIGrid grid = m_menu.GetComponent<UIGrid>();
            if ( grid == null ) 
                return 0.0f;
            return grid.cellHeight;
        }
        set
        {
            UIGrid grid = m_menu.GetComponent<UIGrid>();
            if ( grid == null ) 
                return;
            grid.cellHeight = value;
        }
    }

    private void AdjustCellHeightForScreen()
    {
        float cellHeight = ((float)Screen.height) / 20.0f;
        if ( m_maxCellHeight < cellHeight )
            cellHeight = m_maxCellHeight;
        if ( !m_fullScreen )
            gridCellHeight = cellHeight;
        else
            gridCellHeight = Screen.height / 8;
        
        m_cellHeight = cellHeight;
    }
    
    private void ConfigureMenuTitle ( bool top, float cellHeight )
    {
        bool addedChild = false;
        if (m_menuTitlePrefab != null)
        {
            GameObject o = m_menuTitlePrefab.gameObject;
            if (m_menuTitlePrefab.transform.parent == null)
            {
                o = NGUITools.AddChild(m_menu.gameObject, m_menuTitlePrefab.gameObject);
                addedChild = true;
            }
            o.name = "!" + o.name;
            m_menuTitleInstance = o.GetComponent<UILabel>();
            m_menuTitleInstance.text = m_title.ToUpper();
            
            if ( addedChild )
            {
                m_menuTitleInstance.width = (int)gridCellWidth;
                m_menuTitleInstance.height = (int)gridCellHeight;

                m_menuTitleInstance.SetAnchor(m_menu.transform);
                m_menuTitleInstance.leftAnchor.relative = 0;
                m_menuTitleInstance.leftAnchor.absolute = 0;
                m_menuTitleInstance.rightAnchor.relative = 1;
                m_menuTitleInstance.rightAnchor.absolute = 1;
                m_menuTitleInstance.topAnchor.target = null;
                m_menuTitleInstance.bottomAnchor.target = null;
                m_menuTitleInstance.ResetAndUpdateAnchors();
            }
            
            UILocalize localize = o.GetComponent<UILocalize>();
            
            if (localize != null)
            {
                localize.key = m_titleKey;
            }
            
        }
        else
        {
            m_menuTitleInstance = GetComponentInChildren<UILabel>();
            if (m_menuTitleInstance != null)
            {
                m_menuTitleInstance.text = m_title;
                if (top == true)
                {
                    m_menuTitleInstance.depth = m_confirmTopButtonLayer++;
                }
            }
            UILocalize localize = GetComponent<UILocalize>();
            if (localize != null)
            {
                localize.key = m_titleKey;
            }
        }
        
        // fix title height if not still set via anchors
        UIWidget widget = m_menuTitleInstance != null ? m_menuTitleInstance.GetComponent<UIWidget>() : null;
        if ( widget != null )
        {
            if ( widget.topAnchor.target == null && widget.bottomAnchor.target == null )
                widget.height = (int)cellHeight + 2;
        }
    }

    private void AddMenuSlider(MenuOption item)
    {
        MenuSlider slider = AddMenuItem<MenuSlider>(m_menuSliderPrefab, item);
        
        slider.m_title.text = item.m_name.ToUpper();
        UILocalize localize = slider.m_title.GetComponent<UILocalize>();
        
        if (localize != null)
        {
            localize.key = item.m_nameKey;
        }
        
        UIWidget w = slider.GetComponent<UIWidget>();
        w.SetAnchor(m_menu.gameObject);
          w.leftAnchor.relative = 0;
          w.leftAnchor.absolute = 0;
          w.rightAnchor.relative = 1;
          w.rightAnchor.absolute = 1;
          w.topAnchor.target = null;
          w.bottomAnchor.target = null;
          w.ResetAndUpdateAnchors();
        w.height = (int)gridCellHeight;
    }
    
    private void AddMenuList(MenuOption item)
    {
        MenuList list = AddMenuItem<MenuList>(m_menuListPrefab, item);
    
        list.m_title.text = item.m_name.ToUpper();
        UILocalize localize = list.m_title.GetComponent<UILocalize>();

        if (localize != null)
        {
            localize.key = item.m_nameKey;
        }
    
        list.m_option = item;
    
        list.Populate(item.m_listType, m_cellHeight);
    
        UIWidget w = list.GetComponent<UIWidget>();
        w.SetAnchor(m_menu.gameObject);
          w.leftAnchor.relative = 0;
          w.leftAnchor.absolute = 0;
          w.rightAnchor.relative = 1;
          w.rightAnchor.absolute = 1;
          w.topAnchor.target = null;
          w.bottomAnchor.target = null;
          w.ResetAndUpdateAnchors();
        w.height = (int)gridCellHeight;
        
        list.m_confirmActionPrefab = item.m_confirmPrefab;
    }

    private void AddMenuItems()
    {
        for (int i = 0; i < m_menuOptions.Length; i++)
        {
            MenuOption item = m_menuOptions[i];

            if ( item.m_type == MenuOptionAction.PopMenu )
                m_returnIndex = i;

            if ((Application.isPlaying) && (ZoneManager.Instance.ActiveZoneObject) && (item.m_hideInScrimshaw == true))
            {
                Zone scrimshawCheck = ZoneManager.Instance.ActiveZoneObject;

                if (scrimshawCheck.IsScrimshaw == true)
                {
                    continue;
                }
            }

            if (item.hideOnActivePlatform)
            {
                continue;
            }
            
            if ( item.m_style == MenuOptionStyle.Slider )
                AddMenuSlider(item);
            else if ( item.m_style == MenuOptionStyle.List )
                AddMenuList(item);   
            else if ( item.m_style == MenuOptionStyle.ScrollList )
            {
                i = PopulateScrollList(i, item);
                m_menuOptionsDisplayed.Add(item);
            }
            else if ( item.m_style == MenuOptionStyle.Button )
                CreateMenuButton(item);
        }
        
        UIGrid grid = m_menu.GetComponent<UIGrid>();
        if ( grid != null )
        {
            grid.sorting = UIGrid.Sorting.Alphabetic;
            grid.repositionNow = true;
        }
    }
    
    private int PopulateScrollList(int i, MenuOption option)
    {
        switch ( option.m_type )
        {
            case MenuOptionAction.Insight:
            {
                return PopulateInsights(i);
            }
            case MenuOptionAction.LoadSavedGame:
            {
            }
            break;
            case MenuOptionAction.LoadChapters:
            {
                return PopulateChapters(i);
            }
        }
        return i;
    }
    
    private int PopulateInsights(int i)
    {
        SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
        saveLoadManager.InsightUnlocked("1", false, true);
        saveLoadManager.InsightUnlocked("2", false, true);
        
        List<Insight.InsightEntry> insights = Insight.Insights;
        
        // New menu options
        List<MenuOption> menuOptions = new List<MenuOption>();
        List<Insight.UnlockedInsight> unlockedInsights = saveLoadManager.GetUnlockedInsights();
        int latestUnlockedInsightIndex = saveLoadManager.GetLatestInsightUnlockedIndex( unlockedInsights );
        Insight.UnlockedInsight latestUnlockedInsight = null;
        if ( unlockedInsights.Count > 0 )
            latestUnlockedInsight = unlockedInsights[latestUnlockedInsightIndex];
        
        int initialButtonSelection = -1;
        if (Screen.width > 1000)
        {
            gridCellWidth = (float)(Screen.width / 3.5f);
        }
        else
        {
            gridCellWidth = (float)(Screen.width / 2.5f);
        }
        
        for ( int j = 0; j < insights.Count; j++ )
        {
            Insight.InsightEntry insight = insights[j];
            MenuOption menuOption = new MenuOption();
            menuOption.m_type = MenuOptionAction.Insight;
            
            Insight.UnlockedInsight unlockedInsight = null;
            foreach ( Insight.UnlockedInsight unlocked in unlockedInsights )
            {
                if ( unlocked.m_id == insight.m_id )
                {
                    unlockedInsight = unlocked;
                    break;
                }
            }
            
            bool remoteVideoMake = false;
#if REMOTE_VIDEO_MAKE
            remoteVideoMake = true;
#endif
            if ( unlockedInsight != null || remoteVideoMake )
            {
                if ( unlockedInsight == latestUnlockedInsight )
                    initialButtonSelection = i;
        
                menuOption.m_nameKey = insight.m_title;
                menuOption.m_name = insight.m_title;
                MenuButton menuButton = CreateMenuButton(menuOption, true);
                if ( menuButton == null )
                    continue;
                menuButton.m_menuAction = MenuOptionAction.Insight;
                menuButton.m_unlockedInsight = unlockedInsight;
                menuButton.SetLocked(false);
                menuButton.m_date.gameObject.SetActive(true);
                menuButton.m_date.text = string.Empty;
                
                if ( unlockedInsight!=null && unlockedInsight.m_amountViewed <= 0.001f )
                {
                    menuButton.SetNew(true);
                }
                else
                {
                    menuButton.SetNew(false);
                }
                
                menuButton.SetTexture(insight.m_thumbnail);
                
                MenuList.MenuListOption listOption = new MenuList.MenuListOption();
                listOption.m_insight = insight;
                menuButton.m_menuListOption = listOption;
            }
            else
            {
                menuOption.m_nameKey = insight.m_title;
                menuOption.m_name = insight.m_title;
                menuOption.m_type = MenuOptionAction.Nothing;
                MenuButton menuButton = CreateMenuButton(menuOption, true);
                menuButton.m_menuAction = MenuOptionAction.Nothing;
                
                menuButton.SetLocked(true);
                
                menuButton.SetTexture(insight.m_thumbnail);
                
                MenuList.MenuListOption listOption = new MenuList.MenuListOption();
                listOption.m_insight = insight;
                menuButton.m_menuListOption = listOption;
            }
            menuOptions.Add(menuOption);
            m_menuOptionsDisplayed.Add(menuOption);
        }
        
        m_menuOptions = menuOptions.ToArray();
        
        m_menuSubtitlePrefab.text = unlockedInsights.Count + " / " + insights.Count + " UNLOCKED";
        
        MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
        if ( localization != null )
        {
            string unlockedLocalised = localization.GetString("UI.CulturalContent.Unlocked");
            if ( unlockedLocalised.CompareTo("?") != 0 )
            {
                m_menuSubtitlePrefab.text = unlockedInsights.Count + " / " + insights.Count + " " + unlockedLocalised;
            }
            m_menuTitlePrefab.text = localization.GetString("UI.CulturalInsights");
        }
        
        m_initialButtonSelection = initialButtonSelection;
        return i;
    }
    
    private int PopulateChapters(int index)
    {
        List<MenuOption> menuOptions = new List<MenuOption>();
        
        if (Screen.width > 1000)
        {
            gridCellWidth = (float)(Screen.width / 3.5f);
        }
        else
        {
            gridCellWidth = (float)(Screen.width / 2.5f);
        }
        
        ZoneManager zoneManager = Game.Acquire<ZoneManager>();
        if ( zoneManager != null )
        {
            List<ZoneManager.SceneEntry> levels = zoneManager.Levels;
            SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
            List<string> unlockedChapters = saveLoadManager.GetUnlockedChapterIds();
        
            int latestUnlockedChapterIndex = saveLoadManager.GetLatestChapterUnlockedIndex( unlockedChapters );
            string latestUnlockedChapter = null;
            if ( unlockedChapters.Count > 0 )
                latestUnlockedChapter = unlockedChapters[latestUnlockedChapterIndex];
            
            int initialButtonSelection = 0;
            int unlockedChapterIndex = 0;
            for ( int i = 0; i < levels.Count; i++ )
            {
                ZoneManager.SceneEntry entry = levels[i];
                if ( !entry.m_chapterSelect )
                    continue;

                string checkUnlock = null;
                foreach ( string unlocked in unlockedChapters )
                {
                    string stringId = entry.idString;
                    if ( unlocked == stringId )
                    {
                        checkUnlock = unlocked;
                        break;
                    }
                }

                MenuOption menuOption = new MenuOption();
                menuOption.m_type = MenuOptionAction.LoadChapter;
                if ( string.IsNullOrEmpty(checkUnlock) && !levels[i].m_alwaysUnlocked && !BELVONIATestingSettings.ForceUnlockAllChapters() )
                {
                    menuOption.m_nameKey = "UI.InsightMenu.Locked";
                    menuOption.m_name = "UI.InsightMenu.Locked";
                }
                else
                {
                    menuOption.m_nameKey = entry.m_title;
                    menuOption.m_name = entry.m_title;

                    if ( checkUnlock == latestUnlockedChapter )
                        initialButtonSelection = unlockedChapterIndex;

                    unlockedChapterIndex++;

                    MenuButton menuButton = CreateMenuButton(menuOption, true);
                    menuButton.m_menuAction = MenuOptionAction.LoadChapters;
                    menuButton.SetTexture ( entry.m_thumb );
                    menuButton.m_menuData = entry.m_index;

                    MenuList.MenuListOption listOption = new MenuList.MenuListOption();
                    listOption.m_levelIndex = entry.m_index;
                    
                    if ( string.IsNullOrEmpty(checkUnlock) )
                    {
                        if ( i != 0 )
                        {
                            menuButton.SetLocked(true);
                            listOption.m_title = entry.m_title;
                            menuButton.m_menuAction = MenuOptionAction.Nothing;
                        }
                    }
                    menuButton.m_menuListOption = listOption;
                    
                    menuOptions.Add(menuOption);
                    m_menuOptionsDisplayed.Add(menuOption);
                }
            }
        
            MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
            if ( localization != null )
            {
                m_menuTitlePrefab.text = localization.GetString("UI.ChapterSelect");
            }
            
            m_menuOptions = menuOptions.ToArray();

            m_initialButtonSelection = initialButtonSelection;
        }
        
        return index;
    }
    
    private MenuButton CreateMenuButton(MenuOption item, bool horz = false, bool top = false)
    {
        
        SaveLoadManager saveLoadManager = null;
        UIManager uiManager = null;
        
        // HACK: Hide menu entries as appropriate based on current save 
        //       info and so on.
        if (Application.isPlaying)
        {
            saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
            if ( item.m_enableIfSavegameExists && !saveLoadManager.HasSaveGame() && !BELVONIATestingSettings.ForceUnlockAllChapters())
            {
                return null;
            }
            
            uiManager = Game.AcquireComponent<UIManager>();
            if ( item.m_isCredits && uiManager.CreditsShowing )
            {
                return null;
            }
            
            if ( !PlayerManager.IsTwoPlayer && item.m_onlyShowIn2PlayerMode )
            {
                return null;
            }
            
            if ( item.hideOnActivePlatform )
            {
                return null;
            }
            
            if ( item.m_showOnPerformanceWarning && !uiManager.PerformanceWarning )
            {
                return null;
            }
            
        }
        
        MenuButton menuButton = AddMenuItem<MenuButton>(m_menuButtonPrefab, item);
        
        menuButton.m_label.text = item.m_nameKey;
        menuButton.m_menuData = item.m_levelIndex;
        menuButton.m_menuAction = item.m_type;
        menuButton.m_menuObject = item.m_pushMenu;
        menuButton.m_confirmActionPrefab = item.m_confirmPrefab;
        menuButton.m_insight = item.m_insight;
        menuButton.m_option = item;
        
        if ( item.m_showOnPerformanceWarning && uiManager != null && uiManager.PerformanceWarning )
        {
            menuButton.SetNew(true);
        }

        UILocalize localize = menuButton.GetComponentInChildren<UILocalize>() as UILocalize;
        if( localize == null )    localize = menuButton.gameObject.AddComponent<UILocalize>();
        
        if (!string.IsNullOrEmpty(item.m_nameKey))
        {
            localize.key = item.m_nameKey;
        }
        else
        {
            localize.key = item.m_name;
        }

        UILabel label = menuButton.GetComponentInChildren<UILabel>() as UILabel;
        if (label)
        {
            label.depth = top ? m_confirmTopButtonLayer : m_topButtonLayer;
        }
        
        if ( item.m_type == MenuOptionAction.AchievementChapters && saveLoadManager != null )
        {
            localize.enabled = false;
            float percentageUnlocked = saveLoadManager.GetTotalChapterPercentageUnlocked();
            label.text = "GAME COMPLETE: " + (int)(percentageUnlocked*100.0f) + "%";
        }
        if ( item.m_type == MenuOptionAction.AchievementInsights && saveLoadManager != null )
        {
            localize.enabled = false;
            float percentageWatched = saveLoadManager.GetTotalInsightPercentageWatched();
            label.text = "INSIGHTS WATCHED: " + (int)(percentageWatched*100.0f) + "%";
        }
        if ( item.m_type == MenuOptionAction.TotalPlaytime && saveLoadManager != null )
        {
            localize.enabled = false;
            saveLoadManager.SavePlayTime();
            float playTime = saveLoadManager.GetPlayTime();
            label.text = "TIME PLAYED: " + (int)playTime + " seconds";
        }
        
        UIWidget w = menuButton.GetComponent<UIWidget>();
        if ( !horz )
        {
            w.height = (int)gridCellHeight;
        }
        else
        {
            w.width = ((int)gridCellWidth) - 100;
            w.height = (int)gridCellHeight;
        }
        
        if (Application.isPlaying)
        {
            if ( item.m_checkForNewInsights && saveLoadManager.HasUnviewedInsights() )
            {
                menuButton.SetNew(true);
            }
            
            if (GameObjectSingleton<GamestateManager>.Instance.CinematicMode && item.m_hideInScrimshaw)
            {
                menuButton.m_disabled = true;
            }
            
            if ( item.m_disabledIfNoPlayer2 && InputSystem.SecondaryInputDevice == null )    // Note: The secondary input device (not main device) is queried as the main device should be overriden by the active virtual device (i.e. virtual controller) if running on a mobile device
            {
                menuButton.m_disabled = true;
            }
        }
        
        UIWidget widget = menuButton.GetComponent<UIWidget>();
        widget.height = (int)m_cellHeight;
        
        return menuButton;
    }
}
