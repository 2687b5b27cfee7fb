/// <summary>
/// The blizzard man, who turns around with his tool.
/// </summary>
public class BlizzardManAnimController : CharacterAnimBase
{
	public const string STATE_TOOL = "Base Layer.Tool";

	protected override void CreateAnimStates()
	{
		base.CreateAnimStates();
		AddMainState(STATE_TOOL, new BlizzardManToolState(gameObject));
	}

	/// <summary>
	/// Set while the tool animation is turning him around.
	/// </summary>
	public bool DoToolTurn { get; set; }
}
