/// <summary>
/// The polar bear; triggers for it test for this AI.
/// </summary>
public class BearAI : PredatorAI
{
}
