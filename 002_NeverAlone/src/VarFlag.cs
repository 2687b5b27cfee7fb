/// <summary>
/// Marks on a Variable; a Public console variable is one a player may set.
/// </summary>
public enum VarFlag
{
	None,
	Public,
}
