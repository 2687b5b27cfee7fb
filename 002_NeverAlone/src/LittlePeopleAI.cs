/// <summary>
/// The little people; triggers for them test for this AI.
/// </summary>
public class LittlePeopleAI : NonPlayerAI
{
}
