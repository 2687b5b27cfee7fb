/// <summary>
/// Direction of travel along the level's X axis that a trigger or region responds to.
/// </summary>
public enum GameDirection
{
	Both,
	LeftToRight,
	RightToLeft,
}
