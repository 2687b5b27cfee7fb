/// <summary>
/// The ZoneManager's state machine states: Idle (0, the start state) and Loading a scene.
/// </summary>
public enum ZoneManagerState
{
	Idle = 0,
	Loading,
}
