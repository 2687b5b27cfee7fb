using UnityEngine;

/// <summary>
/// Turns an Animator float parameter driven by an animation curve into an animation event: the
/// owner hears the parameter's name each time the value rises past the threshold.
/// </summary>
public class CurveEventListener
{
	public const float THRESHOLD = 0.5f;

	private BasicAnimation m_owner;
	private Animator m_anim;
	private string m_param;
	private bool m_wasAbove;

	public CurveEventListener(BasicAnimation owner, Animator anim, string param)
	{
		m_owner = owner;
		m_anim = anim;
		m_param = param;
		m_wasAbove = (m_anim != null) && m_anim.GetFloat(m_param) > THRESHOLD;
	}

	public void Update()
	{
		if (m_anim == null)
			return;

		bool above = m_anim.GetFloat(m_param) > THRESHOLD;
		if (above && !m_wasAbove)
		{
			m_owner.OnAnimationEventFired(m_param);
		}
		m_wasAbove = above;
	}
}
