using UnityEngine;

/// <summary>
/// Base of the idle fidget states; it finds the character's animation controller.
/// </summary>
public class CharacterFidgetState : AnimState
{
	protected CharacterAnimBase m_animCtrl;

	public CharacterFidgetState(GameObject obj) : base(obj)
	{
		m_animCtrl = obj.GetComponent<CharacterAnimBase>();
	}
}
