/// <summary>
/// Kinds of interaction an InteractionTrigger offers. The value indexes ActorInteraction's
/// behaviour list, so the order must match it.
/// </summary>
public enum InteractionType
{
	Activate,
	PushPull,
	LiftCarry,
	ScrubbedAnim,
	Collectible,
	Dig,
	Consumable,
	WindGrab,
}
