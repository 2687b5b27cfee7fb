/// <summary>
/// The sub-code of SystemNotification.SystemReady: what the system became ready for.
/// </summary>
public enum SystemReadyCommands : uint
{
	Resume,
}
