/*
 * Moves the object from its position at Start toward m_morphPosition, in local or world space, by
 * a 0 to 1 percentage shaped through m_motionCurve.
 */
using UnityEngine;


public class PositionMorpher : Morpher 
{
	public bool m_localPosition = true;
	public AnimationCurve m_motionCurve;
	Vector3 m_startPosition;
	public Vector3 m_morphPosition;
	
	public float m_Percentage = 0.0f;

	void Start () 
	{
		if(m_localPosition) {
			m_startPosition = transform.localPosition;
		} else {
			m_startPosition = transform.position;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		m_Percentage = Mathf.Clamp(m_Percentage, 0.0f, 1.0f);
		// The curve remaps the clamped percentage, so a curve value of 0.5 places the object
		// halfway between start and target.
		float percentResult =  m_motionCurve.Evaluate(m_Percentage);
		if(m_localPosition) {
			transform.localPosition = Vector3.Lerp(m_startPosition, m_morphPosition, percentResult);
		} else {
			transform.position = Vector3.Lerp(m_startPosition, m_morphPosition, percentResult);
		}
	}
	
	public override void SetSliderValue(float _value)
	{
		m_Percentage = Mathf.Clamp(_value, 0.0f, 1.0f);
	}
}
