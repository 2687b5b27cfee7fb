/// <summary>
/// Kinds of animation state change: entering or leaving a state, or transitioning into or out of
/// it.
/// </summary>
public enum AnimStateChangeType
{
	Enter,
	Exit,
	EnterTransition,
	ExitTransition,
}
