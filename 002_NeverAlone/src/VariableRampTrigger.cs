/*
 * Stores each ramp value as the float variable named by m_varName, skipping the write when the
 * name is empty or no VariableDatabase is acquired.
 */
using UnityEngine;

public class VariableRampTrigger : RampTrigger
{
	public string m_varName;
	
	public override void SetRamp(float lerp)
	{
		if (string.IsNullOrEmpty(m_varName))
		{
			return;
		}
		
		VariableDatabase vars = Game.Acquire<VariableDatabase>();
		if (vars == null)
		{
			return;
		}
		
		vars.SetFloat(m_varName, lerp, false);
	}
}
