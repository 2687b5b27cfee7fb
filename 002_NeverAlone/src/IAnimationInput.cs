/// <summary>
/// Input that drives a character's animation controller, from a player's device or from an AI.
/// </summary>
public interface IAnimationInput
{
	float GetDesiredSpeed();
	float GetDesiredStance();
	bool IsInputIgnored();
	bool IsAI();
	bool IsJumpRequested();
	bool IsSpecialRequested();
	bool IsToggleRequested();
	bool IsInteractRequested();
	bool IsInteractHeld();
	/// <summary>
	/// True when the running interaction should stop; consume clears a forced stop once read.
	/// </summary>
	bool IsInteractStopRequested(bool consume);
	bool IsInteractGranted(InteractUsage usage);
}
