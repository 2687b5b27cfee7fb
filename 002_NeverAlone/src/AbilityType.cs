/// <summary>
/// The kinds of ability a character's AbilityController can hold.
/// </summary>
public enum AbilityType
{
	SpiritReveal,
}
