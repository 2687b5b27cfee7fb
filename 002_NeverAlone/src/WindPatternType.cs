/// <summary>
/// How a WindRegion reads its pattern curve: over time (Timed) or over the position across the
/// region (Positional).
/// </summary>
public enum WindPatternType
{
	Timed,
	Positional,
}
