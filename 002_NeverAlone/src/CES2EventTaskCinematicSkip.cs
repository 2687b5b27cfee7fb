/*
 * Lets the player skip a cinematic in two steps: a first qualifying input shows a skip prompt, and
 * a second input or a click on the UI skip button ends the cinematic. Init subscribes
 * OnCinematicSkipRequested to the button and Term unsubscribes it, so the two must be paired.
 * DoUpdate polls input each frame unless the parent event has triggered or the game is paused or
 * loading. A skip marks the parent triggered, leaves cinematic mode, stops dialog, then either
 * quits to the main menu or starts a coroutine.
 */
using NeverAlone.Mobile;
using UnityEngine.Events;

public class CES2EventTaskCinematicSkip : CESEventTask
{
	public Checkpoint m_checkpoint;
	public bool m_onSkipReturnToTitleScreen;

	public CES2EventTaskCinematicSkip()
	{
	}

	public override EventTaskType GetTaskType()
	{
		return EventTaskType.CinematicSkip;
	}

	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_event_cancel_cinematic.png";
	}

	public override void Init(CES2Event parent)
	{
		base.Init(parent);
		UIManager component = Game.AcquireComponent<UIManager>();
		component.CinematicSkipButton.onClick.AddListener(OnCinematicSkipRequested);
	}

	public override void Term()
	{
		base.Term();
		UIManager component = Game.AcquireComponent<UIManager>();
		component.CinematicSkipButton.onClick.RemoveListener(OnCinematicSkipRequested);
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Cinematic) + "/" + CES2Event.GetTaskTypeName(EventTaskType.CinematicSkip);
	}

	public override void DoUpdate()
	{
		base.DoUpdate();
		if (m_parent.EventTriggered)
		{
			return;
		}
		if (GameObjectSingleton<GamestateManager>.Instance.IsGamePaused() || GameObjectSingleton<GamestateManager>.Instance.IsGameLoading())
		{
			return;
		}
		UIManager component = Game.AcquireComponent<UIManager>();
		InputDevice masterInputDevice = InputSystem.MasterInputDevice;
		if (component.IsShowingCinematicSkip())
		{
			// Virtual gamepad input is excluded here, so that device can only skip through the
			// button's click listener.
			if (masterInputDevice != null && !(masterInputDevice is VirtualGamepadInputDevice) && (InputSystem.GetButtonDown("CANCEL", false) || masterInputDevice.GetActionDown(InputAction.Action.Special)))
			{
				OnCinematicSkipRequested();
			}
		}
		else if (InputSystem.GetButtonDown("UI_ENTER", false) || (masterInputDevice != null && (masterInputDevice.GetActionDown(InputAction.Action.Jump) || masterInputDevice.GetActionDown(InputAction.Action.Special) || masterInputDevice.GetActionDown(InputAction.Action.Interact) || masterInputDevice.GetActionDown(InputAction.Action.Toggle))))
		{
			component.ShowCinematicSkip();
		}
	}

	private void OnCinematicSkipRequested()
	{
		// The button listener fires outside DoUpdate, so this guard is needed for clicks when the
		// parent is inactive or already triggered.
		if (!m_parent.IsActivated || m_parent.EventTriggered)
		{
			return;
		}
		UIManager component = Game.AcquireComponent<UIManager>();
		// Requests are ignored until the prompt has been shown for at least 0.1, so an input
		// arriving as the prompt appears does not also skip.
		if (component.CinematicSkipShowTime >= 0.1f)
		{
			// Setting this first makes DoUpdate and later calls return early, so the skip runs
			// once.
			m_parent.EventTriggered = true;
			GameObjectSingleton<GamestateManager>.Instance.CinematicMode = false;
			component.HideCinematicSkip();
			DialogManager dialogManager = Game.Acquire<DialogManager>();
			dialogManager.Stop();
			if (m_onSkipReturnToTitleScreen)
			{
				Game.QuitToMainMenu();
			}
			else
			{
				GameObjectSingleton<GamestateManager>.Instance.StartCoroutine(BELVONIACinematicUtils.FixAIPausedAfterCinematicCoroutine());
			}
		}
	}
}
