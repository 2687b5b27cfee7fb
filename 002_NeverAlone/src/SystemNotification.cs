/// <summary>
/// Notification codes of the UI and the virtual gamepad, cast to uint for SystemNotifier. Those
/// with a SystemConstants code take it; the rest sit above every reserved range, after the
/// gamepad's layout and sensitivity codes.
/// </summary>
public enum SystemNotification : uint
{
	PLAYERS = SystemConstants.ControllerDisconnected,
	FRAMERATE = SystemConstants.InadequateFramerate,
	INADEQUATE_PERFORMANCE = SystemConstants.SeriousPerformanceIssues,
	LayoutChange = SystemConstants.VIRTUAL_GAMEPAD_LAYOUT_UPDATED,
	SensitivityChange = SystemConstants.JOYSTICK_SENSITIVITY,
	REGION,
	PlayerEnabled,
	PlayerDisabled,
	InteractivityChanged,
	ObjectiveSuccess,
	ObjectiveFailure,
	TaskSuccess,
	SystemReady,
}
