using UnityEngine;

/// <summary>
/// Base of the tread-water states; it finds the character's animation controller.
/// </summary>
public class CharacterTreadWaterState : AnimState
{
	protected CharacterAnimBase m_animCtrl;

	public CharacterTreadWaterState(GameObject obj) : base(obj)
	{
		m_animCtrl = obj.GetComponent<CharacterAnimBase>();
	}
}
