/// <summary>
/// How a target moves, which decides what a bola does to it: flying targets are pulled along and
/// fall, ground targets are dragged, immovable ones are not wrapped.
/// </summary>
public enum TargetMotionType
{
	Flying,
	Ground,
	Immovable,
}
