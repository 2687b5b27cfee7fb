/// <summary>
/// Facing of a character along the level's X axis: forward faces +X.
/// </summary>
public enum CurrentDirection
{
	DirForward,
	DirBackward,
}
