/// <summary>
/// One of the agents that Game registers; no file asks anything of it, so it keeps only the
/// GameSystem hooks.
/// </summary>
public class GravityWellSystem : GameSystem
{
}
