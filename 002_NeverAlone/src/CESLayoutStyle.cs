/// <summary>
/// The direction in which new objects and a sub-system's contents are laid out.
/// </summary>
public enum CESLayoutStyle
{
	Vertical,
	Horizontal,
}
