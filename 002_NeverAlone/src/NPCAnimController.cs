using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Animation of a character that only plays scripted animations, such as dialog. Its dialog states
/// are registered so that AnimStateChanged reports them.
/// </summary>
public class NPCAnimController : BasicAnimation
{
	/// <summary>
	/// Full Animator state names, such as "Base Layer.Dialog1".
	/// </summary>
	public List<string> m_dialogStateNames = new List<string>();

	protected override void CreateAnimStates()
	{
		for (int i = 0; i < m_dialogStateNames.Count; i++)
		{
			AddAnimationState(AnimLayerType.Main, Animator.StringToHash(m_dialogStateNames[i]), new AnimState(gameObject));
		}
	}

	protected override void Update()
	{
		base.Update();
		PreUpdate();
		PostUpdate();
	}
}
