/// <summary>
/// Stance of a character; the animator's "Stance" flag toggles between them.
/// </summary>
public enum CharacterStance
{
	Standing,
	Crouching,
}
