/// <summary>
/// The fox companion, with the permissions that CES tasks give it to sit and to hunt.
/// </summary>
public class FoxAnimController : CharacterAnimBase
{
	public bool AllowSitting { get; set; }
	public bool CanHunt { get; set; }

	protected override void Awake()
	{
		base.Awake();
		AllowSitting = true;
	}
}
