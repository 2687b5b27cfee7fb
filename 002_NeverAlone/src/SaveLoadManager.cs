/*
 * Keeps a player's progress across deaths, checkpoints, save slots and cloud sync for the active
 * zone. A checkpoint (DoCheckpoint) commits the variable database and quests, and it snapshots
 * respawn points, camera offsets, fog, the directional light and swim state. A death (SoftReset or
 * SoftResetEx) reverts to that commit, and RespawnPlayers rebuilds the zone so that a following
 * Update spawns both players from the snapshot. HardSave writes zone, checkpoint and variables to
 * a serializer slot and uploads it; HardLoad reads them back and loads the scene, and OnZoneReady
 * then replays progress up to the stored checkpoint. Unlocked chapters and insights are stored as
 * comma-separated id lists with per-id timestamps, and OnCloudDataLoaded merges them in from the
 * cloud.
 */
using System;
using System.Collections.Generic;

using MIVIRO;

using UnityEngine;
using NeverAlone;

public class SaveLoadManager : MonoBehaviour, ISystemNotifyReceiver
{
	// ------------------------------ CES Management
	public void CESEnabled(CauseAndEffectSystem ces)
	{
		if (!m_causeAndEffects.Contains(ces.gameObject))
			m_causeAndEffects.Add(ces.gameObject);
	}
	
	/// <summary>
	/// Removal matches by game object, the same key CESEnabled stores.
	/// </summary>
	public void CESDisabled(CauseAndEffectSystem ces)
	{
        //only remove from the list if we are out of scope do not remove on objec tdisable
		if (ces.IsLive() == true) { return; }

		//remove from list
		if (m_causeAndEffects.Contains(ces.gameObject))
			m_causeAndEffects.Remove(ces.gameObject);
	}
	
	/// <summary>
	/// Prepares the manager for a freshly readied zone; OnZoneReady calls it before any spawn or
	/// checkpoint load. Unique ids are generated first, and RemapUniqueObjects runs only after
	/// every RestoreSupport in the zone has had Init. Swim state, wind and the active player are
	/// cleared so nothing carries over from the previous zone.
	/// </summary>
	void Init()
	{
		Zone zone = ZoneManager.Instance.ActiveZoneObject;
		zone.VisitAll<UniqueObject>(c => c.GenerateUUID());
		zone.VisitAll<CauseAndEffectSystem>(c => c.GatherReferences());
		zone.VisitAll<Checkpoint>(c => c.Setup());
		zone.VisitAll<RestoreSupport>(c => c.Init());

		RestoreSupport.RemapUniqueObjects();
		
		m_isSwimmingFox = false;
		m_isSwimmingGirl = false;
		m_checkpointedSwimTriggerGirl = null;
		m_checkpointedSwimTriggerFox = null;

		WeatherManager.WindIntensity = 0.0f;

		// Reset who the main player is
		GamestateManager.Instance.ResetActivePlayer();

		// Spawners are collected once here; GetComponentsInChildren without the include-inactive
		// flag skips spawners that are inactive at this moment.
		m_spawners = zone.GetComponentsInChildren<PlayerSpawner>();

		// Rebuilt from only the live systems, which drops any entries left from an earlier zone.
		m_causeAndEffects.Clear();
		zone.VisitLive<CauseAndEffectSystem>(c => m_causeAndEffects.Add(c.gameObject));

		// The active camera must exist here, since its component is read without a null check; the
		// cached camera is where DoCheckpoint copies offsets from and where Update restores them.
		m_dynamicCamera = CameraManager.Instance.ActiveCamera.GetComponent<DynamicCamera>();

        CES2ActionTaskRestoreCamera.ResetCameraRestore();
    }
	
    /// <summary>
    /// Works only when a spawn is pending and was not requested since the last Update.
    /// RespawnPlayers sets both m_initializePlayers and m_thisFrame, so the first Update after it
    /// only clears m_thisFrame and the one after that spawns; by then Unity has removed the objects
    /// destroyed there. OnZoneReady sets only m_initializePlayers, so the spawn comes on the very
    /// next Update.
    /// </summary>
    void Update()
    {
		if (m_initializePlayers == true && m_thisFrame == false)
		{
			UIManager uiManager = Game.AcquireComponent<UIManager>();
			if (uiManager != null)
			{
				uiManager.HiliteVirtualGamepadButton(string.Empty, false);
			}
			Zone zone = ZoneManager.Instance.ActiveZoneObject;

			// Occupants destroyed by RespawnPlayers are dropped from every live trigger before the
			// new players can enter them.
			RemoveNullOccupantsFromTriggers();

			zone.VisitLive<Checkpoint>(c => c.UpdateReferences());
			zone.VisitLive<DebugSpawnPoint>(c => c.UpdateReferences());
			
			// When m_checkpoint is set, it spawns through DoCheckpointSpawn and overrides each
			// spawner's position and facing below. When it is null, the spawners keep the
			// positions DoCheckpoint or the scene gave them.
			Checkpoint checkpoint = m_checkpoint;
			
			if (checkpoint != null)
			{
				checkpoint.DoCheckpointSpawn();
			}

			// Without spawners the method returns before clearing m_initializePlayers or
			// m_thisFrame, so the whole block is tried again next frame.
			if (m_spawners == null)
				return;

			for (int i = 0; i < m_spawners.Length; ++i)
			{
				PlayerSpawner spawner = m_spawners[i];

				if (spawner.IsLive())
				{
					// A player spawns swimming if DoCheckpoint recorded an active swim trigger for
					// it or flagged it as swimming. Otherwise the flag is cleared, so an earlier
					// swim spawn does not repeat.
					if (spawner.SpawnActorType == ActorType.Companion)
					{
						if (m_checkpointedSwimTriggerFox != null || m_isSwimmingFox)
						{
							spawner.m_spawnSwimming = true;
						}
						else
						{
							spawner.m_spawnSwimming = false;
						}
					}

					if (spawner.SpawnActorType == ActorType.Girl)
					{
						if (m_checkpointedSwimTriggerGirl != null || m_isSwimmingGirl)
						{
							spawner.m_spawnSwimming = true;
						}
						else
						{
							spawner.m_spawnSwimming = false;
						}
					}

					if (checkpoint)
					{
						spawner.transform.position = checkpoint.GetRespawnPoint(spawner.SpawnActorType);
						spawner.m_direction = checkpoint.m_direction;
					}

					spawner.Spawn();
				}
			}
			
			// Fetched after the spawn loop so these are the new instances; the spline and ramp
			// steps below expect both players to exist.
			GameObject girlPlayer = PlayerManager.GetPlayer(ActorType.Girl);
			GameObject companionPlayer = PlayerManager.GetPlayer(ActorType.Companion);
			
			if (m_checkpointGirlSpline != null)
			{
				PathController c = girlPlayer.GetComponent<PathController>();
				if (c != null)
				{
					BezierCurve spline = m_checkpointGirlSpline.GetComponent<BezierCurve>();
					if (spline != null)
					{
						c.pathGuide.SetSpline(spline);
					}
				}
			}
			
			if (m_checkpointCompanionSpline != null)				
			{
				PathController c = companionPlayer.GetComponent<PathController>();
				if (c != null)
				{
					BezierCurve spline = m_checkpointCompanionSpline.GetComponent<BezierCurve>();
					if (spline != null)
					{
						c.pathGuide.SetSpline(spline);
					}
				}
			}
			
			// Ramps reset against the girl's new transform, and the CES list is rebuilt after
			// spawning so it matches the systems live at this point.
			zone.VisitLive<RampTrigger>(c => c.Reset(girlPlayer.transform));
			zone.VisitLive<SpiritObject>(c => c.Reset());
			m_causeAndEffects.Clear();

			zone.VisitLive<CauseAndEffectSystem>(c => { c.GatherReferences(); m_causeAndEffects.Add(c.gameObject); });

			WeatherManager.WindIntensity = 0.0f;

			PlayerHealthManager playerHealthManager = Game.AcquireComponent<PlayerHealthManager>();

			if (playerHealthManager != null)
			{
				playerHealthManager.Reset();
			}

			// Camera offsets return to the values DoCheckpoint captured, or to zero vectors if no
			// checkpoint has been taken.
			if (m_dynamicCamera != null)
			{
				m_dynamicCamera.m_offset.m_offsetPosition = m_lastCameraPositionOffset;
				m_dynamicCamera.m_offset.m_offsetRotation = m_lastCameraRotationOffset;
				m_dynamicCamera.m_offset.m_offsetLookat = m_lastCameraLookatOffset;
			}

			PlayerSwap.ShowSwitch = true;
			m_initializePlayers = false;
			
			ResetCameras();
			
			// UnloadUnusedAssets runs asynchronously and frees assets no longer referenced now
			// that the old players are gone.
			Resources.UnloadUnusedAssets();
		}
		
		// Reached on every frame that does not return early, so m_thisFrame holds for one Update
		// only.
		m_thisFrame = false;
    }

    /// <summary>
    /// Subscriptions are paired with those in OnDisable; both singletons must exist when the
    /// component is enabled.
    /// </summary>
    void OnEnable()
    {
		GameEventManager.Instance.Subscribe(OnZoneReady, GameEvent.ZoneReady);
		GameEventManager.Instance.Subscribe(OnCloudDataLoaded, GameEvent.CloudDataLoaded);
		SystemNotifier.Instance.Subscribe(this);
    }
	
	void OnDisable()
	{
		GameEventManager.Instance.Unsubscribe(OnZoneReady, GameEvent.ZoneReady);
		GameEventManager.Instance.Unsubscribe(OnCloudDataLoaded, GameEvent.CloudDataLoaded);
		SystemNotifier.Instance.Unsubscribe(this);
	}
	
	/// <summary>
	/// Merges a cloud save into the local serializer. Chapters and insights are unioned, viewed
	/// percentages keep the larger value, save slot 1 is copied over the local one, and play time
	/// keeps the larger total. A failed download, missing data or data the serializer cannot parse
	/// leaves local data untouched, since nothing is committed on those paths.
	/// </summary>
	void OnCloudDataLoaded(GameEvent evt, GameObject instigator, GameEventArgs args)
	{
		// In case method is called before state is properly initialized
		if (m_gamestateSerializer == null)
		{
			return;
		}

		var cloudDataLoadedEventArgs = args as OnlineService.CloudDataLoadedEventArgs; 

		if (cloudDataLoadedEventArgs != null && cloudDataLoadedEventArgs.Success == true && cloudDataLoadedEventArgs.Data != null)
		{
			// A separate serializer holds the cloud bytes, so reads below come from the cloud copy
			// while writes go to m_gamestateSerializer.
			var gamestateSerializer = GamestateSerializerFactory.CreateGamestateSerializer();
			
			try 
			{
				gamestateSerializer.Load(cloudDataLoadedEventArgs.Data);
			}
			catch
			{
				return;
			}

			//unlock all chapters unlocked online
			string chapterList = gamestateSerializer.LoadString(CHAPTERS_UNLOCKED);
			if (!string.IsNullOrEmpty(chapterList))
			{
				// Empty pieces from leading, trailing or doubled commas are skipped.
				// ChapterUnlocked ignores ids already present and stamps new ones with the current
				// local time.
				string[] chapters = chapterList.Split(LIST_DELIM);
				foreach (string chapterId in chapters)
				{
					if (chapterId != string.Empty)
					{
						ChapterUnlocked(chapterId);
					}
				}
			}

			// unlock all insights unlocked online
			string insightList = gamestateSerializer.LoadString(INSIGHTS_UNLOCKED);
			if (!string.IsNullOrEmpty(insightList))
			{
				string[] insights = insightList.Split(LIST_DELIM);
				foreach (string id in insights)
				{
					if (id != string.Empty)
					{
						// Insights that exist only in the cloud get a fresh local unlock stamp,
						// not the cloud one.
						InsightUnlocked(id, false, false);
					}
				}

				// unlock all insights viewed online
				string viewedInsightList = gamestateSerializer.LoadString(INSIGHTS_VIEWED);
				// Viewed ids are merged only when the cloud list of unlocked insights is
				// non-empty.
				if (!string.IsNullOrEmpty(viewedInsightList))
				{
					string[] insightsViewed = viewedInsightList.Split(LIST_DELIM);
					List<string> localInsightsViewed = GetViewedInsightIds();
					for (int i = 0; i < insightsViewed.Length; i++)
					{
						string viewedId = insightsViewed[i];
						if (!localInsightsViewed.Contains(viewedId))
						{
							localInsightsViewed.Add(viewedId);
						}

						// A missing or unparsable percentage leaves 0 and is skipped.
						// InsightViewed stores a value only if it beats the local one: cloud 0.8
						// over local 0.5 stores 0.8, while cloud 0.3 keeps 0.5.
						string percentageString = gamestateSerializer.LoadString(INSIGHT_AMOUNT_VIEWED + viewedId);
						float percentage = 0.0f;
						float.TryParse(percentageString, out percentage);
						if (percentage > 0.0f)
						{
							InsightViewed(viewedId, percentage);
						}
					}
					// Written after the loop because InsightViewed saves its own copy of the list;
					// this union of local and cloud ids replaces it.
					m_gamestateSerializer.Save(INSIGHTS_VIEWED, string.Join(LIST_DELIM.ToString(), localInsightsViewed.ToArray()));
				}
			}

			// just doing one save game for demo
			int saveSlot = 1;
			// Slot 1's zone, checkpoint and time overwrite the local slot whenever the cloud has
			// one, whichever is newer, and the slot is pointed at save id 1 as HardSave does.
			if (gamestateSerializer.HasSaveSlot(saveSlot))
			{
				
				m_gamestateSerializer.Save(SAVESLOT_INDEX + saveSlot, 1);
				
				string time = gamestateSerializer.LoadString(TIMESTAMP + saveSlot);
				m_gamestateSerializer.Save(TIMESTAMP + saveSlot, time);
				int zoneId = gamestateSerializer.LoadInt(ZONE_ID + saveSlot);
				m_gamestateSerializer.Save(ZONE_ID + saveSlot, zoneId);
				int checkpointIndex = gamestateSerializer.LoadInt(CHECKPOINT_INDEX + saveSlot);
				m_gamestateSerializer.Save(CHECKPOINT_INDEX + saveSlot, checkpointIndex);
			}
			
			float cloudDataPlayTime = gamestateSerializer.LoadFloat (TIME_PLAYED);
			float localDataPlayTime = m_gamestateSerializer.LoadFloat (TIME_PLAYED);
			
			// Play time keeps the larger value: cloud 3600 with local 1200 stores 3600, and cloud
			// 1000 with local 1200 leaves 1200.
			if (cloudDataPlayTime > localDataPlayTime) {
				m_gamestateSerializer.Save (TIME_PLAYED, cloudDataPlayTime);
			}
			
			// save all changes
			m_gamestateSerializer.Commit();
		}
	}

	/// <summary>
	/// Refreshes the logged-in players on profile events. On storage or device changes and on save
	/// or load failures, it fetches the master profile's serializer again, and storage and device
	/// events also reload all settings. uiManager is used without a null check, so it must exist.
	/// </summary>
	public void OnSystemNotification(uint notification, uint subnotification, System.EventArgs args)
	{
		UIManager uiManager = Game.AcquireComponent<UIManager>();
		switch ((SystemNotificationType)notification)
		{
			case SystemNotificationType.ProfileSelectPlayer:
			case SystemNotificationType.ProfileSelectPlayerCanceled:
			case SystemNotificationType.ProfileSelectPlayerFailed:
			case SystemNotificationType.ProfileSignedIn:
			case SystemNotificationType.ProfileSignedOut:
			{
				uiManager.SetupLoggedInPlayers();
				break;
			}
			case SystemNotificationType.ProfileSelectPlayerSuccess:
			{
				uiManager.SetupLoggedInPlayers();
				break;
			}
			case SystemNotificationType.StorageDevice:
			case SystemNotificationType.DeviceConnected:
			{
				m_gamestateSerializer = GetSerializer();
				LoadSettings();
				uiManager.SetupLoggedInPlayers();
				uiManager.RefreshCurrentMenu();
				break;
			}
			case SystemNotificationType.SuspensionDenied:
			{
				ErrorHandler.Instance.PushError(ErrorHandler.ErrorDialogType.NoFreeSpace);
				break;
			}
			case SystemNotificationType.LoadDeserializationFailure:
			{
				ErrorHandler.Instance.PushError(ErrorHandler.ErrorDialogType.CorruptSave);
				m_gamestateSerializer = GetSerializer();
				break;
			}
			case SystemNotificationType.SaveSerializationFailure:
			{
				m_gamestateSerializer = GetSerializer();
				break;
			}
			case SystemNotificationType.InputChanged:
			{
				InputAdvancedSettings.Load();
				break;
			}
			default:
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Walks services, then the profile service, then the master profile; a missing link at any
	/// step gives null, which callers treat as no save storage.
	/// </summary>
	public GamestateSerializer GetSerializer()
	{
		SystemServices systemServices = Game.Acquire<SystemServices>();
		if (systemServices == null)
		{
			return null;
		}
		
		IUserProfileService userProfileService = systemServices.UserProfileService;
		if (userProfileService == null)
		{
			return null;
		}
		
		UserProfile profile = userProfileService.GetMasterProfile();
		if (profile == null)
		{
			return null;
		}
		
		return profile.GamestateSerializer;
	}

	/// <summary>
	/// Reloads every settings group and hands the serializer to the game, then marks insights "2"
	/// and "1" unlocked with an unlock stamp of 0 instead of now. InsightUnlocked stores each one
	/// only if it is in Insight.Insights and not already unlocked.
	/// </summary>
	private void LoadSettings()
	{
		VideoSettings.Load();
		VideoAdvancedSettings.Load();
		SoundSettings.Load();
		LanguageSettings.Load();
		InputSettings.Load();
		InputAdvancedSettings.Load();
		Game.OnLoadSetttings(GetSerializer());

		InsightUnlocked("2", false, true);
		InsightUnlocked("1", false, true);
	}
	
	#region USER_PROFILE_SAVE_LOAD_DATA_METHODS
	/// <summary>
	/// Reads m_currentSaveSlot, which OnZoneReady resets to -1.
	/// </summary>
	public int CurrentSaveSlot
	{
		get
		{
			return m_currentSaveSlot;
		}
	}
	
	/// <summary>
	/// Returns exactly m_maxSaves entries for slots 1 to m_maxSaves, in order. An empty slot gets a
	/// placeholder such as "Save Game 3: Empty" with default fields.
	/// </summary>
	public List<SaveGame> GetSavedGames()
	{
		List<SaveGame> saves = new List<SaveGame>();
		for (int i = 1; i <= m_maxSaves; ++i)
		{
			SaveGame save = GetSavedGame(i);
			
			if (save == null)
			{
				save = new SaveGame();
				save.m_name = "Save Game " + i + ": Empty";
			}
			saves.Add(save);
		}
		
		return saves;
	}
	
	/// <summary>
	/// Uses a two-step lookup: SAVESLOT_INDEX_&lt;slot&gt; gives a save id, and time, checkpoint
	/// and zone are read under that id. The zone shows as a level title when a level entry matches
	/// and as the bare number otherwise, e.g. "Save Game 1: &lt;title&gt; ( checkpoint 2 )".
	/// Returns null for an empty slot; the serializer must be set.
	/// </summary>
	public SaveGame GetSavedGame(int index)
	{
		bool hasSaveSlot = m_gamestateSerializer.HasSaveSlot(index);
		if (hasSaveSlot)
		{
			SaveGame saveGame = new SaveGame();
			saveGame.m_id = m_gamestateSerializer.LoadInt(SAVESLOT_INDEX + index);
			saveGame.m_time = m_gamestateSerializer.LoadString(TIMESTAMP + saveGame.m_id);
			saveGame.m_checkpointIndex = m_gamestateSerializer.LoadInt(CHECKPOINT_INDEX + saveGame.m_id);
			saveGame.m_zoneId = m_gamestateSerializer.LoadInt(ZONE_ID + saveGame.m_id);
			saveGame.m_slot = index;
			string levelName = saveGame.m_zoneId.ToString();
			ZoneManager zoneManager = Game.Acquire<ZoneManager>();
			if (zoneManager != null)
			{
				for (int i = 0; i < zoneManager.Levels.Count; ++i)
				{
					ZoneManager.SceneEntry entry = zoneManager.Levels[i];
					if (entry.id == saveGame.m_zoneId)
					{
						levelName = entry.m_title;
						break;
					}
				}
			}
			saveGame.m_name = "Save Game " + index + ": " + levelName + " ( checkpoint " + saveGame.m_checkpointIndex + " )";
			return saveGame;
		}
		return null;
	}
	
	/// <summary>
	/// Clears slots 1 to m_maxSaves; only save-slot keys go, while chapter and insight lists stay.
	/// </summary>
	public void ClearSavedGames()
	{
		for (int i = 1; i <= m_maxSaves; ++i)
		{
			ClearSavedGame(i);
		}
	}
	
	/// <summary>
	/// The save id must be read before its slot key is deleted, because the other keys are found
	/// through it.
	/// </summary>
	public void ClearSavedGame(int index)
	{
		int saveId =  m_gamestateSerializer.LoadInt(SAVESLOT_INDEX + index);
		m_gamestateSerializer.DeleteKey(TIMESTAMP + saveId);
		m_gamestateSerializer.DeleteKey(CHECKPOINT_INDEX + saveId);
		m_gamestateSerializer.DeleteKey(ZONE_ID + saveId);
		m_gamestateSerializer.DeleteKey(SAVESLOT_INDEX + index);
	}

	/// <summary>
	/// Saves against the active zone's id and does nothing when no zone is active.
	/// </summary>
	public void HardSave(Checkpoint ck = null)
	{
		Zone zone = ZoneManager.Instance.ActiveZoneObject;
		if (zone == null)
		{
			return;
		}
		
		HardSave(zone.ZoneID, ck);
	}

	/// <summary>
	/// Saves against a ZoneManager level index; -1 or an index with no scene entry saves nothing.
	/// </summary>
	void HardSaveAtLevelIndex(int index, Checkpoint ck=null)
	{
		if (index == -1)
			return;
		
		ZoneManager.SceneEntry entry = ZoneManager.Instance.GetSceneEntryForLevelIndex( index );
		
		if (entry == null)
		{
			return;
		}
		
		HardSave(entry.id, ck);
	}
	
	/// <summary>
	/// Each hard save writes save id 1 and points slot 1 at it, so it replaces the previous save.
	/// Keys take the id as a suffix, e.g. ZONE_ID_1 and VariableDatabase_1. A null checkpoint
	/// stores index 0, and the timestamp is DateTime.ToString in the current culture.
	/// </summary>
	void HardSave(int zoneId, Checkpoint ck = null)
	{
		if (m_gamestateSerializer == null)
		{
			return;
		}
		
		int newIndex = 1;
		
		int unusedIndex = 1;

		m_gamestateSerializer.Save(ZONE_ID + newIndex, zoneId);

		if (ck == null)
		{
			m_gamestateSerializer.Save(CHECKPOINT_INDEX + newIndex, 0);
		}
		else
		{
			m_gamestateSerializer.Save(CHECKPOINT_INDEX + newIndex, ck.m_index);
		}
		
		m_gamestateSerializer.Save(TIMESTAMP + newIndex, System.DateTime.Now.ToString());

		VariableDatabase variableDB = Game.Acquire<VariableDatabase>();
		m_gamestateSerializer.Save("VariableDatabase_" + newIndex, variableDB.ToJSON());
		
		// Save playTime and flag it as complete
		SavePlayTime();

		m_gamestateSerializer.Save(SAVESLOT_INDEX + unusedIndex, newIndex);
		m_gamestateSerializer.Save(MAX_SAVESLOT_ID, newIndex);

		SystemServices systemServices = Game.Acquire<SystemServices>();
		// The whole serializer content is uploaded before the local commit; SystemServices must be
		// available here.
		systemServices.OnlineService.SaveToCloud(m_gamestateSerializer.GetBytes());
		
		m_gamestateSerializer.Commit();
	}
	
	/// <summary>
	/// Starts loading a saved game by following slot to save id, id to zone id, and zone id to a
	/// level entry. On a match it stores the checkpoint index and save id in
	/// m_startAtCheckpointIndex and m_loadedSaveSlot and starts the scene load; OnZoneReady
	/// consumes them once the zone is ready. Returns false with nothing changed if there is no
	/// serializer, the slot is empty, ZoneManager is missing or no level has that id.
	/// </summary>
	public bool HardLoad(int saveIndex)
	{
		if (m_gamestateSerializer == null)
		{
			m_gamestateSerializer = GetSerializer();

			if (m_gamestateSerializer == null)
			{
				Debug.LogError("[" + Time.frameCount + "] " + this.GetType() + "::HardLoad " + saveIndex + " unable to find a serializer to load from");

				return false;
			}
		}

		if (m_gamestateSerializer.HasSaveSlot(saveIndex) == false)
		{
			return false;
		}
		
		int id = m_gamestateSerializer.LoadInt(SAVESLOT_INDEX + saveIndex);
		
		int zoneId = m_gamestateSerializer.LoadInt(ZONE_ID + id );
		
		int zoneIndex = -1;
		string zone = string.Empty;
		
		ZoneManager zoneManager = Game.Acquire<ZoneManager>();
		if (zoneManager == null)
		{
			return false;
		}
		
		for (int i = 0; i < zoneManager.Levels.Count; ++i)
		{
			ZoneManager.SceneEntry e = zoneManager.Levels[i];
			if (e.id == zoneId)
			{
				zoneIndex = e.m_index;
				zone = e.m_title;
				
				m_startAtCheckpointIndex = m_gamestateSerializer.LoadInt(CHECKPOINT_INDEX + id);
				m_loadedSaveSlot = id;
				
				Debug.Log("Hard loading level " + zone + " ( level index " + zoneIndex + " ) checkpoint " + m_startAtCheckpointIndex);
				ZoneManager.Instance.LoadScene(zoneIndex);
				
				return true;
			}
		}
		
		Debug.LogWarning("[" + Time.frameCount + "] " + this.GetType() + "::HardLoad " + saveIndex + ", no scene found for zone id '" + zoneId + "'");
		return false;
	}

	/// <summary>
	/// Forces a death-style reset from outside normal play. While paused with the pause menu open,
	/// it unpauses and empties the UI stack first; paused without the menu proceeds without
	/// touching the UI; neither playing nor paused does nothing. It then enters Dying and rolls
	/// variables and quests back to their last commit in DoCheckpoint.
	/// </summary>
	public void SoftResetEx()
	{
		if (GamestateManager.Instance.GetGamestate() != GamestateManager.Gamestate.Playing)
		{
			if (GamestateManager.Instance.IsGamePaused() == true)
			{
				UIManager manager = Game.AcquireComponent<UIManager>();
				if (manager.IsPauseMenuShowing)
				{
					manager.Unpause();
					manager.m_uiStack.PopAll();
				}
			}
			else 
			{
				return;
			}
		}

		GamestateManager.Instance.SetGamestate(GamestateManager.Gamestate.Dying);

		VariableDatabase variableDB2 = Game.Acquire<VariableDatabase>();
		if (variableDB2 != null)
		{
			variableDB2.RevertUncommitted();
		}
		
		GamestateManager.Instance.QuestSystem.Revert();
		GamestateManager.Instance.ResetTimescale();
	}

	/// <summary>
	/// Kills one player and only runs while Playing. The reset type picks the active player, the
	/// girl or the companion. A pick enters Dying, or DyingWait when waitForInput is set, then
	/// stores the camera effect, blocks input, optionally ragdolls, and reverts variables, quests
	/// and health. Any other reset type, or a missing player, instead moves the companion to the
	/// girl unless she is drowning.
	/// </summary>
	public void SoftReset(PlayerResetType reset, CameraDeathMode cameraDeath = CameraDeathMode.Nothing, CameraDeathEffect cameraEffect = CameraDeathEffect.None, bool ragdoll = true, bool waitForInput = false)
	{
		if (GamestateManager.Instance.GetGamestate() != GamestateManager.Gamestate.Playing)
		{
			return;
		}
		
		Zone zone = ZoneManager.Instance.ActiveZoneObject;
		// A missing or Scrimshaw zone only enters Dying and blocks input, and it skips the players
		// entirely.
		if (zone == null || zone.IsScrimshaw == true)
		{
			GamestateManager.Instance.SetGamestate(GamestateManager.Gamestate.Dying);
			InputSystem.SetPlayerInputIgnored(true);
			return;
		}
		
		GameObject girlPlayer = PlayerManager.GetPlayer(ActorType.Girl);
		GameObject companionPlayer = PlayerManager.GetPlayer(ActorType.Companion);
		
		GameObject player = null;
		if (reset == PlayerResetType.DeathCurrentPlayer)
		{
			player = GamestateManager.Instance.GetActivePlayer();
		}
		else if( reset == PlayerResetType.DeathGirl )
		{
			player = girlPlayer;
		}
		else if( reset == PlayerResetType.DeathFox )
		{
			player = companionPlayer;
		}
		if (player != null)
		{
			GamestateManager.Gamestate gamestate = waitForInput == true ? GamestateManager.Gamestate.DyingWait : GamestateManager.Gamestate.Dying;
			GamestateManager.Instance.SetGamestate(gamestate);

			CameraEffect = cameraEffect;

			InputSystem.SetPlayerInputIgnored(true);
	
			// Ragdoll applies to both characters even when only one dies; the girl must exist,
			// while the companion is optional.
			if (ragdoll == true)
			{
				var girlAnim = girlPlayer.GetComponent<CharacterAnimBase>();
				if (girlAnim != null)
				{
					girlAnim.Ragdoll();
				}
				
				if (companionPlayer != null)
				{
					var foxAnim = companionPlayer.GetComponent<CharacterAnimBase>();
					if (foxAnim != null)
					{
						foxAnim.Ragdoll();
					}
				}
			}

			VariableDatabase variableDB = Game.Acquire<VariableDatabase>();
			if (variableDB != null)
			{
				variableDB.RevertUncommitted();
			}
			GamestateManager.Instance.QuestSystem.Revert();
			
			PlayerHealthManager playerHealthManager = Game.AcquireComponent<PlayerHealthManager>();
			if (playerHealthManager != null)
			{
				playerHealthManager.Reset();
			}
		}
		else
		{
			GirlAnimController girlController = girlPlayer.GetComponent<GirlAnimController>();
			if ((girlController != null) && !girlController.IsInDrownState())
			{
				//update companion
				companionPlayer.gameObject.transform.position = girlPlayer.gameObject.transform.position;
			}
		}
		
		GamestateManager.Instance.ResetActivePlayer();
		GamestateManager.Instance.ResetTimescale();
	}
	
	/// <summary>
	/// Moves each slot's save id up by one, from slot m_maxSaves-1 down to 0, so each slot is
	/// copied before it is overwritten. With four saves, slot 3 goes to 4 first, then 2 to 3. The
	/// top slot's old id is replaced, and the lowest slot keeps its value. Commits after each moved
	/// slot.
	/// </summary>
	void ShiftSaves()
	{
		for (int i = (m_maxSaves - 1); i >= 0; --i)
		{
			if (m_gamestateSerializer.HasSaveSlot(i))
			{
				m_gamestateSerializer.Save(SAVESLOT_INDEX + (i + 1), this.m_gamestateSerializer.LoadInt(SAVESLOT_INDEX + i));
				m_gamestateSerializer.Commit();
			}
		}
	}
	
	#endregion
	
	/// <summary>
	/// Parses text in Vector3.ToString form, e.g. "(1.0, 2.0, 3.0)". The first and last characters
	/// are dropped, the rest is split on commas, and each part is parsed with the current culture.
	/// Leading spaces are accepted, and a missing or non-numeric part throws.
	/// </summary>
	Vector3 StringToVector3(String v)
	{
	    string sTemp = v.Substring(1, v.Length - 2);
	    string [] sArray = sTemp.Split(',');
	  
	    Vector3 result = new Vector3( float.Parse(sArray[0]), float.Parse(sArray[1]), float.Parse(sArray[2])); 
	   
	    return result;
	}
	
	/// <summary>
	/// Puts the active camera back to following the player with the offsets DoCheckpoint captured
	/// and clears its keep-on-screen list, then resets each optional camera component present. The
	/// field of view is applied only once a checkpoint has recorded one, since m_lastFov stays 0
	/// until then. CameraTransitionController must be on the camera.
	/// </summary>
	void ResetCameras()
	{
		GameObject activeCameraObject = CameraManager.Instance.ActiveCameraObject;
		if (activeCameraObject != null)
		{
			DynamicCamera camera = activeCameraObject.GetComponent<DynamicCamera>();
			if (camera != null)
			{
				camera.Follow = true;
				camera.MoveToPlayer();
				camera.m_offset.m_offsetLookat = m_lastCameraLookatOffset;
				camera.m_offset.m_offsetPosition = m_lastCameraPositionOffset;
				camera.m_offset.m_offsetRotation = m_lastCameraRotationOffset;
				
				if (m_lastFov > 0)
				{
					AspectRatio ratio = camera.GetComponentInChildren<AspectRatio>();
					if (ratio != null)
					{
						ratio.AdjustFov(m_lastFov);
					}
				}

				camera.m_keepOnScreen.Clear();
			}
			else
			{
				Debug.LogError("Dynamic Camera not found on spawn.  Camera position may not be initialized correctly");
			}
			
			LockedCamera lockedCamera = activeCameraObject.GetComponent<LockedCamera>();
			if (lockedCamera != null)
			{
				lockedCamera.Reset();
			}
			
			GUICamera guiCamera = activeCameraObject.GetComponentInChildren<GUICamera>();
			if (guiCamera != null)
			{
				guiCamera.Reset();
				if (guiCamera.OverlayDeath != null)
				{
					guiCamera.OverlayDeath.Reset();
				}
			}
			DeathCamera deathCamera = activeCameraObject.GetComponent<DeathCamera>();
			if (deathCamera != null)
			{
				deathCamera.Reset();
			}
			
			CameraTransitionController controller = activeCameraObject.GetComponent<CameraTransitionController>();
			controller.Reset();
		}
		else
		{
			Debug.LogError("Camera was null during spawn.  Camera position may not be initialized correctly");
		}
	}

	/// <summary>
	/// Calls ResetTrigger on every live trigger in the active zone.
	/// </summary>
	void ResetTriggers()
	{
		Zone zone = ZoneManager.Instance.ActiveZoneObject;

		zone.VisitLive<TriggerBase>(c => c.ResetTrigger());
	}

	void RemoveNullOccupantsFromTriggers()
	{
		Zone zone = ZoneManager.Instance.ActiveZoneObject;

		zone.VisitLive<TriggerBase>(c => c.RemoveNullOccupants());
	}

	/// <summary>
	/// Rebuilds the zone for a respawn and leaves the spawning to Update. Players are cleaned up
	/// and destroyed, attachments and spawned enemies are removed, destroyed objects are restored
	/// and remapped, CES are reset, and delete-on-respawn objects are removed. Lighting from the
	/// last checkpoint is then restored.
	/// </summary>
	public void RespawnPlayers()
	{
		NeverAlone.ZoneAreaManager zoneManager = NeverAlone.ZoneAreaManager.instance;
		if (zoneManager)
			zoneManager.ForceAllZonesActiveForFrames(2);

		GameObject girlPlayer = PlayerManager.GetPlayer (ActorType.Girl);
		CharacterAnimBase girlAnim = null;
		if (girlPlayer != null)
		{
			girlAnim = girlPlayer.GetComponent<CharacterAnimBase>();
			girlAnim.RagdollCleanup();
			
			// Deactivated before Destroy because Unity destroys the object only after the current
			// update, so it would otherwise stay active for the rest of this frame.
			girlPlayer.SetActive(false);
			UnityEngine.Object.Destroy(girlPlayer);
		}
		
		GameObject companionPlayer = PlayerManager.GetPlayer (ActorType.Companion);
		CharacterAnimBase companionAnim = null;
		if (companionPlayer != null)
		{
			companionAnim = companionPlayer.GetComponent<CharacterAnimBase>();
			companionAnim.RagdollCleanup();
			
			companionPlayer.SetActive(false);
			UnityEngine.Object.Destroy(companionPlayer);
		}
		
		Zone zone = ZoneManager.Instance.ActiveZoneObject;
		
		zone.VisitLive<Attachment>(c => UnityEngine.Object.Destroy(c.gameObject));
		zone.VisitLive<EnemySpawner>(c => c.Infanticide());
		
		//reset objects that were destroyed
		zone.VisitLive<RestoreSupport>(c => c.resetToOriginal());
		
		//Remap objects
		RestoreSupport.RemapUniqueObjects();
		
		//Init CES
		zone.VisitLive<RestoreSupport>(c => c.ResetCES());
		
		//Remove objects that are not to be reloaded 
		zone.VisitLive<UniqueObject>(c =>
		                             {
			if (c.DeleteOnRespawn)
			{
				c.gameObject.SetActive(false);
				UnityEngine.Object.Destroy (c.gameObject);
			}      
		});

		zone.VisitLive<CauseAndEffectSystem>(c =>
		                                     {
			c.GatherReferences();
			
			// Only systems flagged to reset on teleport and not yet complete are reset; complete
			// ones keep the state that DoCheckpoint or LoadLatestCheckpoint gave them.
			if (c.m_resetSystemOnTeleport)
			{
				if (!c.IsComplete)
				{
					c.ResetSystem();
				}
			}
		});
		
		// Lighting is restored only after a checkpoint has captured it, and the directional light
		// only if SaveLight stored one.
		if (m_checkpointed == true)
		{
			RenderSettings.ambientLight = m_ambientLight;
			RenderSettings.fog = m_fog;
			RenderSettings.fogColor = m_fogColor;
			RenderSettings.fogDensity = m_fogDensity;
			RenderSettings.fogEndDistance = m_linearFogEnd;
			RenderSettings.fogMode = m_fogMode;
			RenderSettings.fogStartDistance = m_linearFogStart;

			if (m_directionalLight != null)
			{
				m_directionalLight.transform.position = m_directionalLightPosition;
				m_directionalLight.transform.rotation = m_directionalLightRotation;
				m_directionalLight.color = m_directionalLightColor;
			}
		}

		GamestateManager.Instance.ResetActivePlayer();
		
		m_initializePlayers = true;
		m_thisFrame = true;
	}

	/// <summary>
	/// Records the state that a later death returns to. Respawn positions go straight onto the
	/// spawners: the checkpoint's own position, replaced by m_respawnPoint for both players, then
	/// by m_respawnCompanionPoint for the companion alone. Committing variables and quests sets the
	/// point that RevertUncommitted and Revert roll back to. m_spawners must already be set by
	/// Init.
	/// </summary>
	public void DoCheckpoint (Checkpoint ckpt, GameObject triggeringObject, bool copyPlayer)
	{
		m_checkpointed = true;

		GameObject girlPlayer = PlayerManager.GetPlayer (ActorType.Girl);
		GameObject companionPlayer = PlayerManager.GetPlayer (ActorType.Companion);

		Vector3 girlRespawn = ckpt.transform.position;
		Vector3 companionRespawn = ckpt.transform.position;
		
		if (ckpt.m_respawnPoint != null)
		{
			girlRespawn = ckpt.m_respawnPoint.position;
			companionRespawn = ckpt.m_respawnPoint.position;
		}
		
		if (ckpt.m_respawnCompanionPoint != null)
		{
			companionRespawn = ckpt.m_respawnCompanionPoint.position;
		}
		
		for (int i = 0; i < m_spawners.Length; ++i)
		{
			PlayerSpawner spawner = m_spawners[i];
			if (spawner.m_actorType == ActorType.Girl)
			{
				spawner.transform.position = girlRespawn;
			}
			else if (spawner.m_actorType == ActorType.Companion)
			{
				spawner.transform.position = companionRespawn;
			}
		}
		
		VariableDatabase variableDB = Game.Acquire<VariableDatabase>();
		if (variableDB != null)
		{
			variableDB.Commit();
		}
		GamestateManager.Instance.QuestSystem.Commit();

		// Walked backwards so RemoveAt does not skip the entry after a removed one. The list can
		// hold destroyed objects and systems no longer live, and both are dropped here.
		for (int i = m_causeAndEffects.Count - 1; i >= 0; --i)
		{
			if (m_causeAndEffects[i] == null)
			{
				m_causeAndEffects.RemoveAt(i);
			}
			else
			{
				CauseAndEffectSystem CaeSystem = m_causeAndEffects[i].GetComponent<CauseAndEffectSystem>();
				if (CaeSystem == null || CaeSystem.IsLive() == false)
				{
					m_causeAndEffects.RemoveAt(i);
				}
				else
				{
					// With m_finalizeOnCheckpoint, a complete system and each disabled subsystem
					// are marked checkpointed.
					if (CaeSystem.m_finalizeOnCheckpoint && CaeSystem.IsComplete)
					{
						CaeSystem.IsCheckpointed = true;
					}

					for (int k = 0; k < CaeSystem.SubSystemList.Count; ++k)
					{
						CES2SubSystem SubSystem = CaeSystem.SubSystemList[k];
						if (CaeSystem.m_finalizeOnCheckpoint && SubSystem.m_disabled == true)
						{
							SubSystem.IsCheckpointed = true;
						}
					}
				}
			}
		}

		//Tell the camera to save
		if (m_dynamicCamera != null)
		{
			// Captured for Update and ResetCameras to restore after a respawn.
			m_lastCameraLookatOffset = m_dynamicCamera.m_offset.m_offsetLookat;
			m_lastCameraPositionOffset = m_dynamicCamera.m_offset.m_offsetPosition;
			m_lastCameraRotationOffset = m_dynamicCamera.m_offset.m_offsetRotation;
			m_lastFov = m_dynamicCamera.DynamicFov;
		}
		
		//Savin lights
		m_fog = RenderSettings.fog;
		m_fogColor = RenderSettings.fogColor;
		m_fogDensity = RenderSettings.fogDensity;
		m_fogMode = RenderSettings.fogMode;
		m_linearFogEnd = RenderSettings.fogEndDistance;
		m_linearFogStart = RenderSettings.fogStartDistance;
		m_ambientLight = RenderSettings.ambientLight;

		//Saving swimming zone
		if((triggeringObject != null && girlPlayer == triggeringObject) || ckpt.m_forceSwimming)
		{
			// A forced swim also holds for a player who did not trigger it, or is not spawned yet.
			CharacterAnimBase girlAnimBase = (girlPlayer != null) ? girlPlayer.GetComponent<CharacterAnimBase>() : null;
			
			m_checkpointedSwimTriggerGirl = (girlAnimBase != null) ? girlAnimBase.ActiveSwimTrigger : null;
			// The || short-circuits, so IsSwimming is read only when the checkpoint does not force
			// swimming.
			m_isSwimmingGirl = ckpt.m_forceSwimming || girlAnimBase.IsSwimming;
		}
		else
		{
			// Only the flag is cleared; m_checkpointedSwimTriggerGirl keeps its earlier value, and
			// Update spawns her swimming if either is set.
			m_isSwimmingGirl = false;
		}
		
		if((triggeringObject != null && companionPlayer == triggeringObject)|| ckpt.m_forceSwimming)
		{
			CharacterAnimBase companionAnimBase = (companionPlayer != null) ? companionPlayer.GetComponent<CharacterAnimBase>() : null;
			m_checkpointedSwimTriggerFox = (companionAnimBase != null) ? companionAnimBase.ActiveSwimTrigger : null;
			m_isSwimmingFox = ckpt.m_forceSwimming || companionAnimBase.IsSwimming;
		}
		else
		{
			m_isSwimmingFox = false;
		}
	}
	
	/// <summary>
	/// Stores the light and its color, position and rotation for RespawnPlayers to restore. Null
	/// clears the stored light, so the restore is skipped and the old values stay.
	/// </summary>
	public void SaveLight(Light light)
	{
		m_directionalLight = light;

		if (light != null)
		{
			m_directionalLightColor = light.color;
			m_directionalLightPosition = light.transform.position;
			m_directionalLightRotation = light.transform.rotation;
		}
	}
	
	#region FIELDS
	
	/// <summary>
	/// Separator for every stored id list, e.g. "1,4,7".
	/// </summary>
	const System.Char LIST_DELIM = ',';

	/// <summary>
	/// Slot count shown by GetSavedGames and cleared by ClearSavedGames; slots run from 1 to this
	/// value.
	/// </summary>
	int m_maxSaves = 4;
	int m_currentSaveSlot = -1;

	/// <summary>
	/// When set, Update spawns at this checkpoint's respawn points and direction.
	/// </summary>
	public Checkpoint m_checkpoint;

	GameObject m_checkpointGirl;
	GameObject m_checkpointCompanion;
	
	GameObject m_checkpointGirlSpline;
	GameObject m_checkpointCompanionSpline;
	
	CameraDeathEffect m_cameraDeathEffect;
	public CameraDeathEffect CameraEffect
	{
		get
		{
			return m_cameraDeathEffect;
		}
		set
		{
			m_cameraDeathEffect = value;
		}
	}
	
	/// <summary>
	/// The master profile's serializer, null until a storage or device notification or HardLoad
	/// fetches it. While it is null, most methods do nothing or return empty results.
	/// </summary>
	GamestateSerializer m_gamestateSerializer;

	Vector3 m_lastCameraPositionOffset = new Vector3();
	Vector3 m_lastCameraRotationOffset = new Vector3();
	Vector3 m_lastCameraLookatOffset = new Vector3();
	/// <summary>
	/// 0 means no field of view has been captured, and ResetCameras then leaves the field of view
	/// alone.
	/// </summary>
	float m_lastFov = 0.0f;
	
	//lighting
	bool m_fog;
	Color m_fogColor;
	FogMode m_fogMode;
	float m_fogDensity;
	float m_linearFogStart;
	float m_linearFogEnd;
	Color m_ambientLight;
	
	Vector3 m_directionalLightPosition;
	Quaternion m_directionalLightRotation;
	Color m_directionalLightColor;
	Light m_directionalLight;

	/// <summary>
	/// Swim state from the last checkpoint, read by Update to choose swim spawns and cleared by
	/// Init.
	/// </summary>
	SwimTrigger m_checkpointedSwimTriggerGirl;
	SwimTrigger m_checkpointedSwimTriggerFox;
	bool m_isSwimmingGirl;
	bool m_isSwimmingFox;
	
	//loading from this scene
	int m_startAtCheckpointIndex = -1;
	/// <summary>
	/// Save id whose variable database LoadLatestCheckpoint restores, with -1 when none is pending;
	/// m_startAtCheckpointIndex above likewise uses -1 for no pending checkpoint.
	/// </summary>
	int m_loadedSaveSlot = -1;
	
	public GameObject m_girlPrefab;
	
	public GameObject m_foxPrefab;
	
	List<GameObject> m_onscreenGameObjects;

	/// <summary>
	/// Measures time since it was first started in OnZoneReady; SavePlayTime adds it to m_playTime.
	/// </summary>
	Timer m_playTimer = new Timer();

	/// <summary>
	/// Game objects of cause-and-effect systems, maintained by CESEnabled, CESDisabled, Init,
	/// Update and DoCheckpoint.
	/// </summary>
	List<GameObject> m_causeAndEffects = new List<GameObject>();
	
	/// <summary>
	/// Serializer keys; those ending in an underscore take an id or slot suffix, e.g.
	/// SAVESLOT_INDEX_1.
	/// </summary>
	public static string MAX_SAVESLOT_ID = "MAX_SAVESLOT_ID";
	public static string SAVESLOT_INDEX = "SAVESLOT_INDEX_";
	static string ZONE_ID = "ZONE_ID_";
	static string CHECKPOINT_INDEX = "CHECKPOINT_INDEX_";

	static string INSIGHTS_UNLOCKED = "INSIGHTS_UNLOCKED_";
	static string INSIGHTS_VIEWED = "INSIGHTS_VIEWED_";
	// # is the unlocked on date int
	static string INSIGHT_UNLOCKED_ON = "INSIGHT_UNLOCKED_ON_";
	// # is the amount viewed percentage
	static string INSIGHT_AMOUNT_VIEWED = "INSIGHT_AMOUNT_VIEWED_";

	static string CHAPTERS_UNLOCKED = "CHAPTERS_UNLOCKED";
	// # is the unlocked on date int
	static string CHAPTERS_UNLOCKED_ON = "CHAPTERS_UNLOCKED_ON_";

	static string TIME_PLAYED = "TIME_PLAYED";
	// # is the timestamp of the save point
	static string TIMESTAMP = "TIMESTAMP_";

	bool m_checkpointed = false;
	
	/// <summary>
	/// Set when Update must spawn the players; m_thisFrame delays that by one Update after
	/// RespawnPlayers.
	/// </summary>
	bool m_initializePlayers = false;
	bool m_thisFrame = false;

	/// <summary>
	/// Play time read from storage when the timer starts; SavePlayTime adds elapsed time to this
	/// base.
	/// </summary>
	float m_playTime = 0f;
	
	DynamicCamera m_dynamicCamera;
	PlayerSpawner[] m_spawners;
	
	IOnlineService m_onlineService;
	
	#endregion

    /// <summary>
    /// Orders checkpoints by m_index ascending, so indices 3, 1, 2 sort to 1, 2, 3. Equal indices
    /// compare as 0, and List.Sort keeps no set order among them.
    /// </summary>
    public class CheckpointCompare : Comparer<Checkpoint>
    {
        public override int Compare(Checkpoint a, Checkpoint b)
        {
            if (a != b && a.m_index == b.m_index)
            {
                return 0;
            }
            if (a.m_index > b.m_index)
            {
                return 1;
            }
            if (a.m_index < b.m_index)
            {
                return -1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Only checkpoints active at call time are found, since GetComponentsInChildren without the
    /// include-inactive flag skips inactive ones.
    /// </summary>
    public List<Checkpoint> GetOrderedCheckpoints()
    {
        Zone zone = ZoneManager.Instance.ActiveZoneObject;
        Checkpoint[] checkpoints = zone.GetComponentsInChildren<Checkpoint>();
        List<Checkpoint> result = new List<Checkpoint>(checkpoints);
        result.Sort(new CheckpointCompare());
        return result;
    }

    /// <summary>
    /// Replays progress up to m_startAtCheckpointIndex. Every checkpoint at or below it marks its
    /// finalize objects complete and its listed objects delete-on-respawn. The one equal to it
    /// restores the saved variable database, becomes current through DoCheckpoint, and puts the
    /// game in Playing. With checkpoints 0 to 3 and target 2, checkpoints 0, 1 and 2 finalize and 3
    /// is never reached. If no checkpoint has the target index, all lower ones finalize and the
    /// target stays pending.
    /// </summary>
    public void LoadLatestCheckpoint()
    {
        List<Checkpoint> list = GetOrderedCheckpoints();

        for (int i = 0; i < list.Count; ++i)
        {
            Checkpoint checkpoint = list[i];

            if (checkpoint.m_index <= m_startAtCheckpointIndex)
            {
                //additional restore support to notify objects that are already complete
                for (int r = 0; r < checkpoint.m_finalizeObjects.Length; ++r)
                {
                    RestoreSupport restore = checkpoint.m_finalizeObjects[r];
                    if (restore != null)
                    {
                        CauseAndEffectSystem ces = restore.GetComponent<CauseAndEffectSystem>();
                        if (ces != null)
                        {
                            // A finalized system becomes inactive and complete, so the !IsComplete
                            // test in RespawnPlayers keeps it from being reset.
                            ces.IsActive = false;
                            ces.IsComplete = true;
                        }

                        restore.IsComplete = true;
                    }
                }

                if (checkpoint.m_markAsDeleteOnRespawn != null)
                {
                    for (int u = 0; u < checkpoint.m_markAsDeleteOnRespawn.Length; ++u)
                    {
                        if (checkpoint.m_markAsDeleteOnRespawn[u] != null)
                        {
                            checkpoint.m_markAsDeleteOnRespawn[u].DeleteOnRespawn = true;
                        }
                    }
                }
            }

            if (checkpoint.m_index == m_startAtCheckpointIndex)
            {
                if (m_loadedSaveSlot >= 0)				
                {
                    string variableDBString = m_gamestateSerializer.LoadString("VariableDatabase_" + m_loadedSaveSlot);
                    VariableDatabase variableDB = Game.Acquire<VariableDatabase>();
                    variableDB.FromJSON(variableDBString);

                    //reset to -1 so you can't save + load over an actual checkpoint
                    m_loadedSaveSlot = -1;
                }

                // Cleared before DoCheckpoint so a later OnZoneReady does not replay this load.
                m_startAtCheckpointIndex = -1;
                
                DoCheckpoint(checkpoint, null, false);
                
                checkpoint.SetupHardLoad();
                
                for (int j = 0; j < m_spawners.Length; ++j)
                {
                    m_spawners[j].m_spawnSwimming = checkpoint.m_forceSwimming;
                }

                GamestateManager.Instance.SetGamestate(GamestateManager.Gamestate.Playing);
                
                // m_dynamicCamera comes from Init, which OnZoneReady runs before this method.
                m_dynamicCamera.DynamicSetup();

                return;
            }
        }
    }
	
	/// <summary>
	/// Persists accumulated play time and commits when the manager is destroyed.
	/// </summary>
	public void OnDestroy()
	{
		if (m_gamestateSerializer != null)
		{
			SavePlayTime();
			m_gamestateSerializer.Commit ();
		}
	}

	/// <summary>
	/// Runs after each zone loads. Outside the default zone, it runs Init and then either replays a
	/// pending HardLoad checkpoint or, for a fresh entry, unlocks the zone's chapter and hard
	/// saves. A pending index of 0 takes the fresh-entry path, since only values above 0 reach
	/// LoadLatestCheckpoint. The default zone clears pending loads and re-enables input. In every
	/// case, the play timer starts if it is not yet running and vsync is set for the zone.
	/// </summary>
	public void OnZoneReady(GameEvent evt, GameObject instigator, GameEventArgs args)
	{
		if (ZoneManager.Instance.InDefaultZone == false)
		{
			this.Init();
			// The spawners make the players on the next Update, as after a death.
			m_initializePlayers = true;

			if (m_startAtCheckpointIndex > 0)
			{
				LoadLatestCheckpoint();
			}
			else
			{
				ZoneManager zoneManager = Game.Acquire<ZoneManager>();
				// The chapter id is the active zone as text, which the chapter counts later read
				// back with int.Parse.
				this.ChapterUnlocked(zoneManager.ActiveZone.ToString());
				m_startAtCheckpointIndex = -1;
				m_currentSaveSlot = -1;

				if (ZoneManager.Instance.InIntermediaryLoadingScene == true)
				{
					// Inside a loading scene, the save is made against the upcoming scene rather
					// than the loading scene.
					HardSaveAtLevelIndex(ZoneManager.Instance.UpcomingScene);
				}else
				{
					HardSave();
				}
				ResetCameras();

				// saving anything set in the InsightViewed method since the last HardSave
				if (m_gamestateSerializer != null)
				{
					m_gamestateSerializer.Commit();
				}
			}
		}
		else 
		{
			m_startAtCheckpointIndex = -1;
			m_currentSaveSlot = -1;

			InputSystem.SetPlayerInputIgnoredPaused(false);
			InputSystem.SetPlayerInputIgnored(false);

			if (MIVIRO.Build.DemoBuild)
			{
				ResetInsights();
			}
		}

		if (!m_playTimer.IsTiming())
		{
			// The base is read only when the timer first starts; a negative stored value is
			// treated as 0.
			m_playTime = GetPlayTime ();

			if (m_playTime < 0)
				m_playTime = 0;

			m_playTimer.StartTiming ();
		}

        RenderManager.Instance.ClearVSync();
		Zone zone = ZoneManager.Instance.ActiveZoneObject;
		// Vsync is cleared for every zone and pushed again only for Scrimshaw zones.
		if (zone.IsScrimshaw)
		{
            RenderManager.Instance.PushVSync();
		}
	}

	/// <summary>
	/// Checks the raw stored list, without the numeric filter of GetUnlockedChapterIds. A null or
	/// empty id is never unlocked, and the serializer must be set.
	/// </summary>
	public bool IsChapterUnlocked(string id)
	{
		if (string.IsNullOrEmpty(id)) {
			return false;
		}
		
		string list = m_gamestateSerializer.LoadString( CHAPTERS_UNLOCKED );
		if (string.IsNullOrEmpty(list)) {
			return false;
		}
		
		// The id is looked for with a delimiter on each side in the list with one at each end, so
		// only a whole entry matches: in "12,2", "2" is found, not the "2" in "12".
		return (LIST_DELIM + list + LIST_DELIM).IndexOf(LIST_DELIM + id + LIST_DELIM) != -1;
	}
	
	// PUBLIC METHODS FROM HERE DOWN
	public List<string> GetUnlockedChapterIds()
	{
		if (m_gamestateSerializer == null)
		{
			return new List<string>();
		}
		
		string list = m_gamestateSerializer.LoadString( CHAPTERS_UNLOCKED );
		if (list == null)
		{
			list = System.String.Empty;
			m_gamestateSerializer.Save( CHAPTERS_UNLOCKED, list );
		}
		
		List<string> chaptersUnlocked = new List<string>(list.Split(LIST_DELIM));
		chaptersUnlocked.Remove(string.Empty);
		
		// remove chapters that have been unlocked but not in the past
		string[] unlocked = chaptersUnlocked.ToArray();
		for (int i = 0; i < unlocked.Length; i++)
		{
			float unlockedDateTime = -1f;
			float.TryParse(unlocked[i], out unlockedDateTime);
			if (unlockedDateTime <= 0f)
			{
				chaptersUnlocked.Remove(unlocked[i]);
			}
		}

		return chaptersUnlocked;
	}
	
	/// <summary>
	/// Appends a new id and stamps its FileTime under CHAPTERS_UNLOCKED_ON_&lt;id&gt;, returning
	/// true only when the id was not already listed. The completed-chapter count and progress stats
	/// are pushed on every call, new or not. Progress is the unlocked fraction times 100, so 3 of 4
	/// playable chapters gives 75. Nothing is committed here.
	/// </summary>
	public bool ChapterUnlocked(string id)
	{
		if (m_gamestateSerializer == null)
		{
			return false;
		}

		bool newlyUnlocked = false;
		List<string> chaptersUnlocked = GetUnlockedChapterIds();
		if (!chaptersUnlocked.Contains(id))
		{
			chaptersUnlocked.Add(id);
			m_gamestateSerializer.Save( CHAPTERS_UNLOCKED, string.Join(LIST_DELIM.ToString(), chaptersUnlocked.ToArray()) );
			
			long time = System.DateTime.Now.ToFileTime();
			m_gamestateSerializer.Save( CHAPTERS_UNLOCKED_ON + id, time.ToString() );
			newlyUnlocked = true;
		}
		
		var systemServices = Game.Acquire<SystemServices>();
		if (systemServices != null)
		{
			var onlineService = systemServices.OnlineService;
			if (onlineService != null)
			{
				onlineService.SetIntStat( Stat.Chapters_Completed, this.GetTotalChaptersCompleted() );
			}
		}

		if (systemServices != null)
		{
			var onlineService = systemServices.OnlineService;

			if (onlineService != null)
			{	
				float totalGameCompletion = this.GetTotalChapterPercentageUnlocked();

				onlineService.SetFloatStat(Stat.Game_Progress, totalGameCompletion * 100.0f);
			}
		}

		return newlyUnlocked;
	}
	
	/// <summary>
	/// Follows the same rules as GetUnlockedChapterIds: a missing key is stored as empty, and
	/// entries are kept only if they parse as a float above 0.
	/// </summary>
	public List<string> GetUnlockedInsightIds()
	{
		if (m_gamestateSerializer == null)
		{
			return new List<string>();
		}
		
		string list = m_gamestateSerializer.LoadString( INSIGHTS_UNLOCKED );
		if (list == null)
		{
			list = System.String.Empty;
			m_gamestateSerializer.Save( INSIGHTS_UNLOCKED, list );
		}
		
		List<string> insightsUnlocked = new List<string>(list.Split(LIST_DELIM));
		insightsUnlocked.Remove(string.Empty);
		
		// remove insights that have been unlocked but not in the past
		string[] unlocked = insightsUnlocked.ToArray();
		for (int i = 0; i < unlocked.Length; i++)
		{
			float unlockedDateTime = -1f;
			float.TryParse(unlocked[i], out unlockedDateTime);
			if (unlockedDateTime <= 0f)
			{
				insightsUnlocked.Remove(unlocked[i]);
			}
		}
		
		return insightsUnlocked;
	}
	
	/// <summary>
	/// Builds one entry per unlocked id with its stored FileTime unlock stamp, or 0 if the stamp is
	/// missing or unparsable. Viewed ids also get the largest stored viewed amount, and unviewed
	/// ids keep the default.
	/// </summary>
	public List<Insight.UnlockedInsight> GetUnlockedInsights()
	{
		List<Insight.UnlockedInsight> unlockedInsights = new List<Insight.UnlockedInsight>();
		if (m_gamestateSerializer == null)
		{
			return unlockedInsights;
		}

		List<string> insightsUnlocked = GetUnlockedInsightIds();
		List<string> insightsViewed = GetViewedInsightIds();

		for (int i = 0; i < insightsUnlocked.Count; i++)
		{
			string insightId = insightsUnlocked[i];

			Insight.UnlockedInsight unlockedInsight = new Insight.UnlockedInsight();
			unlockedInsight.m_id = insightId;

			//Get unlocked date info
			string unlockedTimeString = m_gamestateSerializer.LoadString(INSIGHT_UNLOCKED_ON + insightId);
			long unlockTime = 0L;
			long.TryParse(unlockedTimeString, out unlockTime);
			unlockedInsight.m_unlockedOn = unlockTime;

			if (insightsViewed.Contains(insightId) == true)
			{
				//Get viewed percentage info
				string percentageString = m_gamestateSerializer.LoadString(INSIGHT_AMOUNT_VIEWED + insightId);
				float percentage = 0.0F;
				float.TryParse(percentageString, out percentage);

				unlockedInsight.m_amountViewed = percentage;
			}

			unlockedInsights.Add(unlockedInsight);
		}

		return unlockedInsights;
	}

	/// <summary>
	/// Holds the same entries as GetUnlockedInsights, keyed by id; Dictionary.Add throws if the
	/// stored list repeats an id.
	/// </summary>
	public Dictionary<string, Insight.UnlockedInsight> GetUnlockedInsightsDictionary()
	{
		Dictionary<string, Insight.UnlockedInsight> unlockedInsights = new Dictionary<string, Insight.UnlockedInsight>();
		if (m_gamestateSerializer == null)
		{
			return unlockedInsights;
		}
		
		List<string> insightsUnlocked = GetUnlockedInsightIds();
		List<string> insightsViewed = GetViewedInsightIds();
		
		for (int i = 0; i < insightsUnlocked.Count; i++)
		{
			string insightId = insightsUnlocked[i];
			
			Insight.UnlockedInsight unlockedInsight = new Insight.UnlockedInsight();
			unlockedInsight.m_id = insightId;
			
			//Get unlocked date info
			string unlockedTimeString = m_gamestateSerializer.LoadString(INSIGHT_UNLOCKED_ON + insightId);
			long unlockTime = 0L;
			long.TryParse(unlockedTimeString, out unlockTime);
			unlockedInsight.m_unlockedOn = unlockTime;
			
			if (insightsViewed.Contains(insightId) == true)
			{
				//Get viewed percentage info
				string percentageString = m_gamestateSerializer.LoadString(INSIGHT_AMOUNT_VIEWED + insightId);
				float percentage = 0.0F;
				float.TryParse(percentageString, out percentage);
				
				unlockedInsight.m_amountViewed = percentage;
			}

			unlockedInsights.Add(insightId, unlockedInsight);
		}
		
		return unlockedInsights;
	}

	/// <summary>
	/// Returns the index in unlocked with the newest CHAPTERS_UNLOCKED_ON stamp. Ties keep the
	/// first because the test is strict, so stamps [5, 9, 9] give 1. An empty list gives 0, and a
	/// missing stamp counts as 0, which still beats the starting -1.
	/// </summary>
	public int GetLatestChapterUnlockedIndex( List<string> unlocked )
	{
		long lastUnlockedDate = -1L;
		int unlockedIndex = 0;

		for ( int i = 0 ; i < unlocked.Count ; ++i )
		{
			string timeString = m_gamestateSerializer.LoadString(CHAPTERS_UNLOCKED_ON + unlocked[i]);
			long unlockedDate = 0L;
			long.TryParse(timeString, out unlockedDate);
			
			if (unlockedDate > lastUnlockedDate)
			{
				lastUnlockedDate = unlockedDate;

				unlockedIndex = i;
			}
		}
		return unlockedIndex;
	}
	
	/// <summary>
	/// Runs the same search over the m_unlockedOn already loaded into each entry, so an insight
	/// stamped 0 loses to any dated one.
	/// </summary>
	public int GetLatestInsightUnlockedIndex( List<Insight.UnlockedInsight> unlocked )
	{
		long lastUnlockedDate = -1L;
		int unlockedIndex = 0;
		
		for ( int i = 0 ; i < unlocked.Count ; ++i )
		{
			if (unlocked[i].m_unlockedOn > lastUnlockedDate)
			{
				lastUnlockedDate = unlocked[i].m_unlockedOn;
				
				unlockedIndex = i;
			}
		}
		return unlockedIndex;
	}
	
	// Gather a list of insights that have been viewed
	public List<string> GetViewedInsightIds()
	{
		// Unlike the unlocked lists, pieces here are not filtered, so an empty piece from a stray
		// comma stays in the result.
		if (m_gamestateSerializer == null)
		{
			return new List<string>();
		}
		
		string list = m_gamestateSerializer.LoadString( INSIGHTS_VIEWED );
		if (string.IsNullOrEmpty(list))
		{
			return new List<string>();
		}

		return new List<string>(list.Split(LIST_DELIM));
	}

	/// <summary>
	/// Ignores ids not in Insight.Insights. A new id is appended and stamped with now, or with 0
	/// when forceOld is set; forceLatest restamps an id already unlocked. Returns true when it
	/// stamped and false otherwise. Only a new unlock pushes the unlocked-count stat, and nothing
	/// is committed here.
	/// </summary>
	public bool InsightUnlocked(string id, bool forceLatest = false, bool forceOld = false)
	{
		bool idExists = false;
		List<Insight.InsightEntry> insights = Insight.Insights;
		for (int i = 0; i < insights.Count; i++)
		{
			if (insights[i].m_id == id)
			{
				idExists = true;
				break;
			}
		}
		if (!idExists)
		{
			return false;
		}

		List<string> insightsUnlocked = GetUnlockedInsightIds();
		bool wasUnlocked = insightsUnlocked.Contains(id);
		if (!wasUnlocked)
		{
			insightsUnlocked.Add(id);

			if (m_gamestateSerializer != null)
			{
				m_gamestateSerializer.Save( INSIGHTS_UNLOCKED, string.Join(LIST_DELIM.ToString(), insightsUnlocked.ToArray()));
			}
		}

		// set unlocked on if it has never been unlocked before
		if (!wasUnlocked || forceLatest)
		{
			if (m_gamestateSerializer != null)
			{
				m_gamestateSerializer.Save( INSIGHTS_UNLOCKED, string.Join(LIST_DELIM.ToString(), insightsUnlocked.ToArray()));
				long time = System.DateTime.Now.ToFileTime();
				if (forceOld)
				{
					time = 0L;
				}
				m_gamestateSerializer.Save( INSIGHT_UNLOCKED_ON + id, time.ToString());
			}

			if (!wasUnlocked)
			{
				var systemServices = Game.Acquire<SystemServices>();
				if (systemServices != null)
				{
					var onlineService = systemServices.OnlineService;
					if (onlineService != null)
					{
						List<Insight.UnlockedInsight> unlockedInsights = this.GetUnlockedInsights();
						onlineService.SetIntStat( Stat.Insights_Unlocked, unlockedInsights.Count);
					}
				}
			}

			return true;
		}

		return false;
	}
	
	// tell the save load manager that it has been viewed
	// if it hasn't been viewed, increment insights watched
	public void InsightViewed(string id, float percentage)
	{
		if (m_gamestateSerializer == null)
		{
			return;
		}

		List<string> insightsViewed = GetViewedInsightIds();
		if (!insightsViewed.Contains(id))
		{
			insightsViewed.Add(id);
			m_gamestateSerializer.Save( INSIGHTS_VIEWED, string.Join(LIST_DELIM.ToString(), insightsViewed.ToArray()));

			var systemServices = Game.Acquire<SystemServices>();
			if (systemServices != null)
			{
				var onlineService = systemServices.OnlineService;
				if (onlineService != null)
				{
					onlineService.SetIntStat( Stat.Insights_Watched, insightsViewed.Count);
				}
			}
		}

		// only save the biggest amount viewed
		float currentPercentage = m_gamestateSerializer.LoadFloat(INSIGHT_AMOUNT_VIEWED + id);
		if (percentage > currentPercentage)
		{
			m_gamestateSerializer.Save( INSIGHT_AMOUNT_VIEWED + id, percentage);
		}

		float totalPercentage = this.GetTotalInsightPercentageWatched();
		// The achievement fires once at least 99% of the catalog has some viewed amount, e.g. 12
		// of 12. Every call then commits.
		if (totalPercentage >= 0.99f)
		{
			var systemServices = Game.Acquire<SystemServices>();
			if (systemServices != null)
			{
				var onlineService = systemServices.OnlineService;
				if (onlineService != null)
				{
					onlineService.SetAchievement( Achievement.Insights_All);
				}
			}
		}
		
		m_gamestateSerializer.Commit();
	}

	/// <summary>
	/// Searches the insight catalog in order and returns null when no entry has the id.
	/// </summary>
	public Insight.InsightEntry GetInsight(string id)
	{
		List<Insight.InsightEntry> insights = Insight.Insights;
		for (int i = 0; i < insights.Count; i++)
		{
			Insight.InsightEntry insight = insights[i];
			if (id == insight.m_id)
			{
				return insight;
			}
		}
		return null;
	}

	/// <summary>
	/// Compares list sizes only, not which ids: unlocked 1,2 with viewed 3 still reports true.
	/// </summary>
	public bool HasUnviewedInsights()
	{
		List<string> unlocked = GetUnlockedInsightIds();
		List<string> viewed = GetViewedInsightIds();

		return (unlocked.Count > viewed.Count);
	}
	
	public int GetUnviewedInsightCount()
	{
		List<string> unlocked = GetUnlockedInsightIds();
		List<string> viewed = GetViewedInsightIds();
		
		// A plain size difference, so it goes negative when more ids are listed as viewed than
		// unlocked.
		return (unlocked.Count - viewed.Count);
	}

	// Reset what has been viewed
	public void ResetInsights()
	{
		// Only viewed ids lose their amount and unlock stamp before both lists are deleted. The
		// serializer must be set, and nothing is committed.
		List<string> viewed = GetViewedInsightIds();
		for (int i = 0; i < viewed.Count; ++i)
		{
			string id = viewed[i];
			m_gamestateSerializer.DeleteKey( INSIGHT_AMOUNT_VIEWED + id );
			m_gamestateSerializer.DeleteKey( INSIGHT_UNLOCKED_ON + id );
		}
		m_gamestateSerializer.DeleteKey( INSIGHTS_VIEWED );
		m_gamestateSerializer.DeleteKey( INSIGHTS_UNLOCKED );
	}

	// Puts all insights in the unlocked insights list
	public void UnlockAllInsights()
	{
		// Each catalog id not yet unlocked gets a stamp of now.
		List<Insight.InsightEntry> entries = Insight.Insights;
		for(int i = 0; i < entries.Count; i++)
		{
			Insight.InsightEntry entry = entries[i];
			InsightUnlocked (entry.m_id, false, false);
		}
	}

	// Reset what has been unlocked
	public void ResetChapters()
	{
		// Deletes the stamp of each chapter that passes the filter, then the list itself.
		List<string> unlocked = GetUnlockedChapterIds();
		for (int i = 0; i < unlocked.Count; ++i)
		{
			string id = unlocked[i];
			m_gamestateSerializer.DeleteKey( CHAPTERS_UNLOCKED_ON + id );
		}
		m_gamestateSerializer.DeleteKey( CHAPTERS_UNLOCKED );
	}

	// Puts all chapters in the unlocked chapters list
	public void UnlockAllChapters()
	{
		ZoneManager zoneManager = Game.Acquire<ZoneManager>();
		List<ZoneManager.SceneEntry> levels = zoneManager.Levels;
		for(int i = 0; i < levels.Count; i++)
		{
			ZoneManager.SceneEntry entry = levels[i];
			// Stores each level's idString, which GetUnlockedChapterIds later keeps only if it
			// parses as a number above 0.
			ChapterUnlocked (entry.idString);
		}
	}
	
	public bool HasSaveGame()
	{
		//All save infomation goes into chapters unlocked so if this is empty
		//then clearly there is no save game data on the device
		if (m_gamestateSerializer == null)
		{
			return false;
		}
		// Needs at least two unlocked chapters; a count of 1 reports false.
		return (GetUnlockedChapterIds().Count > 1);
	}
	
	public void ResetAllSavedData()
	{
		if (m_gamestateSerializer == null)
		{
			return;
		}
		
		// Drops every key the serializer holds and commits at once.
		m_gamestateSerializer.Reset();
		m_gamestateSerializer.Commit();
	}

	public void SavePlayTime ()
	{
		// Stores the base read at timer start plus elapsed time, e.g. 100 + 50 = 150. The base is
		// not updated, so repeated saves do not double count. A negative elapsed counts as 0, and
		// nothing is saved before the timer starts.
		if (m_gamestateSerializer != null && m_playTimer.IsTiming () == true)
		{
			float elapsed = m_playTimer.GetElapsed () > 0 ? m_playTimer.GetElapsed () : 0;
			m_gamestateSerializer.Save (TIME_PLAYED, elapsed + m_playTime);
		}
	}

	public float GetPlayTime ()
	{
		// Returns 0 when no serializer is set.
		if (m_gamestateSerializer == null)
		{
			return 0.0F;
		}

		return m_gamestateSerializer.LoadFloat (TIME_PLAYED);
	}

	/// <summary>
	/// Returns the fraction of the whole catalog with a viewed amount above 0.001, so 3 of 12 gives
	/// 0.25.
	/// </summary>
	public float GetTotalInsightPercentageWatched()
	{
		List<Insight.InsightEntry> entries = Insight.Insights;
		int insightCount = entries.Count;

		List<Insight.UnlockedInsight> unlocked = GetUnlockedInsights();
		int viewedCount = 0;

		for (int i = 0; i < unlocked.Count; ++i)
		{
			Insight.UnlockedInsight currentInsight = unlocked[i];
			if (currentInsight.m_amountViewed > 0.001f)
			{
				viewedCount++;
			}
		}

		return (float)viewedCount/(float)insightCount;
	}

	/// <summary>
	/// Returns the fraction of playable levels whose id appears in the unlocked list, capped at 1,
	/// so 3 of 4 gives 0.75. Each unlocked entry goes through int.Parse, which throws on a
	/// non-integer entry such as "2.5".
	/// </summary>
	public float GetTotalChapterPercentageUnlocked()
	{
		ZoneManager zoneManager = Game.Acquire<ZoneManager>();
		List<ZoneManager.SceneEntry> chapters = zoneManager.Levels;
		List<string> unlocked = GetUnlockedChapterIds();

		int unlockedCount = 0;
		int chaptersCount = 0;

		for (int i = 0; i < chapters.Count; i++)
		{
			if (chapters[i].m_playable)
			{
				chaptersCount++;

				for (int j = 0; j < unlocked.Count; j++)
				{
					if (int.Parse(unlocked[j]) == chapters[i].id)
					{
						unlockedCount++;
						break;
					}
				}
			}
		}

		float result = (float)unlockedCount / (float)chaptersCount;
		return result > 1.0f ? 1.0f : result;
	}

	/// <summary>
	/// Counts the same matches as GetTotalChapterPercentageUnlocked, without the division.
	/// </summary>
	public int GetTotalChaptersCompleted()
	{
		ZoneManager zoneManager = Game.Acquire<ZoneManager>();
		List<ZoneManager.SceneEntry> chapters = zoneManager.Levels;
		List<string> unlocked = GetUnlockedChapterIds();

		int unlockedCount = 0;
		int chaptersCount = 0;
		
		for (int i = 0; i < chapters.Count; i++)
		{
			if (chapters[i].m_playable)
			{
				chaptersCount++;
				
				for (int j = 0; j < unlocked.Count; j++)
				{
					if (int.Parse(unlocked[j]) == chapters[i].id)
					{
						unlockedCount++;
						break;
					}
				}
			}
		}
		
		return unlockedCount;
	}

    /// <summary>
    /// Counts unlocked insights after the numeric filter.
    /// </summary>
    public int GetTotalInsightsUnlocked()
    {
		List<Insight.UnlockedInsight> unlocked = GetUnlockedInsights();
		
		return unlocked.Count; 
    }

	/// <summary>
	/// Matches chapterId against each level's m_index, not its id, and splits m_insightsContained
	/// on commas. Returns null when no level matches or the level lists no insights.
	/// </summary>
	public List<string> GetInsightsInChapter(int chapterId)
	{
		List<ZoneManager.SceneEntry> entries = ZoneManager.Instance.Levels;
		ZoneManager.SceneEntry zone = null;
		for (int i = 0; i < entries.Count; i++)
		{
			if (entries[i].m_index == chapterId)
			{
				zone = entries[i];
				break;
			}
		}

		if (zone == null || string.IsNullOrEmpty(zone.m_insightsContained))
		{
			return null;
		}

		List<string> insights = new List<string>();
		insights.AddRange(zone.m_insightsContained.Split(LIST_DELIM));

		return insights;
	}
}
