/*
 * Switches UI between touch and external controller presentations. One class keeps its object
 * inactive. Two mirrored classes fill their labels with localized text in Awake and choose
 * visibility in OnEnable: a null master device or a virtual gamepad counts as touch. The toggle
 * class swaps two objects on enable and on controller connect, disconnect or update notifications.
 */
using UnityEngine;
using NeverAlone.Mobile;

namespace NeverAlone
{
	/// <summary>
	/// Start and Update only run while the object is active, so they deactivate it again whenever
	/// something reactivates it.
	/// </summary>
	public class DisplayIfShowDebugDefined : MonoBehaviour
	{
		void Awake()
		{
			gameObject.SetActive(false);
		}
		void Start()
		{
			gameObject.SetActive(false);
		}
		void Update()
		{
			gameObject.SetActive(false);
		}
	}

	public class DisplayUIWhenUsingExternalController : MonoBehaviour
	{
		public GameObject m_display;

		public void Awake()
		{
			if (m_display == null)
				return;
			m_display.SetActive( true );

			// Each label gets its text straight from its UILocalize key, and the UILocalize is
			// then disabled so it doesn't overwrite that text. A null or empty lookup leaves the
			// label's existing text.
			m_display.VisitAll<UILabel>( (UILabel label) =>
				{
					var localize = Game.Acquire<MIVIRO.Localization>();
					label.gameObject.SetActive(true);
					var localizeComponent = label.GetComponent<UILocalize>();
					localizeComponent.enabled = false;
					var s = localize.GetString(localizeComponent.key);
					if (! string.IsNullOrEmpty(s))
					    label.text = s;
				});
		}

		void OnEnable()
		{
			if (m_display == null)
				return;
			InputDevice d = Game.Acquire<InputSystem>().InputInterface.GetMasterInputDevice();
			// The device is only checked on enable, so a device change takes effect the next time
			// this component is enabled.
			if (d == null || d is VirtualGamepadInputDevice)
				m_display.SetActive( false );
			else
				m_display.SetActive( true );
		}
	}
	public class DisplayUIWhenUsingTouch : MonoBehaviour
	{
		public GameObject m_display;

		public void Awake()
		{
			if (m_display == null)
				return;

			m_display.SetActive( true );

			m_display.VisitAll<UILabel>( (UILabel label) =>
				{
					var localize = Game.Acquire<MIVIRO.Localization>();
					label.gameObject.SetActive(true);
					var localizeComponent = label.GetComponent<UILocalize>();
					localizeComponent.enabled = false;
					var s = localize.GetString(localizeComponent.key);
					if (! string.IsNullOrEmpty(s))
					    label.text = s;
				});
		}

		void OnEnable()
		{
			if (m_display == null)
				return;
			InputDevice d = Game.Acquire<InputSystem>().InputInterface.GetMasterInputDevice();
			// This is the inverse of the external controller class: the display shows for a null
			// device or a virtual gamepad and hides otherwise.
			if (d == null || d is VirtualGamepadInputDevice)
				m_display.SetActive( true );
			else
				m_display.SetActive( false );
		}
	}

	public class ToggleUIForTouchOrExternalController : MonoBehaviour, ISystemNotifyReceiver
	{
		public GameObject m_displayForTouch;
		public GameObject m_displayForExternalGameController;

		/// <summary>
		/// All other notifications are ignored.
		/// </summary>
		public void OnSystemNotification (uint notification, uint subnotification, System.EventArgs args)
		{
			switch((Notifications.Notification)notification)
			{
			case Notifications.Notification.ExternalControllerConnected:
			case Notifications.Notification.ExternalControllerDisconnected:
			case Notifications.Notification.ExternalControllerConnectionUpdated:
				UpdateDisplay();
				break;
			}
		}

		/// <summary>
		/// Subscribing in Start and unsubscribing in OnDestroy keeps notifications arriving while
		/// the object is disabled. OnEnable sets the initial state.
		/// </summary>
		void Start()
		{
			SystemNotifier.Instance.Subscribe(this);
		}

		void OnDestroy()
		{
			SystemNotifier.Instance.Unsubscribe(this);
		}
	
		void OnEnable()
		{
			UpdateDisplay();
		}

		void Show(GameObject go, bool show)
		{
			if (go == null)
				return;
			go.SetActive( show );
		}

		/// <summary>
		/// The static flag decides the state. Show skips either target when it is unassigned.
		/// </summary>
		void UpdateDisplay()
		{
			if (VirtualGamepadInputSystem.isUsingExternalGameController)
			{
				Show(m_displayForTouch, false);
				Show(m_displayForExternalGameController, true);
			}
			else
			{
				Show(m_displayForTouch, true);
				Show(m_displayForExternalGameController, false);
			}
		}
	}

}
