using UnityEngine;

/// <summary>
/// Base of the wolf's recoil states.
/// </summary>
public class WolfRecoilState : QuadrupedAnimState
{
	protected WolfAnimController m_wolfCtrl;

	public WolfRecoilState(GameObject obj) : base(obj)
	{
		m_wolfCtrl = obj.GetComponent<WolfAnimController>();
	}
}
