/// <summary>
/// Groups the inspector fields of an animation controller that carry the AnimCtrlField attribute.
/// </summary>
public enum AnimCtrlFieldType
{
	Miscellaneous,
	Motion,
}
