/// <summary>
/// The static way into the game's console: lines go to the DebugConsole agent when the game runs.
/// </summary>
public static class DevConsole
{
	public static void Log(string text)
	{
		DebugConsole console = Game.HasInstance() ? Game.Acquire<DebugConsole>() : null;
		if (console != null)
		{
			console.AddText(text);
		}
	}
}
