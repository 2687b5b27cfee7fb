/// <summary>
/// How a system completed; it goes with the scheduler's notice when the system stops running.
/// </summary>
public enum CESCompletionType
{
	Terminator,
}
