/// <summary>
/// What a terminator does; the system offers reset and sub-system disabling.
/// </summary>
public enum CESTerminatorType
{
	Finalize,
	Reset,
	DisableSubSustem,
}
