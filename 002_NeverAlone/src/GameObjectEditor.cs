/// <summary>
/// An editor agent that Game registers where reflection is supported; no file asks anything of
/// it, so it keeps only the GameSystem hooks.
/// </summary>
public class GameObjectEditor : GameSystem
{
}
