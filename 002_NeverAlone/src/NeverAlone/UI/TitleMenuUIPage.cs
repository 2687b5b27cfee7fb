/*
 * Title screen page. The play action continues from save slot 1, and the pause action opens the
 * pause menu. If there is no save, the save's zone is one of two configured zone ids, or the hard
 * load fails, it shows a message page whose dismissal loads the new game scene.
 */
using UnityEngine;
using MIVIRO;
using NeverAlone.Mobile;

namespace NeverAlone.UI
{
	public class TitleMenuUIPage : MenuUIPage
	{
		[SerializeField]
		private MessageUIPage m_bestExperiencePrefab = null;

		[SerializeField]
		private int m_newGameSceneIndex = 13;

		[SerializeField]
		private InputAction.Action m_playAction = InputAction.Action.Jump;

		[SerializeField]
		private InputAction.Action m_pauseMenuAction = InputAction.Action.Interact;

		[SerializeField]
		private int m_finalZoneId = 1538092569;

		[SerializeField]
		private int m_preludeZoneId = 1756512083;

		public void Play()
		{
			if (!ZoneManager.Instance.IsLoadingScene)
			{
				SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
				SaveGame saveGame = slm.GetSavedGame(1);

				// HardLoad runs only when the earlier checks pass, because || stops at the first
				// true test.
				if(saveGame == null ||
				   saveGame.m_zoneId == m_finalZoneId ||
				   saveGame.m_zoneId == m_preludeZoneId ||
				   !slm.HardLoad(1))
				{
					ShowBestExperienceMessage();
				}
			}
		}

		public void ShowPauseMenu()
		{
			GamestateManager gm = Game.AcquireComponent<GamestateManager>();
			gm.SetPaused(true, true);

			UIManager uiManager = Game.AcquireComponent<UIManager>();
			if (!uiManager.IsPauseMenuShowing)
			{
				uiManager.ShowPauseMenu();
			}
		}

		void Update()
		{
			if (Active)
			{
				InputDevice masterInput = InputSystem.MasterInputDevice;
				if (masterInput != null)
				{
					// Virtual gamepad input is ignored here. If both actions go down in the same
					// frame, the play action wins.
					if (masterInput is VirtualGamepadInputDevice) { return; }

					if(masterInput.GetActionDown(m_playAction))
					{
						Play();
					}
					else if(masterInput.GetActionDown(m_pauseMenuAction))
					{
						ShowPauseMenu();
					}
				}
			}
		}

		void ShowBestExperienceMessage()
		{
			MessageUIPage mup = Instantiate(m_bestExperiencePrefab) as MessageUIPage;
			mup.transform.SetParent(transform.parent, false);
			mup.OnDismissEvent.AddListener(LoadInitialScene);

			UIManager uiManager = Game.AcquireComponent<UIManager>();
			uiManager.m_uiStack.Push(mup);
		}

		void LoadInitialScene()
		{
			InputSystem.SetPlayerInputIgnored(false);
			ZoneManager.Instance.LoadScene(m_newGameSceneIndex);
		}
	}
}
