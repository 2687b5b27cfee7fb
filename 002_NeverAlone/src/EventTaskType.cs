/// <summary>
/// Three event task kinds: an AI state change, an activation, a cinematic skip.
/// </summary>
public enum EventTaskType
{
	AIStateChange,
	Activation,
	CinematicSkip,
}
