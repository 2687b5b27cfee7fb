/// <summary>
/// The keyboard and mouse as one device; it is always connected.
/// </summary>
public class MouseAndKeyboardInputDevice : InputDevice
{
	public MouseAndKeyboardInputDevice(string name, int id, InputBindings bindings) : base(name, id, bindings)
	{
	}

	public override bool IsConnected()
	{
		return true;
	}
}
