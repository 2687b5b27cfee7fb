/*
 * Decides on each poll whether input should come from a physical joystick or from the on-screen
 * virtual gamepad. If the master device is already physical, the poll leaves it alone. Otherwise a
 * joystick button press can adopt a new joystick device and replace the current master. Only when
 * there's no master device at all does a VirtualGamepadInputDevice get created, and only once
 * virtual input appears. Either switch fires InputDeviceChanged.
 */
using UnityEngine;

namespace NeverAlone.Mobile
{
	public class VirtualGamepadInputSystem : InputSystemBase
	{
		public override string GetName()
		{
			return "Virtual Gamepad Input System";
		}
        
        /// <summary>
        /// Returns false when the input system, its interface or the master device is missing, and
        /// true only for a master device that isn't virtual.
        /// </summary>
        public static bool isUsingExternalGameController
        {
            get
            {
                InputSystem inputSys = Game.Acquire<InputSystem>();
                if (inputSys == null)
                {
                    return false;
                }

                InputSystemBase inputInterface = inputSys.InputInterface;
                if (inputInterface == null)
                {
                    return false;
                }

                InputDevice currentDevice = inputInterface.GetMasterInputDevice();

                return currentDevice != null && !(currentDevice is VirtualGamepadInputDevice);
            }
        }

        protected override void PollForJoystickEvents()
		{
			InputDevice currentDevice = GetMasterInputDevice();
			if(currentDevice != null && !(currentDevice is VirtualGamepadInputDevice))
			{
				return;	// don't fiddle if using a serious controller (360 or PS3) right now
			}

			// A physical button press takes priority even while the virtual device is master, and
			// it replaces that device.
			if (CheckForExternalGamepad())
			{
				GameEventManager.Instance.FireEvent(GameEvent.InputDeviceChanged, null, GameEventManager.DefaultGameEventArgs);
			}
			else if (currentDevice == null && CheckForVirtualGamepad())
			{
				GameEventManager.Instance.FireEvent(GameEvent.InputDeviceChanged, null, GameEventManager.DefaultGameEventArgs);
			}
		}

		bool CheckForExternalGamepad()
		{
			// Scans keycodes from Joystick1Button0 up to, but not including, Joystick4Button19.
			// The first pressed key that belongs to a joystick with no device yet wins.
			for (KeyCode key = KeyCode.Joystick1Button0; key < KeyCode.Joystick4Button19; key++)
			{
				if (InputSystem.GetKeyDown(key, false))
				{
					int joystickFromButton = Framework.GetJoystickFromKeyCode(key);
					if (joystickFromButton == -1)
					{
						continue;
					}

					if (DeviceExists(joystickFromButton))
					{
						continue;
					}

					string[] joystickNames = Input.GetJoystickNames();

					// Joystick numbers start at 1 while the names array starts at 0, so joystick 2
					// reads the name at index 1.
					int nameIndex = joystickFromButton - 1;
					if (joystickNames.Length <= nameIndex) // okay this should work, skipping joystick 0
					{
						continue;
					}

					InputDevice newDevice = CreateNewInputDevice(joystickNames[nameIndex], joystickFromButton, Bindings);
					if (newDevice == null)
					{
						continue;
					}

					InputDevice master = GetMasterInputDevice();
					if (master != null)
					{
						// The old master is removed before the new device is added, so the new
						// device takes its place.
						RemoveDeviceByID(master.ID);
					}

					newDevice.MapDeviceByKeyCode(key);
					AddDevice(newDevice);
					newDevice.Update();

					return true;
				}
			}

			return false;
		}

		bool CheckForVirtualGamepad()
		{
			// The virtual device is only installed once some virtual action is set. Each call
			// builds a new instance, so the caller only calls this when there's no master.
			if (!VirtualGamepad.InputState.IsAnyActionSet())
			{
				return false;
			}
			VirtualGamepadInputDevice device = new VirtualGamepadInputDevice();
			AddDevice(device);
			device.Update();

			return true;
		}
	}
}
