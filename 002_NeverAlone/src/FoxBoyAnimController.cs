/// <summary>
/// The companion in his spirit-boy form; he can encourage the girl in one of several styles.
/// </summary>
public class FoxBoyAnimController : CharacterAnimBase
{
	public const string PARAM_ENCOURAGE = "Encourage";
	public const string PARAM_ENCOURAGE_STYLE = "EncourageStyle";

	/// <summary>
	/// Plays encouragement number style through the Animator.
	/// </summary>
	public void Encourage(int style)
	{
		if (!InitializeAnimator())
			return;
		m_anim.SetInteger(PARAM_ENCOURAGE_STYLE, style);
		m_anim.SetTrigger(PARAM_ENCOURAGE);
	}
}
