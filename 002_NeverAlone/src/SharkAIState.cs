/// <summary>
/// State ids of the floating-threat AI.
/// </summary>
public static class SharkAIState
{
	public const int Idle = 0;
	public const int Patterned = 1;
	public const int Patrol = 2;
	public const int Chase = 3;
	public const int Retreat = 4;
}
