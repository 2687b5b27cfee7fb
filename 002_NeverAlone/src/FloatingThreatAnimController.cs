/// <summary>
/// Animation of a floating threat; its AI raises the Extend and Retract flags.
/// </summary>
public class FloatingThreatAnimController : BasicAnimation
{
	protected override void Update()
	{
		base.Update();
		PreUpdate();
		PostUpdate();
	}
}
