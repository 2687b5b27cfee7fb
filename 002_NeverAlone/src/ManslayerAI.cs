/// <summary>
/// The manslayer; triggers for him test for this AI.
/// </summary>
public class ManslayerAI : PredatorAI
{
}
