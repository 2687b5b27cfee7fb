/// <summary>
/// The kind of object a traversal climbs: a ladder or a rope.
/// </summary>
public enum TraversalType
{
	Ladder,
	Rope,
}
