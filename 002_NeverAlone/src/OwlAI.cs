/// <summary>
/// An owl; triggers for owls test for this AI.
/// </summary>
public class OwlAI : PredatorAI
{
}
