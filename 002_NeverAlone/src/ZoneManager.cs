/*
 * Holds the level list read from the menu JSON file, tracks which zone is active and loads scenes
 * asynchronously. The constructor reads the zone definitions and the scene list and builds an
 * Idle/Loading state machine, which OnUpdate ticks each frame. Zones call RegisterZone or
 * ActivateZone to become active, and OnUpdate raises ZoneReady once after each change. LoadScene
 * marks the upcoming scene and starts LoadSceneRoutine, which holds the new scene unactivated once
 * it is ready. LaunchScene then lets it activate; the routine calls it itself when autoLaunch is
 * set, or the caller does so after SceneLoadComplete.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ZoneManager : GameSystem
{
	/// <summary>
	/// One level row from the menu file: m_index is the scene build index that gets loaded, while
	/// id is matched against the active zone id.
	/// </summary>
	[Serializable]
	public class SceneEntry
	{
		string m_idString;

		int m_id;

		public string m_title;
		public int m_index;
		public string m_thumb;
		public bool m_chapterSelect;
		public string m_presenceString;
		public bool m_alwaysUnlocked;
		public string m_loadingKey;
		public string m_attrKey;
		public string m_insightId;
		public string m_insightsContained;
		public bool m_playable;

		public MIVIRO.Achievement m_unlockedAchv;
		public MIVIRO.Achievement m_insightAchv;

		public SceneEntry(string title, int index, int id, string thumb, bool chapterSelect, string presenceString, bool alwaysUnlocked, string loadingKey, string attrKey, string insightId, string insightsContained, bool playable, MIVIRO.Achievement unlockedAchv, MIVIRO.Achievement insightAchv)
		{
			m_title = title;
			m_index = index;
			m_id = id;
			m_thumb = thumb;
			m_chapterSelect = chapterSelect;
			m_presenceString = presenceString;
			m_alwaysUnlocked = alwaysUnlocked;
			m_loadingKey = loadingKey;
			m_attrKey = attrKey;
			m_insightId = insightId;
			m_insightsContained = insightsContained;
			m_playable = playable;
			m_unlockedAchv = unlockedAchv;
			m_insightAchv = insightAchv;
		}
		public string idString
		{
			get
			{
				// Converted from m_id on first read and cached for later reads.
				if(String.IsNullOrEmpty(m_idString))
				{
					m_idString = m_id.ToString();
				}
				return m_idString;
			}
		}
		public int id
		{
			get
			{
				return m_id;
			}
		}
	}

	/// <summary>
	/// Sentinel shared by scene indices and zone ids; m_upcomingSceneIndex holds it whenever no
	/// load is pending.
	/// </summary>
	public const int s_invalidSceneIndex = -1;

	ZoneDefList m_zoneDefList;
	List<SceneEntry> m_levels = new List<SceneEntry>();
	/// <summary>
	/// OnUpdate compares m_activeZone with m_lastActiveZone so that ZoneReady is raised once per
	/// change.
	/// </summary>
	int m_activeZone = -1;
	int m_lastActiveZone = -1;
	Zone m_activeZoneObject;
	int m_intermediarySceneIndex = -1;
	bool logZoneManagerEvents = false;

	ZoneManagerStateMachine m_stateMachine;

	/// <summary>
	/// Only the state machine reads this; LoadScene and LoadSceneRoutine never set it and track
	/// their own load in m_loadSceneOperation.
	/// </summary>
	AsyncOperation m_levelLoadProgress;
	public AsyncOperation LevelLoadProgress { get { return m_levelLoadProgress; } set { m_levelLoadProgress = value; } }
	ConsoleVariable m_zoneDebug;

	public List<SceneEntry> Levels
	{
		get
		{
			return m_levels;
		}
	}

	/// <summary>
	/// Linear search by build index that returns the first match, or null.
	/// </summary>
	public SceneEntry GetSceneEntryForLevelIndex(int index)
	{
		List<SceneEntry> levels = Levels;
		for (int i=0; i<levels.Count; i++)
		{
			if(levels[i].m_index == index)
			{
				return levels[i];
			}
		}
		return null;
	}

	public SceneEntry GetSceneEntryForLevelId(int id)
	{
		List<SceneEntry> levels = Levels;
		for (int i=0; i<levels.Count; i++)
		{
			if(levels[i].id == id)
			{
				return levels[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null when no entry has that build index.
	/// </summary>
	public string GetChapterIdForLevelIndex(int index)
	{
		SceneEntry sceneEntry = GetSceneEntryForLevelIndex(index);
		if(sceneEntry == null)
		{
			return null;
		}
		return sceneEntry.idString;
	}

	public static ZoneManager Instance
	{
		get
		{
			return Game.Acquire<ZoneManager>();
		}
	}

	public ZoneDefList Zonelist
	{
		get
		{
			return m_zoneDefList;
		}
		set
		{
		}
	}

	public int ActiveZone
	{
		get
		{
			return m_activeZone;
		}
		set
		{
			// Setting the zone that was last reported resets m_lastActiveZone, so the next
			// OnUpdate still sees a change. Example: zone 5 has been reported (last = 5); setting
			// ActiveZone = 5 makes last -1, then OnUpdate sees -1 != 5 and raises ZoneReady again.
			if (m_lastActiveZone == value)
			{
				m_lastActiveZone = -1;
			}
			m_activeZone = value;
			// ZoneActivated fires on every set, even when the value is unchanged or -1.
			GameEventManager.Instance.FireEvent(GameEvent.ZoneActivated, null, GameEventManager.DefaultGameEventArgs);
		}
	}

	public Zone ActiveZoneObject
	{
		get
		{
			return m_activeZoneObject;
		}
	}

	public delegate void ZoneEventHandler(ZoneEventArgs args);
	public ZoneEventHandler ZoneEventOccurred;

    public ZoneManager()
	{
		// The zone definitions and scene list are loaded before the state machine is built, and
		// the machine starts in Idle.
		m_zoneDefList = new ZoneDefList(FilePaths.ZoneDefsFilename);
		LoadSceneList();

		m_stateMachine = new ZoneManagerStateMachine(this);
		m_stateMachine.AddState(ZoneManagerState.Idle, new ZoneManagerStateIdle());
		m_stateMachine.AddState(ZoneManagerState.Loading, new ZoneManagerStateLoading());
		m_stateMachine.ActiveState = ZoneManagerState.Idle;

		m_upcomingSceneIndex = s_invalidSceneIndex;
	}

    public override void OnStart()
    {
		m_zoneDebug = new ConsoleVariable("zone_debug");
    }

	public override void OnDrawDebugGUI()
    {
        // Draws nothing unless the zone_debug console variable is 1 or higher.
        if ( m_zoneDebug.Integer < 1 )
            return;

		Rect zoneManagerRect = new Rect( Screen.width * 0.75f, 25f, Screen.width * 0.24f, 120f );
		GUI.Box(zoneManagerRect, "Zone Manager");

		GUI.Label( new Rect(zoneManagerRect.x, zoneManagerRect.y + 20f, zoneManagerRect.width, 25f), "State: " + m_stateMachine.ActiveState.ToString());
		if (m_stateMachine.ActiveState == ZoneManagerState.Loading)
		{
			// The Idle state only switches to Loading once m_levelLoadProgress is non-null.
			GUI.Label( new Rect(zoneManagerRect.x, zoneManagerRect.y + 40f, zoneManagerRect.width, 25f), "Progress: " + m_levelLoadProgress.progress.ToString());
		}
	}

	public void NoOp()
	{
	}

	/// <summary>
	/// Passed to JSONFile.Load together with HandleJSONObject; it clears m_levels so that a reload
	/// starts from an empty list.
	/// </summary>
	public void DataFileOpened()
	{
		m_levels.Clear();
	}

	/// <summary>
	/// Turns one JSON object into a SceneEntry, or records it as the intermediary loading scene;
	/// any missing key falls back to the default given here.
	/// </summary>
	public void HandleJSONObject(JSONObject obj)
	{
		string title = JSONUtil.GetString(obj, "TITLE", "");
		int index = StringUtils.StringToInteger(JSONUtil.GetString(obj, "INDEX", ""));
		int id = StringUtils.StringToInteger(JSONUtil.GetString(obj, "ID", ""));
		string thumb = JSONUtil.GetString(obj, "THUMBNAIL", "");
		bool chapterSelect = JSONUtil.GetBool(obj, "CHAPTERSELECT", false);
		string presenceString = JSONUtil.GetString(obj, "PRESENCESTRING", "");
		bool alwaysUnlocked = JSONUtil.GetBool(obj, "ALWAYSUNLOCKED", false);
		string loadingKey = JSONUtil.GetString(obj, "LOADINGSTRING", "");
		string attrKey = JSONUtil.GetString(obj, "LOADINGATTRIBUTIONSTRING", "");
		string insightId = JSONUtil.GetString(obj, "INSIGHTID", "");
		string insightsContained = JSONUtil.GetString(obj, "INSIGHTSCONTAINED", "");
		bool playable = JSONUtil.GetBool(obj, "PLAYABLE", false);
		bool intermediary = JSONUtil.GetBool(obj, "INTERMEDIARY", false);

		// INSIGHTACHV is read into unlockedAchv and UNLOCKEDACHV into insightAchv, and the
		// constructor call below swaps them back. As a result SceneEntry.m_unlockedAchv holds
		// UNLOCKEDACHV and m_insightAchv holds INSIGHTACHV, so both places must change together.
		MIVIRO.Achievement unlockedAchv = (MIVIRO.Achievement)JSONUtil.GetInt(obj, "INSIGHTACHV", (int)MIVIRO.Achievement.NONE);
		MIVIRO.Achievement insightAchv = (MIVIRO.Achievement)JSONUtil.GetInt(obj, "UNLOCKEDACHV", (int)MIVIRO.Achievement.NONE);

		// Intermediary rows never enter m_levels, and when several are marked, the last one read
		// wins.
		if (intermediary)
		{
			m_intermediarySceneIndex = index;
		}
		else
		{
			SceneEntry data = new SceneEntry(title, index, id, thumb, chapterSelect, presenceString, alwaysUnlocked, loadingKey, attrKey, insightId, insightsContained, playable, insightAchv, unlockedAchv);
			m_levels.Add(data);
		}
	}

	public void LoadSceneList()
	{
		JSONFile menu = new JSONFile();
		menu.Load(FilePaths.MenuPath, DataFileOpened, HandleJSONObject);
	}

	void LogZoneManagerEvent(string msg)
	{
		if (logZoneManagerEvents)
		{
		    Debug.Log(TimeUtil.CurrentTime + ": ZVT " + msg);
		}
	}

	public void OnLoad()
	{

	}

	/// <summary>
	/// The state machine ticks before the zone check. A change to -1 raises no ZoneReady, but
	/// m_lastActiveZone still follows it, so a later real zone is reported.
	/// </summary>
	public override void OnUpdate()
	{
		m_stateMachine.Update();

		if (m_lastActiveZone != m_activeZone)
		{
			m_lastActiveZone = m_activeZone;
			if (m_activeZone != s_invalidSceneIndex)
			{
				GameEventManager.Instance.FireEvent(GameEvent.ZoneReady, null, GameEventManager.DefaultGameEventArgs);
			}
		}
	}

	public void ResetActiveZone( )
	{
		ActiveZone = -1;
        // Handlers receive false and -1, since ActiveZone was just reset.
        if ( ZoneEventOccurred != null ) 
		{
            ZoneEventOccurred( new ZoneEventArgs( false, m_activeZone, false ) );
        }
	}

    /// <summary>
    /// Always returns false, whatever ActivateZone returns.
    /// </summary>
    public bool RegisterZone( Zone zone )
    {
		ActiveZone = zone.ZoneID;
		ActivateZone(zone);

        return false;
    }

	public bool InDefaultZone
	{
		get
		{
			return m_activeZone == Zonelist.FindDefaultZone();
		}
	}

    /// <summary>
    /// Clears the active zone whichever zone is passed, and only a null zone is ignored. The fields
    /// are written directly, so no ZoneActivated event fires.
    /// </summary>
    public void UnregisterZone( Zone zone )
    {
        if ( zone == null )
            return;

		m_activeZone = -1;
		m_activeZoneObject = null;
    }

    /// <summary>
    /// ActiveZone is set before the handlers run, so they see the new id; ReportActiveZone then
    /// copies the zone's map name into the game state. Always returns true.
    /// </summary>
    public bool ActivateZone( Zone zone )
    {
		ActiveZone = zone.ZoneID;
		m_activeZoneObject = zone;

		if ( ZoneEventOccurred != null ) 
		{
            ZoneEventOccurred( new ZoneEventArgs( true, m_activeZone, false ) );
		}

		ReportActiveZone();

        return true;
    }

	public void ReportActiveZone()
	{
		// The lookup is by zone id; the cast gives null both for an unknown id and for a result
		// that is not a ZoneDef.
		ZoneDef zoneDef = Instance.Zonelist.FindByID(m_activeZone) as ZoneDef;
		if(zoneDef == null)
		{
			// Don't update Game State with bogus data
			return;
		}
	
		GamestateManager.Instance.ActiveZoneName = zoneDef.Mapname;
	}

	public void ListLevels()
	{
		foreach (SceneEntry entry in m_levels)
		{
			Debug.Log(entry.m_title + "\t" + entry.m_index);
		}
	}

	/// <summary>
	/// Here index is a position in m_levels, not a build index, and an out-of-range position gives
	/// -1.
	/// </summary>
	public int GetChapterIdByIndex(int index)
	{
		if(index < 0 || index >= m_levels.Count)
		{
			return s_invalidSceneIndex;
		}
		return m_levels[index].id;
	}
	
	/// <summary>
	/// Returns the entry's build index m_index, not its list position, or -1 when no id matches.
	/// </summary>
	public int GetChapterIndexById(int id)
	{
		for( int i = 0; i < m_levels.Count; i++ )
		{
			if( m_levels[i].id == id )
			{
				return m_levels[i].m_index;
			}
		}
		return s_invalidSceneIndex;
	}

	/// <summary>
	/// index is a menu position, and the entry's build index is what gets loaded; an out-of-range
	/// position is ignored without any message.
	/// </summary>
	public void LoadZoneByMenuIndex(int index)
	{
		if (index < 0 || index >= m_levels.Count)
		{ return; }

		int level = m_levels[index].m_index;
		DebugConsole console = Game.Acquire<DebugConsole>();
		console.AddText("Load level: " + level);

		LoadScene(level);
	}

	public void LoadNextZone()
	{
		if (m_activeZone == s_invalidSceneIndex)
		{ return; }

		// Zone ids and level ids share one numbering: the current entry is the one whose id equals
		// the active zone.
		int currentLevel = m_levels.FindIndex(delegate(SceneEntry level) { return level.id == m_activeZone; });

		DebugConsole dcon = Game.Acquire<DebugConsole>();

		// An active zone with no matching entry is only logged, and nothing loads.
		if (currentLevel == -1)
		{
			dcon.AddText("Current Active Zone: (" + m_activeZone + ") [" + currentLevel + "] (???)");
		}
		else
		{
			dcon.AddText("Current Active Zone: (" + m_activeZone + ") [" + currentLevel + "] (" + m_levels[currentLevel].m_index + ")");
			if (currentLevel + 1 < m_levels.Count)
			{
				dcon.AddText("Attempt Load Level: [" + (currentLevel + 1) + "] : " + m_levels[currentLevel + 1].m_index);
				LoadScene(m_levels[currentLevel + 1].m_index);
			}
			else if (m_levels.Count > 0)
			{
				// After the last entry this loads build index 0, not the first entry's m_index.
				LoadScene(0);
			}
		}
	}

	public int CurrentScene
	{
		get
		{
			return Application.loadedLevel;
		}
	}


	int m_upcomingSceneIndex;
	public int UpcomingScene
	{
		get
		{
			return m_upcomingSceneIndex;
		}
	}

	public bool IsLoadingScene
	{
		get
		{
			// True from LoadScene until LaunchScene resets the index.
			return (UpcomingScene != s_invalidSceneIndex);
		}
	}

	public bool InIntermediaryLoadingScene
	{
		get
		{
			// Always false when the menu file marks no intermediary scene.
			if (m_intermediarySceneIndex != s_invalidSceneIndex)
			{
				return CurrentScene == m_intermediarySceneIndex;
			}
			return false;
		}
	}

	public void LoadScene(int sceneIndex)
	{
		// By default the call goes through the intermediary scene and waits for LaunchScene.
		LoadScene(sceneIndex, false, true);
	}

	public void LoadScene(int sceneIndex, bool autoLaunch, bool loadIntermediateScene)
	{
		// Only one load may run at a time. A second call, even in the same frame, throws instead
		// of queuing, because m_upcomingSceneIndex is set before the routine starts.
		if (m_loadSceneOperation != null || IsLoadingScene)
		{
			if (Logging.logErrors)
			{
				Debug.LogWarning("ZoneManager.LoadScene - a scene is already being loaded!");
			}
			throw new InvalidOperationException("ZoneManager.LoadScene - a scene is already being loaded!");
		}

		// Valid indices run from 0 to levelCount - 1. With 5 scenes, index 5 gives 4 < 5 and
		// throws.
		if (sceneIndex < 0 || Application.levelCount - 1 < sceneIndex)
		{
			throw new ArgumentOutOfRangeException("ZoneManager.LoadScene - scene index[" + sceneIndex.ToString() + "] is out of range!");
		}

		m_upcomingSceneIndex = sceneIndex;
		Game.Instance.StartCoroutine( LoadSceneRoutine(sceneIndex, autoLaunch, loadIntermediateScene) );
	}

	public void LaunchScene()
	{
		// Needs the routine to have created the operation and reached 0.9 progress; a call made
		// earlier throws.
		if (m_loadSceneOperation == null)
		{
			throw new InvalidOperationException("ZoneManager.LaunchScene - no scene is available to launch! Use LoadSceneRoutine( sceneIndex, false ) first. Upcoming scene: " + m_upcomingSceneIndex);
		}

		if (!m_loadSceneOperationCompleted)
		{
			throw new InvalidOperationException("ZoneManager.LaunchScene - the scene is not yet ready to launch! Wait for LoadSceneRoutine to publish when the scene is ready first.");
		}

		// Clearing the pending state makes IsLoadingScene false so that another LoadScene may
		// start. Unity activates the held scene once allowSceneActivation is true.
		m_upcomingSceneIndex = s_invalidSceneIndex;
		m_loadSceneOperation.allowSceneActivation = true;
		m_loadSceneOperation = null;
	}

	bool m_loadSceneOperationCompleted = false;
	AsyncOperation m_loadSceneOperation;
	IEnumerator LoadSceneRoutine(int sceneIndex, bool autoLaunch, bool loadIntermediateScene)
	{
		// Reset at the start, so LaunchScene cannot act on a completed flag left over from an
		// earlier load.
		m_loadSceneOperationCompleted = false;

		if(ActiveZoneObject)
		{
			// Marks every cause-and-effect system under the current zone as complete and inactive
			// before the scene is left.
			CauseAndEffectSystem[] rgCauseAndEffectSystem = ActiveZoneObject.GetComponentsInChildren<CauseAndEffectSystem>();
			for (int iCauseAndEffectSystem = 0; iCauseAndEffectSystem < rgCauseAndEffectSystem.Length; iCauseAndEffectSystem++)
			{
				rgCauseAndEffectSystem[iCauseAndEffectSystem].IsComplete = true;
				rgCauseAndEffectSystem[iCauseAndEffectSystem].IsActive = false;
			}
		}
		
		// Frees unreferenced assets and runs a garbage collection before the next scene starts
		// loading.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		if (loadIntermediateScene && m_intermediarySceneIndex != s_invalidSceneIndex)
		{
			// The intermediary scene is loaded and activated fully, and the routine waits for it,
			// so the target load starts from inside that scene.
			AsyncOperation loadIntermediateOperation = Application.LoadLevelAsync(m_intermediarySceneIndex);
			loadIntermediateOperation.allowSceneActivation = true;
			while (!loadIntermediateOperation.isDone)
			{
				yield return null;
			}
		}

		// The commence and progress events carry false; the completion event carries true.
		ZoneEventArgs payload = new ZoneEventArgs(false, sceneIndex, autoLaunch);
		GameEventManager.Instance.FireEvent(GameEvent.SceneLoadCommence, null, payload);
		
		m_loadSceneOperation = Application.LoadLevelAsync(sceneIndex);
		// While activation is held, Unity stops progress at 0.9 until activation is allowed, which
		// is why the loop below waits for 0.9 and not isDone.
		m_loadSceneOperation.allowSceneActivation = false;

		while (m_loadSceneOperation.progress < 0.9f)
		{
			yield return null;
			// Fires after each yield, so once per frame while the scene loads.
			GameEventManager.Instance.FireEvent(GameEvent.SceneLoadProgress, null, payload);
		}

		m_loadSceneOperationCompleted = true;
		GameEventManager.Instance.FireEvent(GameEvent.SceneLoadComplete, null, new ZoneEventArgs(true, sceneIndex, autoLaunch));

		// Demo builds and autoLaunch calls activate the scene at once. Otherwise it stays held
		// until LaunchScene is called after SceneLoadComplete.
		if(MIVIRO.Build.DemoBuild || autoLaunch)
		{
			LaunchScene();
		}
	}
}
