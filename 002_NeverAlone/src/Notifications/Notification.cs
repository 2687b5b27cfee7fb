namespace Notifications
{
	/// <summary>
	/// Controller notifications that the touch/controller UI toggles refresh on, valued as the
	/// SystemConstants codes: a controller added (as InputSystem notifies it) updates the connection.
	/// </summary>
	public enum Notification : uint
	{
		ExternalControllerConnected = SystemConstants.ControllerConnected,
		ExternalControllerDisconnected = SystemConstants.ControllerDisconnected,
		ExternalControllerConnectionUpdated = SystemConstants.ControllerAdded,
	}
}
