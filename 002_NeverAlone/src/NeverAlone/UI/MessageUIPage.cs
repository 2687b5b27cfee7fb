using UnityEngine;
using UnityEngine.Events;

namespace NeverAlone.UI
{
	/// <summary>
	/// UI page that displays a simple message. Good base for prompting
	/// the player for an acknowledgment. This class adds a DismissEvent which
	/// you can use to hook-up a callback from your UI element (like a UIButton).
	/// </summary>
	public class MessageUIPage : MenuUIPage
	{
		/// <summary>
		/// The MessageAlert.Dismiss custom event.
		/// </summary>
		[System.Serializable]
		public class DismissEvent : UnityEvent
		{
		}

		[SerializeField]
		private DismissEvent m_onDismissEvent = new DismissEvent();

		[SerializeField]
		private InputAction.Action m_dismissAction = InputAction.Action.Jump;

		/// <summary>
		/// Event fired when the alert is dismissed.
		/// </summary>
		public DismissEvent OnDismissEvent
		{
			get { return m_onDismissEvent; }
			set { m_onDismissEvent = value; }
		}

		/// <summary>
		/// Dismisses the alert.
		/// </summary>
		public void Dismiss()
		{
			// The page is popped before listeners run, so a callback that pushes a new page stacks
			// it above the pages below.
			PopUIPage();
			m_onDismissEvent.Invoke();
		}

		private void Update()
		{
			if(Active)
			{
				InputDevice device = InputSystem.MasterInputDevice;
				// Physical input only; touch users dismiss the page through the hooked-up button.
				if(device != null && !(device is Mobile.VirtualGamepadInputDevice) && device.GetActionDown(m_dismissAction))
				{
					Dismiss();
				}
			}
		}
	}
}
