/// <summary>
/// An animal that flees from the players; triggers for all prey test for it.
/// </summary>
public class PreyAI : NonPlayerAI
{
}
