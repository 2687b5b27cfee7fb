/// <summary>
/// Uses of the interact input that a component asks the animation controller to grant, one bit
/// each.
/// </summary>
public enum InteractUsage
{
	Interaction,
}
