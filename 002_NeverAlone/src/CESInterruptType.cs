/// <summary>
/// The kind of interruption; All is its only value.
/// </summary>
public enum CESInterruptType
{
	All,
}
