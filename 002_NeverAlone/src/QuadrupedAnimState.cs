using UnityEngine;

/// <summary>
/// Base of the four-legged animals' animation states.
/// </summary>
public class QuadrupedAnimState : AnimState
{
	protected QuadrupedAnimController m_quadrupedCtrl;

	public QuadrupedAnimState(GameObject obj) : base(obj)
	{
		m_quadrupedCtrl = obj.GetComponent<QuadrupedAnimController>();
	}
}
