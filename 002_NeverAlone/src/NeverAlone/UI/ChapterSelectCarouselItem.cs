using MIVIRO.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using NeverAlone;

namespace NeverAlone.UI
{
	/// <summary>
	/// Carousel item that represents a selectable chapter
	/// </summary>
	public class ChapterSelectCarouselItem : CarouselPickerItemBehavior
	{
		[SerializeField]
		private int m_chapterIndex;
		
		/// <summary>
		/// Post-scrimshaw zone ID, since 4th was bumped to 11.
		/// </summary>
		[SerializeField]
		[Tooltip("Post-scrimshaw zone ID")]
		private int m_zoneId;


		[SerializeField]
		private bool m_alwaysUnlocked;

		[SerializeField]
		private ConfirmDenyUIPage m_loadConfirmationPrefab;

		[SerializeField]
		private GameObject m_resetButtonObject;
		
		[SerializeField]
		private LayoutGroup m_insightDisplayLayoutGroup;
		
		[SerializeField]
		private ChapterSelectInsightIconBehavior m_insightIconPrefab;

		[SerializeField]
		private bool m_requireLoadConfirmation = true;

		[SerializeField]
		private string m_onSelectedAudioId = "SFX_Menu_Accept";

		[SerializeField]
		private InputAction.Action m_interactAction = InputAction.Action.Jump;

		[SerializeField]
		private InputAction.Action m_resetChkptAction = InputAction.Action.Interact;

		private List<ChapterSelectInsightIconBehavior> m_insightIcons = new List<ChapterSelectInsightIconBehavior>();

		public bool IsUnlocked
		{
			get
			{
				// special case for chapters that do not have to be unlocked or are already unlocked
				if (m_alwaysUnlocked)
					return true;
				
				SaveLoadManager saveLoad = Game.AcquireComponent<SaveLoadManager>();
				if (saveLoad == null)
				{
					if (Logging.logErrors)
					{
					}
					return false;
				}

				ZoneManager zoneManager = Game.Acquire<ZoneManager>();
				if (zoneManager != null)
				{
					string chapterId = zoneManager.GetChapterIdForLevelIndex(m_chapterIndex).ToString();
					return saveLoad.IsChapterUnlocked(chapterId);
				}

				// can't check save, so assume it is not unlocked
				return false;
			}
		}

		public int ChapterIndex { get { return m_chapterIndex; } }

		/// <summary>
		/// Post-scrimshaw zone ID, since 4th was bumped to 11.
		/// </summary>
		public int ZoneId { get { return m_zoneId; } }

		public void LoadChapter()
		{
			if (Focused == false || ZoneManager.Instance.IsLoadingScene == true)
				return;

			AudioController.Play(m_onSelectedAudioId);

			if (m_requireLoadConfirmation == true)
			{
				UIManager uiManager = Game.AcquireComponent<UIManager>();
				if (uiManager)
				{
					ConfirmDenyUIPage confirmation = Instantiate(m_loadConfirmationPrefab) as ConfirmDenyUIPage;
					confirmation.transform.SetParent(uiManager.CanvasRoot, false);

					confirmation.OnConfirmEvent.AddListener( LoadChapterInternal );

					uiManager.m_uiStack.Push(confirmation, UIStack.TransitionType.Intro);
				}
			}
			else
			{
				LoadChapterInternal();
			}
		}

		public override void OnPointerUp()
		{
			base.OnPointerUp();
			if (Focused)
			{
				LoadChapter();
			}
		}

		public override void OnFocused()
		{
			base.OnFocused();

			if (ZoneManager.Instance != null && GameObjectSingleton<GamestateManager>.Instance != null)
			{
				// Only show when a valid zone is active for chapter select, and we should not show in cinematic mode
				ZoneManager.SceneEntry sceneEntry = ZoneManager.Instance.GetSceneEntryForLevelId(ZoneManager.Instance.ActiveZone);
				if (sceneEntry != null && sceneEntry.m_playable == true && ZoneManager.Instance.InDefaultZone == false && GameObjectSingleton<GamestateManager>.Instance.CinematicMode == false)
				{
					int activeZone = ZoneManager.Instance.ActiveZone;
					m_resetButtonObject.SetActive(activeZone == ZoneId);
				}
			}
		}

		public override void OnUnfocused()
		{
			base.OnUnfocused();
			m_resetButtonObject.SetActive(false);
		}

		protected override void Awake()
		{
			base.Awake();

			if (m_loadConfirmationPrefab == null && m_requireLoadConfirmation == true)
			{
				throw new System.MissingFieldException("m_loadConfirmationPrefab");
			}

			if (m_resetButtonObject == null)
			{
				throw new System.MissingFieldException("m_resetButtonObject");
			}
			
			if ( m_insightDisplayLayoutGroup == null )
			{
				throw new System.MissingFieldException("m_insightDisplayLayoutGroup");
			}
			
			if ( m_insightDisplayLayoutGroup == null )
			{
				throw new System.MissingFieldException("m_insightDisplayLayoutGroup");
			}
		}
		
		private void LoadChapterInternal()
		{
			// if a gamestate load is in progress, then ignore any button input for "load" chapter (must wait for the state change to have toggled to gameplay first, etc)
			if (ZoneManager.Instance.IsLoadingScene == true)
				return;
			
			UIManager uiManager = Game.AcquireComponent<UIManager>();
			uiManager.Unpause();

			// Stop any and all dialogs before the load
			DialogManager dialogManager = Game.Acquire<DialogManager>();
			if ( dialogManager != null )
			{
				dialogManager.Stop();
			}
			
			VariableDatabase variableDatabase = Game.Acquire<VariableDatabase>();
			if ( variableDatabase != null )
			{
				variableDatabase.Init();
			}

			Checkpoint.ClearCachedId();
			ZoneManager.Instance.LoadScene(m_chapterIndex);

			// since we're going to time zero, we want the debounce on the load chapter to not hit 
			// until we're back in the game, disable this and it will be set again when we're back in game
			InputSystem.SetPlayerInputIgnored(false);
		}

		private void Update()
		{
#if VIRTUAL_GAMEPAD
			return;
#endif
			if (!Focused || !ParentPageActive)
			{
				return;
			}

			InputDevice master = InputSystem.MasterInputDevice;
			if (master as NeverAlone.Mobile.VirtualGamepadInputDevice != null || master == null)
			{
				return;
			}

			if (master.GetActionDown(m_interactAction))
			{
				LoadChapter();
			}
			else if (master.GetActionDown(m_resetChkptAction))
			{
				if (m_resetButtonObject.activeSelf)
				{
					ChapterSelectUIPage selectPage = GetComponentInParent<ChapterSelectUIPage>();
					if (selectPage)
					{
						selectPage.ResetFromCheckpoint();
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the insight display, called when the chapter UI pages are unpaused.
		/// </summary>
		private void OnEnable()
		{
			SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
			List<string> insightList = saveLoadManager.GetInsightsInChapter(ChapterIndex);
			if (insightList != null && insightList.Count > 0)
			{
				while ( m_insightIcons.Count < insightList.Count )
				{
					ChapterSelectInsightIconBehavior newIcon = Instantiate(m_insightIconPrefab) as ChapterSelectInsightIconBehavior;
					newIcon.transform.SetParent(m_insightDisplayLayoutGroup.transform, false);
					m_insightIcons.Add(newIcon);
				}

				List<string> unlockedInsights = saveLoadManager.GetUnlockedInsightIds();
				int insightUnlocksInChapter = 0;
				for (int iii = 0; iii < unlockedInsights.Count; ++iii)
				{
					if (insightList.Contains(unlockedInsights[iii]))
					{
						++insightUnlocksInChapter;
					}
				}

				for (int iii = 0; iii < m_insightIcons.Count; ++iii)
				{
					m_insightIcons[iii].Unlocked = (iii < insightUnlocksInChapter);
				}
			}
		}
	}
}
