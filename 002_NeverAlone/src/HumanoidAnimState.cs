using UnityEngine;

/// <summary>
/// Base of the humanoid animation states; it finds the controllers on the character.
/// </summary>
public class HumanoidAnimState : AnimState
{
	protected HumanoidAnimController m_humanCtrl;
	protected CharacterAnimBase m_animCtrl;

	public HumanoidAnimState(GameObject obj) : base(obj)
	{
		m_humanCtrl = obj.GetComponent<HumanoidAnimController>();
		m_animCtrl = obj.GetComponent<CharacterAnimBase>();
	}
}
