/// <summary>
/// How the actor is placed for an interaction: at the nearest of the trigger's dynamic locators,
/// or at its explicit forward or backward locator.
/// </summary>
public enum InteractionLocatorType
{
	Dynamic,
	Explicit,
}
