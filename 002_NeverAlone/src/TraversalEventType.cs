/// <summary>
/// A traversal event carried by TraversalArgs: getting on or off at a mount point.
/// </summary>
public enum TraversalEventType
{
	Mount,
	Dismount,
}
