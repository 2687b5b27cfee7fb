/*
 * Holds one input snapshot: a bit per action in an int mask, plus a per-action float value.
 * SetAction and ClearAction keep the mask and the values in step, and Copy and CopyAction move
 * state between snapshots.
 */
using System;
using UnityEngine;

// Allows a crisp snapshot description of device inputs (buttons and axes)
// and responds by running whatever binding they may be attached to
public class InputCmd
{
	/// <summary>
	/// Bit n is set when action n is active; m_actionValues[n] holds its value.
	/// </summary>
	private int m_actions;
	private float[] m_actionValues = new float[26];

	// Constructor
	public InputCmd()
	{
		Reset();
	}

	public override string ToString()
	{
		// Gives the mask as 32 binary digits with bit 0 rightmost. For example, a mask of 5 prints
		// as twenty-nine zeros followed by "101".
		return Convert.ToString(m_actions, 2).PadLeft(32, '0');
	}

	public void Copy(InputCmd from)
	{
		for (int i = 0; i < 26; i ++)
		{
			m_actionValues[i] = from.m_actionValues[i];
		}
		m_actions = from.m_actions;
	}

	// Copy the action's set state from another command
	public void CopyAction(InputCmd from, InputAction.Action a)
	{
		if (from.IsActionSet(a))
			SetAction(a, from.GetActionValue(a));
		else
			ClearAction(a);
	}

	// Reset the command
	public void Reset()
	{
		for (int i = 0; i < 26; i ++)
		{
			m_actionValues[i] = 0.0f;
		}
		m_actions = 0;
	}

	public bool IsAnyActionSet()
	{
		return m_actions != 0;
	}

	public bool IsActionSet(InputAction.Action action)
	{
		int a = (int)action;
		if ((m_actions & (1 << a)) != 0)
			return true;

		return false;
	}
	
	public void ClearAction(InputAction.Action action)
	{
		// Masking the action number with 0x1F keeps the shift amount within 0 to 31, the width of
		// the int mask.
		m_actions &= ~(1 << ((int)action & 0x1F));
		m_actionValues[(int)action] = 0.0f;
	}

	public void ClearActionIfMatchesValue(InputAction.Action a, float value)
	{
		if (GetActionValue(a) == value)
			ClearAction(a);
	}
	
	public void SetAction(InputAction.Action action, float _value = 1.0f)
	{
		m_actions |= (1 << ((int)action & 0x1F));
		// Values are clamped to [-1, 1], so SetAction(a, 2.5f) stores 1.
		m_actionValues[(int)action] = Mathf.Clamp(_value, -1.0f, 1.0f);
	}
	
	public float GetActionValue(InputAction.Action action)
	{
		return m_actionValues[(int)action];
	}

	public bool IsAnyActionSetAboveThreshold(float threshold)
	{
		if (m_actions == 0)
			return false;
		
		// Checks the value of every slot rather than only the set bits. Cleared slots hold 0, so
		// with threshold 0.5 a value of -0.7 passes because its absolute value is 0.7.
		for (int i = 0; i < 26; i ++)
		{
			if (Mathf.Abs(m_actionValues[i]) >= threshold)
				return true;
		}
		
		return false;
	}
}
