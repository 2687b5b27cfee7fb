using UnityEngine;

namespace NeverAlone.Mobile
{
	public class VirtualGamepadInputDevice : InputDevice
	{
		public const string DEVICE_NAME = "virtual_gamepad";

		static private InputBindings NO_BINDINGS = new InputBindings();
		public override bool IsConnected() 
		{ 
			return true;
		}

		public override void BuildInputCmd()
		{
			PreviousInputCmd.Copy(CurrentInputCmd);
			// The previous state is copied first so the base class can detect press and release
			// edges between frames.
			CurrentInputCmd.Copy(VirtualGamepad.InputState);
		}

		/// <summary>
		/// Fixed id 0, which no joystick (1 to 4) has, and empty bindings, because the input comes
		/// from VirtualGamepad.InputState rather than from key mappings.
		/// </summary>
		public VirtualGamepadInputDevice() : this(DEVICE_NAME, 0, NO_BINDINGS) 
		{
		}

		public VirtualGamepadInputDevice( string name, int id, InputBindings bindings ) : base(name, id, bindings)
		{
		}
	}
}
