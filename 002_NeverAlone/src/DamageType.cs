/// <summary>
/// What a hit comes from.
/// </summary>
public enum DamageType
{
	Spirit,
	Water,
	Wind,
	Fall,
}
