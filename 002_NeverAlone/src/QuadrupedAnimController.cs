/// <summary>
/// A four-legged animal, such as a wolf, that can howl.
/// </summary>
public class QuadrupedAnimController : CharacterAnimBase
{
	public const string STATE_HOWL = "Base Layer.Howl";

	protected override void CreateAnimStates()
	{
		base.CreateAnimStates();
		AddMainState(STATE_HOWL, new QuadrupedHowlState(gameObject));
	}
}
