/// <summary>
/// An animal that hunts the players; triggers for all predators test for it.
/// </summary>
public class PredatorAI : NonPlayerAI
{
}
