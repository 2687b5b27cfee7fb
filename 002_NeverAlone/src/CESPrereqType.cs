/// <summary>
/// The kind of a link from one CES object to another.
/// </summary>
public enum CESPrereqType
{
	Prerequisite,
	Enable,
	Disable,
}
