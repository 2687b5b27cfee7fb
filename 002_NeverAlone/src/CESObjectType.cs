/// <summary>
/// The kind of a CES object in a system's graph; None means no kind.
/// </summary>
public enum CESObjectType
{
	None,
	Action,
	Condition,
	Event,
	Terminator,
	SubSystem,
	Publisher,
	Formula,
}
