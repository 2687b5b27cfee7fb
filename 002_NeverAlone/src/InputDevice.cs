using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One player's controller. Each update it turns the keys and axes bound in its binding set into
/// this frame's InputCmd, keeping last frame's to tell presses from holds. Keyboard and mouse keys
/// are read as they are; a generic joystick button (JoystickButton0..19) is read on this device's
/// own joystick once MapDeviceByKeyCode has named it.
/// </summary>
public class InputDevice
{
	/// <summary>
	/// Axis indices up to 12 can be bound, but only 0 to 7 have an analog input to read.
	/// </summary>
	const int AXES_READ = 8;
	const int BUTTONS_PER_JOYSTICK = 20;

	static KeyCode[] s_keyCodes = null;

	protected string m_name;
	protected int m_id;
	protected InputBindings m_bindings;
	protected InputPrefs.Bindset m_bindSet = InputPrefs.Bindset.BIND_DEFAULT;
	protected KeyCode m_joystickButton0 = KeyCode.JoystickButton0;
	protected float m_rumbleLeft = 0.0f;
	protected float m_rumbleRight = 0.0f;

	InputCmd m_currentInputCmd = new InputCmd();
	InputCmd m_previousInputCmd = new InputCmd();
	InputRecording m_inputRecording = new InputRecording();

	public InputDevice(string name, int id, InputBindings bindings)
	{
		m_name = name;
		m_id = id;
		m_bindings = bindings;
	}

	public string Name
	{
		get { return m_name; }
	}

	public int ID
	{
		get { return m_id; }
	}

	/// <summary>
	/// The binding set this device reads; BIND_DEFAULT until it is assigned.
	/// </summary>
	public InputPrefs.Bindset BindSet
	{
		get { return m_bindSet; }
		set { m_bindSet = value; }
	}

	public InputCmd CurrentInputCmd
	{
		get { return m_currentInputCmd; }
	}

	public InputCmd PreviousInputCmd
	{
		get { return m_previousInputCmd; }
	}

	public InputRecording InputRecording
	{
		get { return m_inputRecording; }
	}

	/// <summary>
	/// A joystick device (ids 1 to 4) is connected while the engine still names a pad in its slot;
	/// any other device counts as connected.
	/// </summary>
	public virtual bool IsConnected()
	{
		if (m_id < 1 || m_id > 4)
		{
			return true;
		}
		string[] names = Input.GetJoystickNames();
		return names.Length >= m_id && !string.IsNullOrEmpty(names[m_id - 1]);
	}

	/// <summary>
	/// Takes the joystick whose button was pressed as this device's own, so generic joystick
	/// bindings read that joystick's buttons. A key of no joystick changes nothing.
	/// </summary>
	public void MapDeviceByKeyCode(KeyCode code)
	{
		int joystick = Framework.GetJoystickFromKeyCode(code);
		if (joystick == InputSystem.INVALID_DEVICE_ID)
		{
			return;
		}
		m_joystickButton0 = KeyCode.Joystick1Button0 + (joystick - 1) * BUTTONS_PER_JOYSTICK;
	}

	/// <summary>
	/// Plays back a recorded frame while the recording plays; otherwise reads the input, and keeps
	/// a copy while recording.
	/// </summary>
	public void Update()
	{
		if (m_inputRecording.IsPlaying())
		{
			m_previousInputCmd.Copy(m_currentInputCmd);
			if (m_inputRecording.Play(m_currentInputCmd))
			{
				return;
			}
		}

		BuildInputCmd();
		m_inputRecording.Record(m_currentInputCmd);
	}

	/// <summary>
	/// Bound axes past their deadzone set their action to the scaled value. Each held key adds its
	/// binding's value to its action, so opposite keys on one action cancel out.
	/// </summary>
	public virtual void BuildInputCmd()
	{
		m_previousInputCmd.Copy(m_currentInputCmd);
		m_currentInputCmd.Reset();

		for (int axis = 0; axis < AXES_READ; axis++)
		{
			InputBindings.InputAxisBinding axisBinding = m_bindings.FindAxisBinding(m_bindSet, axis);
			if (axisBinding == null)
			{
				continue;
			}
			string axisName = InputBindings.GetAnalogString(m_id, axis);
			if (axisName.Length == 0)
			{
				continue;
			}
			float value = Input.GetAxis(axisName) * axisBinding.Scale;
			if (Mathf.Abs(value) > axisBinding.Deadzone)
			{
				m_currentInputCmd.SetAction(axisBinding.Action, value);
			}
		}

		foreach (KeyCode code in KeyCodes())
		{
			if (!Input.GetKey(PhysicalKey(code)))
			{
				continue;
			}
			List<InputBindings.InputBinding> bindings = m_bindings.FindAllBindings(m_bindSet, code);
			for (int i = 0; i < bindings.Count; i++)
			{
				InputAction.Action action = bindings[i].Action;
				float value = bindings[i].Value;
				if (m_currentInputCmd.IsActionSet(action))
				{
					value += m_currentInputCmd.GetActionValue(action);
				}
				m_currentInputCmd.SetAction(action, value);
			}
		}
	}

	/// <summary>
	/// Set this frame and not the frame before.
	/// </summary>
	public bool GetActionDown(InputAction.Action action)
	{
		return m_currentInputCmd.IsActionSet(action) && !m_previousInputCmd.IsActionSet(action);
	}

	public bool GetActionHeld(InputAction.Action action)
	{
		return m_currentInputCmd.IsActionSet(action);
	}

	public float GetActionValue(InputAction.Action action)
	{
		return m_currentInputCmd.GetActionValue(action);
	}

	/// <summary>
	/// The direction of the action's value: 1, -1, or 0 when it is not pushed either way.
	/// </summary>
	public float GetSnappedActionValue(InputAction.Action action)
	{
		float value = m_currentInputCmd.GetActionValue(action);
		if (value > 0.0f)
		{
			return 1.0f;
		}
		if (value < 0.0f)
		{
			return -1.0f;
		}
		return 0.0f;
	}

	/// <summary>
	/// The first keyboard key bound to the action in this device's set, or None.
	/// </summary>
	public KeyCode FindPrimaryKeyCode(InputAction.Action action)
	{
		return m_bindings.FindKeyCode(m_bindSet, action);
	}

	public KeyCode FindPrimaryKeyCode(InputAction.Action action, float val)
	{
		return m_bindings.FindKeyCode(m_bindSet, action, val);
	}

	public InputBindings.InputBinding FindBinding(InputPrefs.Bindset bindset, KeyCode code)
	{
		return m_bindings.FindBinding(bindset, code);
	}

	public List<InputBindings.InputBinding> FindAllBindings(InputPrefs.Bindset bindset, InputAction.Action action, float val)
	{
		return m_bindings.FindAllBindings(bindset, action, val);
	}

	public void DeleteBinding(InputPrefs.Bindset bindset, KeyCode code)
	{
		m_bindings.DeleteBinding(bindset, code);
	}

	public void CreateBinding(InputPrefs.Bindset bindset, InputAction.Action action, float val, KeyCode code)
	{
		m_bindings.CreateBinding(bindset, action, val, code);
	}

	public void CopyBindings(ref List<InputBindings.InputBinding>[] arBindings)
	{
		m_bindings.CopyBindings(ref arBindings);
	}

	public void RestoreBindings(ref List<InputBindings.InputBinding>[] arBindings)
	{
		m_bindings.RestoreBindings(ref arBindings);
	}

	/// <summary>
	/// True when the bindings match the given copy.
	/// </summary>
	public bool CompareBindings(ref List<InputBindings.InputBinding>[] arBindings)
	{
		return m_bindings.CompareBindings(ref arBindings);
	}

	/// <summary>
	/// Idle while no action is pushed past InputSystem.IdleDeadzoneThreshold.
	/// </summary>
	public bool IsIdle()
	{
		return !m_currentInputCmd.IsAnyActionSetAboveThreshold(InputSystem.IdleDeadzoneThreshold);
	}

	public void SetRumble(float left, float right)
	{
		m_rumbleLeft = left;
		m_rumbleRight = right;
	}

	/// <summary>
	/// Stops both motors.
	/// </summary>
	public void ResetRumble()
	{
		SetRumble(0.0f, 0.0f);
	}

	/// <summary>
	/// The analog axes 0 to 7 of this device's joystick, for the debug display; none for a device
	/// that is not a joystick.
	/// </summary>
	public float[] GetAxis()
	{
		List<float> axes = new List<float>();
		for (int axis = 0; axis < AXES_READ; axis++)
		{
			string axisName = InputBindings.GetAnalogString(m_id, axis);
			if (axisName.Length > 0)
			{
				axes.Add(Input.GetAxis(axisName));
			}
		}
		return axes.ToArray();
	}

	/// <summary>
	/// The bound keys held now, for the debug display.
	/// </summary>
	public KeyCode[] GetKeys()
	{
		List<KeyCode> keys = new List<KeyCode>();
		foreach (KeyCode code in KeyCodes())
		{
			if (Input.GetKey(PhysicalKey(code)) && m_bindings.FindBinding(m_bindSet, code) != null)
			{
				keys.Add(code);
			}
		}
		return keys.ToArray();
	}

	/// <summary>
	/// A generic joystick button becomes the same button of this device's joystick.
	/// </summary>
	KeyCode PhysicalKey(KeyCode code)
	{
		if (code >= KeyCode.JoystickButton0 && code < KeyCode.JoystickButton0 + BUTTONS_PER_JOYSTICK)
		{
			return m_joystickButton0 + (code - KeyCode.JoystickButton0);
		}
		return code;
	}

	static KeyCode[] KeyCodes()
	{
		if (s_keyCodes == null)
		{
			List<KeyCode> codes = new List<KeyCode>();
			foreach (KeyCode code in Enum.GetValues(typeof(KeyCode)))
			{
				if (code != KeyCode.None && !codes.Contains(code))
				{
					codes.Add(code);
				}
			}
			s_keyCodes = codes.ToArray();
		}
		return s_keyCodes;
	}
}
