/*
 * Keeps video and subtitle preferences in static fields shared by every instance, so the static
 * Load can fill them from the save serializer before any menu exists, and the ShowSubtitles
 * properties can be read anywhere. When the attached video-settings MenuPanel raises MenuReady,
 * the stored values are pushed into its MenuList options. Selections flow back through
 * OnListSelected or ApplySettings into the statics and are written out by Save. ConfirmAnyChanges
 * compares the menu against the statics to tell whether anything differs. Update reacts to the
 * static resolution flag by rebuilding the UI and the active zone's letterbox and camera overlays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VideoSettings : MonoBehaviour {
	private static int m_fullscreen;
	/// <summary>
	/// Subtitle values store the chosen MenuList option index, where 0 means shown;
	/// ShowSubtitlesGame tests for 0, so any other index hides them.
	/// </summary>
	private static int m_showSubtitlesGame;
	private static int m_showSubtitlesInsights;
	public MenuPanel m_videoSettings;

    /// <summary>
    /// These are setting indices. OnListSelected adds the menu offset to the selected button index
    /// and compares the sum against them, so with an offset of 2 the default game and insight
    /// subtitle entries sit at menu positions 0 and 1.
    /// </summary>
    public int m_resolutionIndex;
    public int m_fullScreenIndex = 1;
    public int m_gameSubtitlesIndex = 2;
    public int m_insightSubtitlesIndex = 3;

    /// <summary>
    /// MenuReady fills this when a listed resolution matches the screen; until then its width and
    /// height are 0, which Save treats as unset.
    /// </summary>
    private static Resolution m_currentResolution;
    private static bool m_resolutionChanged = false;

    public static string VIDEO_RESOLUTION_WIDTH = "VIDEO_RESOLUTION_WIDTH";
    public static string VIDEO_RESOLUTION_HEIGHT = "VIDEO_RESOLUTION_HEIGHT";
    public static string VIDEO_FULLSCREEN = "VIDEO_FULLSCREEN";
    public static string VIDEO_SUBTITLES_GAME = "VIDEO_SUBTITLES_GAME";
    public static string VIDEO_SUBTITLES_INSIGHTS = "VIDEO_SUBTITLES_INSIGHTS";

    public static int MinResolutionX;
    public static int MinResolutionY;

	public static bool ShowSubtitlesGame { 
		get{ return m_showSubtitlesGame == 0;} 
	}
	/// <summary>
	/// Setting this turns insight subtitles on regardless of the stored choice, without changing
	/// the value that is saved.
	/// </summary>
	public static bool ShowSubtitlesInsights { 
		get{ return (m_showSubtitlesInsights == 0  || m_forceSubtitles);} 
	}
	
	private static bool m_forceSubtitles =false;
	public static bool ForceInsightSubtitles
	{
		set{m_forceSubtitles = value;}
	}
	
	private void Awake()
	{
		m_videoSettings.MenuReady += new MenuPanel.MenuReadyHandler(MenuReady);
	}
	
	private void OnDestroy()
	{
		// Removing a new delegate works because delegates for the same target and method compare
		// equal.
		m_videoSettings.MenuReady -= new MenuPanel.MenuReadyHandler(MenuReady);
	}
	
    private void Update() 
    {

        if (m_resolutionChanged)
        {
            // The flag is cleared first so the rebuild runs once per change. Deactivating and
            // reactivating the UIManager object makes its components run their disable and enable
            // callbacks.
            m_resolutionChanged = false;
            MenuPanel.RefreshCurrentMenu();

            UIManager mgr = Game.AcquireComponent<UIManager>();
            mgr.gameObject.SetActive(false);
            mgr.gameObject.SetActive(true);

            // Only the active zone is searched, so letterboxes and overlays outside it are not
            // reset.
            Letterbox lb = ZoneManager.Instance.ActiveZoneObject.GetComponentInChildren<Letterbox>();
            if (lb != null)
            {
                lb.Reset();
            }
            // close loop between resolution change and CameraOverlay
            CameraOverlay[] cams = ZoneManager.Instance.ActiveZoneObject.GetComponentsInChildren<CameraOverlay>();
            for (int i = 0; i < cams.Length; ++i)
            {
                cams[i].ResetDimensions();
            }
        }

    }

    /// <summary>
    /// Appends to the caller's list without clearing it. Resolutions smaller than MinResolutionX by
    /// MinResolutionY are dropped. The list is then padded to at least two entries by repeating the
    /// first reported resolution; for example, if only 1920x1080 passes and the device reports
    /// 1280x720 first, the result is 1920x1080, 1280x720.
    /// </summary>
    public static void GetValidScreenResolutions(ref List<Resolution> validResolutions)
    {
        Resolution[] allResolutions = BELVONIADeviceCapabilities.GetScreenResolutions();
        for (int i = 0; i < allResolutions.Length; ++i)
        {
            //Only use the resolutions that are large enough.
            if (allResolutions[i].height >= MinResolutionY && allResolutions[i].width >= MinResolutionX)
            {
                validResolutions.Add(allResolutions[i]);
            }
        }
        while (validResolutions.Count < 2)
        {
            // This check ends the loop when the device reports no resolutions, leaving the list
            // empty.
            if (allResolutions.Length < 1)
            {
                break;
            }
        	validResolutions.Add(allResolutions[0]);
        }
    }

    private void MenuReady(MenuPanel p)
    {
        List<Resolution> validResolutions = new List<Resolution>();
        GetValidScreenResolutions(ref validResolutions);

        string[] resolutions = new string[validResolutions.Count];
        // Stays 0 when no listed resolution equals the current screen size, and
        // m_currentResolution then keeps its previous value.
        int resolutionIndex = 0;

        for (int i = 0; i < validResolutions.Count; ++i)
        {
            resolutions[i] = validResolutions[i].width + "x" + validResolutions[i].height;

            if (Screen.width == validResolutions[i].width)
            {
                if (Screen.height == validResolutions[i].height)
                {
                    m_currentResolution = validResolutions[i];
                    resolutionIndex = i;
                }
            }
        }

        MenuPanel myMenu = GetComponent<MenuPanel>();

		int offset = 0;
		{
			offset = 2;
		}
        // With offset 2 and the default indices 2 and 3, the subtitle lists are read from menu
        // positions 0 and 1, and the stored value is used directly as the option index.
        MenuList gsMenu = myMenu.GetMenuOption<MenuList>(m_gameSubtitlesIndex-offset);
        gsMenu.SetSelectedIndex(m_showSubtitlesGame);
		
        MenuList isMenu = myMenu.GetMenuOption<MenuList>(m_insightSubtitlesIndex-offset);
        isMenu.SetSelectedIndex(m_showSubtitlesInsights);
		
        if (offset == 0)
        {
        	MenuList resMenu = myMenu.GetMenuOption<MenuList>(m_resolutionIndex);
         	resMenu.SetSelectedIndex(resolutionIndex);

        	m_fullscreen = Screen.fullScreen ? 0 : 1;
       	 	MenuList fsMenu = myMenu.GetMenuOption<MenuList>(m_fullScreenIndex);
        	fsMenu.SetSelectedIndex(m_fullscreen);
        }

    }

    public void OnListSelected(MenuList list)
    {
        MenuPanel myMenu = GetComponent<MenuPanel>();
        int index = myMenu.GetSelectedButtonIndex();

		int offset = 0;
		{
			offset = 2;
		}
		// Converts the menu button position back to a setting index; for example, button 1 plus
		// offset 2 gives 3, the insight subtitle setting.
		index+=offset;
        MenuList.MenuListOption option = list.Selected;

        if (index == m_resolutionIndex)
        {
            SetResolution(option);
        }
        else if (index == m_fullScreenIndex)
        {
            SetFullScreen(option);
        }
		else if (index == m_gameSubtitlesIndex)
        {
            m_showSubtitlesGame = option.m_index;
        }
		else if (index == m_insightSubtitlesIndex)
        {
            m_showSubtitlesInsights = option.m_index;
        }
        // Every selection is saved at once, even when the index matches no setting.
        Save();
    }

    private void SetResolution(MenuList.MenuListOption resOption)
    {
	}

    private void SetFullScreen(MenuList.MenuListOption fsOption)
    {
    }

    public static void Load()
    {
        SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();

        if (saveLoadManager == null)
        {
            return;
        }

        GamestateSerializer serializer = saveLoadManager.GetSerializer();
        if (serializer == null)
        {
            return;
        }
		
		// Each value is read only when its key exists, so a missing key leaves the current static
		// value in place.
		if (serializer.HasKey(VIDEO_FULLSCREEN))
        {
            m_fullscreen = serializer.LoadInt(VIDEO_FULLSCREEN);
        }
		
		if (serializer.HasKey(VIDEO_SUBTITLES_GAME))
		{
			m_showSubtitlesGame = serializer.LoadInt(VIDEO_SUBTITLES_GAME);
		}
		
		
		if (serializer.HasKey(VIDEO_SUBTITLES_INSIGHTS))
		{
			m_showSubtitlesInsights = serializer.LoadInt(VIDEO_SUBTITLES_INSIGHTS);
		}
		else
		{
			//No settings saved and we are not English, default insights to On.
			if (SystemLanguageUtils.GetSystemLanguageShortString() == "en")
			{
                // building for demo .. defaults to true
			    if ( MIVIRO.Build.DemoBuild )
			    {
                    m_showSubtitlesInsights = 0;
			    }
			    else 
			    {
                    // Full English builds default insights to index 1, which ShowSubtitlesInsights
                    // reads as hidden; demo builds and other languages use 0, which means shown.
                    m_showSubtitlesInsights = 1; 
                }
			}
			else
			{
				m_showSubtitlesInsights  = 0;
			}
		}
    }

    private void Save()
	{
        SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();

        if (saveLoadManager == null)
        {
            return;
        }

        GamestateSerializer serializer = saveLoadManager.GetSerializer();
        if (serializer == null)
        {
            return;
        }

        // A zero width or height means MenuReady has not recorded a matching resolution, so the
        // current screen resolution is saved instead.
        if (m_currentResolution.height == 0 || m_currentResolution.width == 0)
        {
            m_currentResolution = Screen.currentResolution;
        }
        serializer.Save(VIDEO_RESOLUTION_HEIGHT, m_currentResolution.height);
        serializer.Save(VIDEO_RESOLUTION_WIDTH, m_currentResolution.width);
        serializer.Save(VIDEO_FULLSCREEN, m_fullscreen);
		serializer.Save(VIDEO_SUBTITLES_GAME, m_showSubtitlesGame);
		serializer.Save(VIDEO_SUBTITLES_INSIGHTS, m_showSubtitlesInsights);
        serializer.Commit();
		
		
		// Commit writes through the serializer, and PlayerPrefs.Save then flushes the prefs on
		// platforms that support them.
		if ( PlatformCaps.SupportsPlayerPrefs() )
		{
            PlayerPrefs.Save();
        }
    }


    /// <summary>
    /// Copies the subtitle selections from the menu into the statics and saves them. Save already
    /// commits, and the later serializer lookup commits a second time.
    /// </summary>
    public void ApplySettings()
    {
				
        int offset = 0;
		{
			offset = 2;
		}
		
		MenuPanel myMenu = GetComponent<MenuPanel>();
        MenuList gsMenu = myMenu.GetMenuOption<MenuList>(m_gameSubtitlesIndex-offset);
        m_showSubtitlesGame = gsMenu.Selected.m_index;
		
        MenuList isMenu = myMenu.GetMenuOption<MenuList>(m_insightSubtitlesIndex-offset);
        m_showSubtitlesInsights = isMenu.Selected.m_index;

        if (offset == 0)
        {		                
        	MenuList resMenu = myMenu.GetMenuOption<MenuList>(m_resolutionIndex);
        	SetResolution(resMenu.Selected);

        	MenuList fsMenu = myMenu.GetMenuOption<MenuList>(m_fullScreenIndex);
        	SetFullScreen(fsMenu.Selected);
        }

		Save();

        SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();

        if (saveLoadManager == null)
        {
            return;
        }

        GamestateSerializer serializer = saveLoadManager.GetSerializer();
        if (serializer == null)
        {
            return;
        }

        serializer.Commit();    
    }

    /// <summary>
    /// Returns true at the first menu option whose selection differs from the stored setting and
    /// false when all of them match. It only reads and stores nothing.
    /// </summary>
    public bool ConfirmAnyChanges(MenuPanel p)
    {		
      
        int offset = 0;
		{
			offset = 2;
		}
        MenuList myMenu = null;
        if(offset==0)
        {
        	myMenu=p.GetMenuOption<MenuList>(m_resolutionIndex);

        	string[] width_height = myMenu.Selected.m_title.Split('x');
        
        	int width = int.Parse(width_height[0]);
        	int height = int.Parse(width_height[1]);

        	if (Screen.width != width || Screen.height != height)
        	{
       		    return true;
        	}

        	myMenu=p.GetMenuOption<MenuList>(m_fullScreenIndex);
        	bool fs = myMenu.Selected.m_yes;
        	if (fs != Screen.fullScreen)
        	{
            	return true;
        	}
        }
        // Subtitle choices are compared as option indices, matching how OnListSelected and
        // ApplySettings store them.
        myMenu=p.GetMenuOption<MenuList>(m_gameSubtitlesIndex-offset);
        int gs = myMenu.Selected.m_index;
        if (gs != m_showSubtitlesGame)
        {
            return true;
        }
        
        myMenu=p.GetMenuOption<MenuList>(m_insightSubtitlesIndex-offset);
        int ins = myMenu.Selected.m_index;
        if (ins != m_showSubtitlesInsights)
        {
            return true;
        }

        return false;
    }
	
}
