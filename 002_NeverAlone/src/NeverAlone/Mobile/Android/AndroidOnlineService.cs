#define USE_ADVANCED_GOOGLE_PLAY_SERVICES
using UnityEngine;

namespace NeverAlone.Mobile.Android
{
	public class AndroidOnlineService : OnlineService
	{
		const string c_snapshotName = "NEVER_ALONE_SNAPSHOT";

		const string PREF_CANCEL =				"_na_googleplayservices_cancel";
		const string PREF_EXPLICIT_SIGNOUT =	"_na_googleplayservices_explicitsignout";
		
		public AndroidOnlineService()
			: base()
		{
		}
		
		public override void OnShutdown()
		{
			GameEventManager.Instance.Unsubscribe(OnShowAchievements, GameEvent.ShowAchievements);
			GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
			GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
		}

		void Connect()
		{
			SA_Singleton<GooglePlayConnection>.Instance.Connect();
		}
		
		bool onAuthSuccessShowAchievements
		{
			get;
			set;
		}
		
		public override bool IsLoggedIn
		{
			get
			{
				return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
			}
		}

		bool loginCancelPref
		{
			get
			{
				return loginCancelCount > 0;
			}
		}
		int loginCancelCount
		{
			get { return PlayerPrefs.GetInt(PREF_CANCEL, 0); }
		}

		bool userExplicitlySignedOut
		{
			get { return PlayerPrefs.GetInt(PREF_EXPLICIT_SIGNOUT, 1) > 0; }
			
			set { PlayerPrefs.SetInt(PREF_EXPLICIT_SIGNOUT, (value ? 1 : 0)); }
		}

		void IncrementCancelCount()
		{
			PlayerPrefs.SetInt(PREF_CANCEL, loginCancelCount + 1);
			cancelledThisSession = true;
		}

		bool cancelledThisSession
		{
			get;
			set;
		}

		void OnPlayerConnected()
		{
			userExplicitlySignedOut = false;
			PlayerPrefs.SetInt(PREF_CANCEL, 0);
			
			if (!m_playerConnected)
			{
				m_playerConnected = true;
				SA_Singleton<GooglePlayManager>.Instance.LoadAchievements();
				
				if (onAuthSuccessShowAchievements)
				{
					 SA_Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
				}
			}
		}

		void OnPlayerDisconnected()
		{
			m_playerConnected = false;
			userExplicitlySignedOut = true;
		}
		
		public override void OnLateStart()
		{
			if (Logging.logInfo) Debug.Log("Google Play Services - authenticating...");
			
			GameEventManager.Instance.Subscribe(OnShowAchievements, GameEvent.ShowAchievements);
			
			GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
			GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
			
#if USE_ADVANCED_GOOGLE_PLAY_SERVICES
			if (userExplicitlySignedOut)
			{
				// this means we can't display achievements to Google Play as the user is explicitly signed out
				return;
			}
#endif

			Connect();
		}

		void OnShowAchievements(GameEvent evt, GameObject src, GameEventArgs args)
		{
			if (Logging.logInfo) Debug.Log("Google Play Services - Show Achievements: isLoggedIn=" + IsLoggedIn);

			if (IsLoggedIn)
			{
				SA_Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
			}
			else
			{
#if USE_ADVANCED_GOOGLE_PLAY_SERVICES
				if (cancelledThisSession || loginCancelCount >= 3)
				{
					// game center has been canceled before in this session
					// don't attempt to display UI to the user - instead prompt them to login in the app meny
					
					if (Logging.logInfo) Debug.Log("Google Play Services - Prompting login to game center");
					GameEventManager.Instance.FireEvent(GameEvent.PromptAchievementsServiceLogin);
				}
				else
#endif
				{
					// try to authenticate to gain permission for UI
					if (Logging.logInfo) Debug.Log("Google Play Services - trying to log in");
					
					onAuthSuccessShowAchievements = true;
					Connect();
				}
			}
		}

		// returns the Google Play ID for a given achievement
		public static string ConvertAchievementToGooglePlayID(MIVIRO.Achievement a)
		{
			switch (a)
			{
			case MIVIRO.Achievement.FinishedChapter00:		return "achievement_close_call";
			case MIVIRO.Achievement.FinishedChapter01:		return "achievement_homecoming";
			case MIVIRO.Achievement.FinishedChapter02:		return "achievement_bola_expert";
			case MIVIRO.Achievement.FinishedChapter03a:	return "achievement_swallowed";
			case MIVIRO.Achievement.FinishedChapter03b:	return "achievement_sea_and_air";
			case MIVIRO.Achievement.FinishedChapter04:		return "achievement_highs_and_lows";
			case MIVIRO.Achievement.FinishedChapter05:		return "achievement_the_old_ways";
			case MIVIRO.Achievement.FinishedChapter06:		return string.Empty;
			case MIVIRO.Achievement.FinishedChapter07:		return "achievement_caribou_feet";

			case MIVIRO.Achievement.Insights_Tundra:		return "achievement_tundra_expert";
			case MIVIRO.Achievement.Insights_TundraVillage:return "achievement_village_historian";
			case MIVIRO.Achievement.Insights_IceFloes:		return "achievement_the_cold_truth";
			case MIVIRO.Achievement.Insights_Whale:		return "achievement_swimming_through_history";
			case MIVIRO.Achievement.Insights_Coastal:		return "achievement_seaside_lessons";
			case MIVIRO.Achievement.Insights_Forest:		return "achievement_dendrologist";
			case MIVIRO.Achievement.Insights_All:			return "achievement_insightful";
			default:									break;
			}
			
			return string.Empty;
		}

		public override void SetAchievement(MIVIRO.Achievement ach)
		{
			SA_Singleton<GooglePlayManager>.Instance.UnlockAchievement(ConvertAchievementToGooglePlayID(ach));
		}

		public override void UnsetAchievement(MIVIRO.Achievement ach)
		{
			SA_Singleton<GooglePlayManager>.Instance.ResetAchievement(ConvertAchievementToGooglePlayID(ach));
		}
		
		void RewardOfflineAchievements()
		{
			SaveLoadManager save = Game.AcquireComponent<SaveLoadManager>();
			if (save != null)
			{
				ZoneManager zones = ZoneManager.Instance;
				if (zones != null)
				{
					var chapters = zones.Levels;
					
					var unlockedChapter = save.GetUnlockedChapterIds();
					var unlockedInsights = save.GetUnlockedInsightIds();
					
					bool awardedForest = false;
					
					for (int i = 0; i < chapters.Count; ++i)
					{
						var s = chapters[i];
						
						if (unlockedChapter.Contains(s.idString)) // is chapter unlocked?
						{
							if (s.m_unlockedAchv != MIVIRO.Achievement.Invalid)
							{
								SetAchievement(s.m_unlockedAchv);
							}
						}
						
						if (s.m_insightAchv != MIVIRO.Achievement.Invalid)
						{
							var insightList = new System.Collections.Generic.List<string>(s.m_insightsContained.Split(','));
							
							bool awardedInsightAchievement = true;
							
							for (int j = 0; j < insightList.Count; ++j)
							{
								if (!unlockedInsights.Contains(insightList[j]))
								{
									awardedInsightAchievement = false;
									break;
								}
							}
							
							if (awardedInsightAchievement) // does the player have all the insights for this chapter unlocked
							{
								// hack
								if (s.m_insightAchv == MIVIRO.Achievement.Insights_Forest && !awardedForest)
								{
									awardedForest = true;
								}
								else
								{
									SetAchievement(s.m_insightAchv);
								}
							}
						}
					}
				}
				
				if (save.GetTotalInsightPercentageWatched() >= 0.99f)
				{
					SetAchievement(MIVIRO.Achievement.Insights_All);
				}
			}
		}

		void OnSnapshotSaved(GP_SpanshotLoadResult result)
		{
			if (result.IsSucceeded)
			{
				GameEventManager.Instance.FireEvent(GameEvent.CloudDataSaved, (GameObject)null, new OnlineService.CloudDataSavedEventArgs(true, result.Message, result.Snapshot.bytes, result.Snapshot.meta.Description));
			}
			else
			{
				GameEventManager.Instance.FireEvent(GameEvent.CloudDataSaved, (GameObject)null, new OnlineService.CloudDataSavedEventArgs(false, result.Message, null, string.Empty));
			}
		}
		
		void OnSnapshotLoaded(GP_SpanshotLoadResult result)
		{
			if (result.IsSucceeded)
			{
				GameEventManager.Instance.FireEvent(GameEvent.CloudDataLoaded, (GameObject)null, new OnlineService.CloudDataLoadedEventArgs(true, result.Snapshot.bytes, result.Snapshot.meta.Description));
			}
			else
			{
				GameEventManager.Instance.FireEvent(GameEvent.CloudDataLoaded, (GameObject)null, new OnlineService.CloudDataLoadedEventArgs(false, null, string.Empty));
			}
		}
		
		void OnSnapshotConflicted(GP_SnapshotConflict conflict)
		{
			var localSnapshot = conflict.Snapshot;
			var serverSnapshot = conflict.ConflictingSnapshot;
			
			var resolvedSnapshot = localSnapshot;
			
			// resolve the conflict by comparing timestamps and using whatever is most recent
			if (localSnapshot.meta.LastModifiedTimestamp < serverSnapshot.meta.LastModifiedTimestamp)
			{
				resolvedSnapshot = serverSnapshot;
			}
			
			conflict.Resolve(resolvedSnapshot);
			
			var stats = Game.Acquire<CloudSaveStatsService>();
			if (stats != null)
			{
				stats.AddConflict(new CloudSaveStatsService.Conflict
				{
					m_id = localSnapshot.meta.Description,
					m_conflictingId = serverSnapshot.meta.Description,
					m_resolutionId = resolvedSnapshot.meta.Description,
				});
			}
		}
		
		public override void SaveToCloud(byte[] data)
		{
		}
		
		public override void LoadFromCloud()
		{
		}
		
		public override void DeleteCloudData()
		{
		}
		
		bool m_playerConnected;
	}
}
