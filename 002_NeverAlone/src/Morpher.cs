/*
 * Base slider target whose methods do nothing until a subclass overrides them.
 */
using UnityEngine;

public class Morpher : MonoBehaviour 
{
	public virtual void SetSliderValue( float _value )
	{
	}

	public virtual float GetSliderValue()
	{
		return 0.0f;
	}
}
