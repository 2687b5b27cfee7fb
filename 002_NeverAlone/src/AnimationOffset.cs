/*
 * On start, moves every legacy Animation state on this object to the clamped fraction
 * m_offsetPercentage of its length.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimationOffset : MonoBehaviour
{
	public float m_offsetPercentage = 0;
	
	private void Start()
	{
		if(this.GetComponent<Animation>() == null)
			return;
	    m_offsetPercentage = Mathf.Clamp(m_offsetPercentage, 0, 1);
	    foreach(AnimationState state in GetComponent<Animation>())
	    {
	        state.time = Mathf.Lerp(0, state.length, m_offsetPercentage);
	    }
	}
}
