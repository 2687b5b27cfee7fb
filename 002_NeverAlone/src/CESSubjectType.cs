/// <summary>
/// Whom a CES object acts on: a player, or the object mapped in the task's inspector. The leaf tasks
/// name the mapped object Other, OtherObject and No_Player_Indicated; the three are one value.
/// </summary>
public enum CESSubjectType
{
	Girl,
	Companion,
	Other,
	OtherObject = Other,
	No_Player_Indicated = Other,
}
