using UnityEngine;

namespace NeverAlone.UI
{
	/// <summary>
	/// UI page displayed while scene is loading.
	/// </summary>
	[RequireComponent(typeof(CanvasGroupFadingBehavior))]
	public class LoadingUIPage : MenuUIPage
	{
		[SerializeField]
		private LoadingInProgressBehavior m_inProgressBehavior;
		[SerializeField]
		private CanvasGroupFadingBehavior m_buttonGroupFader;
		[SerializeField]
		private GameObject m_newInsightsIcon;

		[SerializeField]
		private InputAction.Action m_launchSceneAction = InputAction.Action.Jump;

		/// <summary>
		/// m_launching blocks a second launch; m_loaded stays false until the scene load event
		/// arrives.
		/// </summary>
		private bool m_launching = false;
		private bool m_loaded = false;

		public override void OnPush(bool doTransition)
		{
			base.OnPush(doTransition);

			// The subscription is removed in OnPop, so each push must be matched by a pop.
			GameEventManager.Instance.Subscribe(OnSceneLoadComplete, GameEvent.SceneLoadComplete);

			m_inProgressBehavior.gameObject.SetActive(true);

			// m_loaded is reset here, so a page pushed again does not hold true from an
			// earlier load.
			m_loaded = false;
			m_launching = false;
		}

		public override void OnShow(bool doTransition)
		{
			base.OnShow(doTransition);

			SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
			m_newInsightsIcon.SetActive(slm.GetUnviewedInsightCount() > 0);
		}

		public override void OnPop(bool doTransition)
		{
			base.OnPop(doTransition);

			GameEventManager gem = GameEventManager.Instance;
			if(gem != null)
			{
				gem.Unsubscribe(OnSceneLoadComplete, GameEvent.SceneLoadComplete);
			}
		}

		public void LaunchScene()
		{
			// Ignored until loading has finished and while a launch is already in progress.
			if(!m_loaded || m_launching)
			{
				return;
			}

			ZoneManager zm = ZoneManager.Instance;
			// Launching only goes ahead while the zone manager still reports a scene load pending.
			if(!zm.IsLoadingScene)
			{
				return;
			}

			m_launching = true;
			// The buttons are made non-interactive before the fade so they cannot be pressed a
			// second time while fading out.
			m_buttonGroupFader.GetComponent<CanvasGroup>().interactable = false;
			m_buttonGroupFader.FadeTo(0.0f);

			m_inProgressBehavior.gameObject.SetActive(true);

			// Right before launching scene, clear out audio ducking
			// for game audio (this helps prevent some edge case cases
			// where the ducking hangs around from the title scene and
			// we then get pits of silent loading sounds).
			AudioController.ClearAllDucking();
			// Ducking levels of 1.0 are set both before and after LaunchScene, in case the launch
			// itself changes them.
			AudioController.SetCategoryDucking("Master/Game", 1.0f);
			AudioController.SetCategoryDucking("Master/Title", 1.0f);

			zm.LaunchScene();

			// Clear out non-game audio ducking, so we don't get
			// title audio bleeding into the gameplay.
			AudioController.SetCategoryDucking("Master/Game", 1.0f);
			AudioController.SetCategoryDucking("Master/Title", 1.0f);
		}

		public void ShowCulturalInsightsMenu()
		{
			UIManager uim = Game.AcquireComponent<UIManager>();
			if(!uim.InsightsMenuShowing)
			{
				uim.ShowInsights(true);
			}
		}

		protected override void Awake()
		{
			base.Awake();

			// Required references are checked at startup so that a missing one fails early, not in
			// the middle of loading.
			if(m_inProgressBehavior == null)
			{
				throw new System.MissingFieldException("m_inProgressBehavior");
			}

			if(m_buttonGroupFader == null)
			{
				throw new System.MissingFieldException("m_buttonGroupFader");
			}

			if(m_newInsightsIcon == null)
			{
				throw new System.MissingFieldException("m_newInsightsIcon");
			}
		}

		private void OnSceneLoadComplete(GameEvent gameEvent, GameObject sender, GameEventArgs args)
		{
			ZoneEventArgs zea = (ZoneEventArgs)args;
			// An auto-launched scene skips the button display; either way the page is marked as
			// loaded.
			if(!zea.AutoLaunch)
			{
				m_inProgressBehavior.gameObject.SetActive(false);
				m_buttonGroupFader.FadeTo(1.0f);
				m_buttonGroupFader.GetComponent<CanvasGroup>().interactable = true;

				SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
				m_newInsightsIcon.SetActive(slm.GetUnviewedInsightCount() > 0);
			}
			m_loaded = true;
		}

		private void Update()
		{
			if(Active && m_loaded && !m_launching)
			{
				InputDevice device = InputSystem.MasterInputDevice;
				// Virtual gamepad input is ignored here because on-screen buttons deliver it; only
				// physical devices launch the scene.
				if(device != null && !(device is Mobile.VirtualGamepadInputDevice) && device.GetActionDown(m_launchSceneAction))
				{
					LaunchScene();
				}
			}
		}
	}
}
