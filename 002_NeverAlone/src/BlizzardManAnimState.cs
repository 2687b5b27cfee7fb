using UnityEngine;

/// <summary>
/// Base of the blizzard man's animation states.
/// </summary>
public class BlizzardManAnimState : AnimState
{
	protected BlizzardManAnimController m_bmCtrl;

	public BlizzardManAnimState(GameObject obj) : base(obj)
	{
		m_bmCtrl = obj.GetComponent<BlizzardManAnimController>();
	}
}
