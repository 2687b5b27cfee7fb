/*
 * Activates its GameObject only when m_inputDevice matches the current master device. A null
 * master device or a virtual gamepad counts as Touch, and any other device counts as
 * ExternalController. The check runs in Awake and again on each InputDeviceChanged event.
 */
using UnityEngine;

namespace NeverAlone.UI
{
	using NeverAlone.Mobile; //for VirtualGamepadInputDevice
	
	public class EnableForInputDeviceBehavior : MonoBehaviour 
	{
		[SerializeField] private InputDevice m_inputDevice;

		public void Awake()
		{
			if( GameEventManager.Instance != null )
			{
				// Subscribing in Awake and unsubscribing in OnDestroy keeps the handler live while
				// the object is inactive, so an object this deactivated can turn itself back on.
				GameEventManager.Instance.Subscribe( OnInputDeviceChanged, GameEvent.InputDeviceChanged );
			}
			SetForCurrentDevice();
		}

		public void OnDestroy()
		{
			if( GameEventManager.Instance != null )
			{
				GameEventManager.Instance.Unsubscribe( OnInputDeviceChanged, GameEvent.InputDeviceChanged );
			}
		}

		private void OnInputDeviceChanged( GameEvent evt, GameObject instigator, GameEventArgs args )
		{
			SetForCurrentDevice();
		}

		private void SetForCurrentDevice()
		{
			if( InputSystem.MasterInputDevice is VirtualGamepadInputDevice || InputSystem.MasterInputDevice == null )
			{
				gameObject.SetActive( m_inputDevice == InputDevice.Touch );
			}
			else
			{
				gameObject.SetActive( m_inputDevice == InputDevice.ExternalController );
			}
		}

		public enum InputDevice
		{
			ExternalController,
			Touch,
		}
	}
}
