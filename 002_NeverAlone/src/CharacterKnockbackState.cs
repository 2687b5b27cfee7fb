using UnityEngine;

/// <summary>
/// Base of the knockback states; it finds the character's animation controller.
/// </summary>
public class CharacterKnockbackState : AnimState
{
	protected CharacterAnimBase m_animCtrl;

	public CharacterKnockbackState(GameObject obj) : base(obj)
	{
		m_animCtrl = obj.GetComponent<CharacterAnimBase>();
	}
}
