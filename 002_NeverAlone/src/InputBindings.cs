/*
 * Stores input bindings in three bindsets. Each bindset maps keys to an action plus a value, and
 * analog axis indices to an action with a scale and deadzone. Calls that take no explicit bindset
 * use the one selected through BindSet. Lookups, add/delete, snapshot/restore/compare and the
 * parsing helpers all go through that bindset array. GetBindingCommands writes every set out as
 * text commands ("unbindall", "bindset", "bindaxis", "scaleaxis", "deadzone", "bind"), in the same
 * form CreateBinding, CreateAxisBinding, ScaleAxis and Deadzone accept.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class InputBindings
{
	// Binding defines what happens when we actuate an input
	public class InputBinding
	{
		protected InputAction.Action m_action;
		protected KeyCode m_code;
		/// <summary>
		/// The value the action is given when this key fires; it defaults to 1 and is stored as
		/// passed, without clamping.
		/// </summary>
		protected float m_value;

		public InputBinding(InputAction.Action action, KeyCode code, float _value = 1.0f)
		{
			m_action = action;
			m_code = code;
			m_value = _value;
		}

		public InputAction.Action Action 
		{ 
			get { return m_action; }
		}

		public KeyCode Code
		{
			get { return m_code; }
		}

		public float Value
		{
			get { return m_value; }
		}

		/// <summary>
		/// Compares all three fields, so the same key and action with a different value counts as a
		/// different binding; CompareBindings relies on this.
		/// </summary>
		public bool Equals(InputBinding other)
		{
			return Action == other.Action && Code == other.Code && Value == other.Value;
		}
	}

	// Analog axis defines what happens when change values from -1 to 1
	public class InputAxisBinding
	{
		/// <summary>
		/// The axis slot number; GetAnalogString maps slots 0 to 7 to a name, while
		/// CreateAxisBinding accepts 0 to 12.
		/// </summary>
		protected int m_index;
		protected InputAction.Action m_action;
		protected float m_scale;
		protected float m_deadzone;

		public InputAxisBinding(int axisIndex, InputAction.Action action)
		{
			m_index = axisIndex;
			m_action = action;
			m_scale = 1f;
			// New axis bindings start unscaled with a 0.05 deadzone until SetScale or SetDeadzone
			// changes them.
			m_deadzone = .05f;
		}

		public void SetScale(float scale)
		{
			m_scale = scale;
		}

		public void SetDeadzone(float deadzone)
		{
			m_deadzone = deadzone;
		}

		public int Index
		{
			get { return m_index; }
		}

		public InputAction.Action Action 
		{ 
			get { return m_action; }
		}

		public float Scale
		{
			get { return m_scale; }
		}

		public float Deadzone
		{
			get { return m_deadzone; }
		}
	}

	/// <summary>
	/// Rows are devices 1 to 4 and columns are axis slots 0 to 7, indexed as [device - 1, axis].
	/// </summary>
	private static readonly string[,] s_axisStrings = new string[,] 
	{
		{ "joystick1analog1", "joystick1analog2", "joystick1analog3", "joystick1analog4", "joystick1analog5", "joystick1analog6", "joystick1analog7", "joystick1analog8" },
		{ "joystick2analog1", "joystick2analog2", "joystick2analog3", "joystick2analog4", "joystick2analog5", "joystick2analog6", "joystick2analog7", "joystick2analog8" },
		{ "joystick3analog1", "joystick3analog2", "joystick3analog3", "joystick3analog4", "joystick3analog5", "joystick3analog6", "joystick3analog7", "joystick3analog8" },
		{ "joystick4analog1", "joystick4analog2", "joystick4analog3", "joystick4analog4", "joystick4analog5", "joystick4analog6", "joystick4analog7", "joystick4analog8" }
	};

	/// <summary>
	/// deviceId is 1-based and is shifted to a 0-based row; a device outside 1 to 4 or an axis
	/// above 7 gives an empty string. For example, device 2 with axis 0 reads row 1, column 0,
	/// giving "joystick2analog1".
	/// </summary>
	public static string GetAnalogString(int deviceId, int axisIndex)
	{
		if (deviceId < 1)
			return string.Empty;
		deviceId --;

		if (deviceId > 3)
			return string.Empty;

		if (axisIndex > 7)
			return string.Empty;

		return s_axisStrings[deviceId, axisIndex];
	}

	/// <summary>
	/// One independent group of key bindings and axis bindings; InputBindings holds three of these.
	/// </summary>
	public class InputBindset
	{
		private List<InputBinding> m_bindings = new List<InputBinding>();
		private List<InputAxisBinding> m_axisBindings = new List<InputAxisBinding>();

		public InputBindset()
		{
		}

		/// <summary>
		/// Deleting first means adding a key that is already bound replaces its old binding instead
		/// of stacking a second one.
		/// </summary>
		public void AddBinding(InputAction.Action action, KeyCode code, float _value = 1.0f)
		{
			DeleteBinding(code);

			m_bindings.Add(new InputBinding(action, code, _value));
		}

		public void DeleteBinding(KeyCode code)
		{
			// Scans from the end and stops at the first hit, so only the most recently added
			// binding for the key is removed.
			for (int i = m_bindings.Count-1; i >= 0; i--)
			{
				if (m_bindings[i].Code == code)
				{
					m_bindings.RemoveAt(i);
					break;
				}
			}
		}

		public void AddAxisBinding(int axisIndex, InputAction.Action action)
		{
			DeleteAxisBinding(axisIndex);

			m_axisBindings.Add(new InputAxisBinding(axisIndex, action));
		}

		public void DeleteAxisBinding(int axisIndex)
		{
			for (int i = m_axisBindings.Count-1; i >= 0; i--)
			{
				if (m_axisBindings[i].Index == axisIndex)
				{
					m_axisBindings.RemoveAt(i);
					break;
				}
			}
		}

		public void UnbindAll()
		{
			m_bindings.Clear();
			m_axisBindings.Clear();
		}

		public void UnbindBindings()
		{
			m_bindings.Clear();
		}

		/// <summary>
		/// Appends copies to the caller's list without clearing it, and copies key bindings only;
		/// axis bindings are not part of the snapshot.
		/// </summary>
		public void CopyBindings(ref List<InputBinding> bindings)
		{
			for (int i = 0; i < m_bindings.Count; i ++)
			{
				InputBinding binding = m_bindings[i];
				bindings.Add(new InputBinding(binding.Action, binding.Code, binding.Value));
			}
		}

		/// <summary>
		/// Replaces all key bindings with copies of the list, leaving axis bindings untouched;
		/// entries are added as given, with no duplicate-key check.
		/// </summary>
		public void RestoreBindings(ref List<InputBinding> bindings)
		{
			UnbindBindings();

			for (int i = 0; i < bindings.Count; i ++)
			{
				InputBinding binding = bindings[i];
				m_bindings.Add(new InputBinding(binding.Action, binding.Code, binding.Value));
			}
		}

		/// <summary>
		/// The comparison depends on order, so the same bindings in a different order count as
		/// different.
		/// </summary>
		public bool CompareBindings(ref List<InputBinding> bindings)
		{
			if (m_bindings.Count != bindings.Count)
				return false;

			for (int i = 0; i < m_bindings.Count; i ++)
			{
				if (!m_bindings[i].Equals(bindings[i]))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the first matching binding, or null if the key is unbound in this set.
		/// </summary>
		public InputBinding FindBinding(KeyCode code)
		{
			for (int i = 0; i < m_bindings.Count; i ++)
			{
				if (m_bindings[i].Code == code)
					return m_bindings[i];
			}

			return null;
		}

		public List<InputBinding> FindAllBindings(KeyCode code)
		{
			List<InputBinding> bindings = new List<InputBinding>();
			for (int i = 0; i < m_bindings.Count; i ++)
			{
				if (m_bindings[i].Code == code)
					bindings.Add(m_bindings[i]);
			}

			return bindings;
		}

		public List<InputBinding> FindAllBindings(InputAction.Action action, float val)
		{
			List<InputBinding> bindings = new List<InputBinding>();
			for (int i = 0; i < m_bindings.Count; i ++)
			{
				if (m_bindings[i].Action == action && m_bindings[i].Value == val)
					bindings.Add(m_bindings[i]);
			}
			
			return bindings;
		}
		
		public InputAction.Action FindAction(KeyCode code)
		{
			for (int i = 0; i < m_bindings.Count; i ++)
			{
				if (m_bindings[i].Code == code)
					return m_bindings[i].Action;
			}
			
			return InputAction.Action.None;
		}
		
		public KeyCode FindKeyCode(InputAction.Action action)
		{
			for (int i = 0; i < m_bindings.Count; i ++)
			{
				// Codes below KeyCode.Mouse0 are keyboard keys in Unity, so mouse and
				// joystick-button bindings are skipped; if there is no keyboard binding the result
				// is KeyCode.None.
				if (m_bindings[i].Action == action && m_bindings[i].Code < KeyCode.Mouse0)
					return m_bindings[i].Code;
			}
			
			return KeyCode.None;
		}

		public KeyCode FindKeyCode(InputAction.Action action, float val)
		{
			for (int i = 0; i < m_bindings.Count; i ++)
			{
				if (m_bindings[i].Action == action && m_bindings[i].Value == val && m_bindings[i].Code < KeyCode.Mouse0)
					return m_bindings[i].Code;
			}
			
			return KeyCode.None;
		}
		
		public float FindBindingValue(KeyCode code)
		{
			for (int i = 0; i < m_bindings.Count; i ++)
			{
				if (m_bindings[i].Code == code)
					return m_bindings[i].Value;
			}
			
			// An unbound key reads as 0, which cannot be told apart from a binding whose value is
			// 0.
			return 0.0f;
		}

		public InputAxisBinding FindAxisBinding(int axisIndex)
		{
			for (int i = 0; i < m_axisBindings.Count; i ++)
			{
				if (m_axisBindings[i].Index == axisIndex)
					return m_axisBindings[i];
			}

			return null;
		}
		
		/// <summary>
		/// Parses a text binding; an unknown action name or key name makes the call return without
		/// changing anything.
		/// </summary>
		public void CreateBinding(string _event, string _action, float _value)
		{
			InputAction.Action action = InputAction.ConvertStringToAction(_action);
			if (action == InputAction.Action.None)
				return;

			KeyCode code = KeyCodeUtils.ConvertStringToKeyCode(_event);
			if (code == KeyCode.None)
				return;

			AddBinding(action, code, _value);
		}
		
		public void CreateAxisBinding(int axisIndex, string _action)
		{
			// Indices outside 0 to 12 are silently ignored.
			if (axisIndex < 0 || axisIndex > 12)
				return;

			InputAction.Action action = InputAction.ConvertStringToAction(_action);
			if (action == InputAction.Action.None)
				return;

			AddAxisBinding(axisIndex, action);
		}

		/// <summary>
		/// Writes axis commands first, then key bindings, one per line. For example, an axis 0
		/// binding with default settings gives "bindaxis 0 &lt;action&gt;", "scaleaxis 0 1" and
		/// "deadzone 0 0.05".
		/// </summary>
		public string GetBindingCommands()
		{
			string str = string.Empty;
			for (int i = 0; i < m_axisBindings.Count; i ++)
			{
				str = str + "bindaxis " + m_axisBindings[i].Index + " " + m_axisBindings[i].Action.ToString() + "\n";
				str = str + "scaleaxis " + m_axisBindings[i].Index + " " + m_axisBindings[i].Scale + "\n";
				// N2 always writes two decimals, so a deadzone of 0.05 is written as 0.05 and 0.1
				// as 0.10.
				str = str + "deadzone " + m_axisBindings[i].Index + " " + m_axisBindings[i].Deadzone.ToString("N2") + "\n";
			}
			for (int i = 0; i < m_bindings.Count; i ++)
			{
				str = str + "bind " + m_bindings[i].Code.ToString() + " " + m_bindings[i].Action.ToString() + " " + m_bindings[i].Value.ToString() + "\n";
			}
			// The trailing blank line separates this set from the next "bindset" block in the
			// combined output.
			str += "\n";
			return str;
		}
	}
	
	/// <summary>
	/// Selects which of the three sets receives calls that do not name a bindset; it is cast to int
	/// and used as an array index, so its value must be 0, 1 or 2.
	/// </summary>
	private InputPrefs.Bindset m_currentBindset;
	private InputBindset[] m_bindSets = new InputBindset[3];

	public InputBindings()
	{
		for (int i = 0; i < 3; i++)
		{
			m_bindSets[i] = new InputBindset();
		}
	}

	public InputPrefs.Bindset BindSet
	{
		set { m_currentBindset = value; }
		get { return m_currentBindset; }
	}

	public string GetBindingCommands()
	{	
		// Starts with "unbindall" so that replaying the text clears old bindings before each
		// "bindset i" block rebuilds set i.
		string str = "unbindall\n\n";
		for (int i = 0; i < 3; i++)
		{
			str = str + "bindset " + i + "\n";
			str = str + m_bindSets[i].GetBindingCommands();
		}
		return str;
	}

	/// <summary>
	/// arBindings must hold at least three non-null lists, one per bindset, matched by index.
	/// </summary>
	public void CopyBindings(ref List<InputBinding>[] arBindings)
	{
		for (int i = 0; i < 3; i++)
		{
			m_bindSets[i].CopyBindings(ref arBindings[i]);
		}
	}

	public void RestoreBindings(ref List<InputBinding>[] arBindings)
	{
		for (int i = 0; i < 3; i++)
		{
			m_bindSets[i].RestoreBindings(ref arBindings[i]);
		}
	}

	public bool CompareBindings(ref List<InputBinding>[] arBindings)
	{
		for (int i = 0; i < 3; i++)
		{
			if (!m_bindSets[i].CompareBindings(ref arBindings[i]))
				return false;
		}

		return true;
	}

	/// <summary>
	/// Always binds with the default value 1 in the current bindset.
	/// </summary>
	public void AddBinding(InputAction.Action action, KeyCode code)
	{
		m_bindSets[(int)BindSet].AddBinding(action, code);
	}
	
	public void AddAxisBinding(int axisIndex, InputAction.Action action)
	{ 
		m_bindSets[(int)BindSet].AddAxisBinding(axisIndex, action);
	}
	
	public void DeleteBinding(InputPrefs.Bindset _bindset, KeyCode code)
	{ 
		m_bindSets[(int)_bindset].DeleteBinding(code);
	}
	
	public void UnbindAll()
	{
		for (int i = 0; i < 3; i++)
		{
			m_bindSets[i].UnbindAll();
		}
	}
	
	public void UnbindBindings()
	{
		for (int i = 0; i < 3; i++)
		{
			m_bindSets[i].UnbindBindings();
		}
	}

	public void CreateBinding(InputPrefs.Bindset _bindset, InputAction.Action action, float val, KeyCode code)
	{
		m_bindSets[(int)_bindset].AddBinding(action, code, val);
	}
	
	public InputBinding FindBinding(InputPrefs.Bindset _bindset, KeyCode code)
	{
		return m_bindSets[(int)_bindset].FindBinding(code);
	}

	public List<InputBinding> FindAllBindings(InputPrefs.Bindset _bindset, InputAction.Action action, float val)
	{
		return m_bindSets[(int)_bindset].FindAllBindings(action, val);
	}

	public List<InputBinding> FindAllBindings(InputPrefs.Bindset _bindset, KeyCode code)
	{
		return m_bindSets[(int)_bindset].FindAllBindings(code);
	}
	
	public InputAction.Action FindAction(KeyCode code)
	{
		return m_bindSets[(int)BindSet].FindAction(code);
	}
	
	public InputAction.Action FindAction(InputPrefs.Bindset _bindset, KeyCode code)
	{
		return m_bindSets[(int)_bindset].FindAction(code);
	}
	
	public KeyCode FindKeyCode(InputAction.Action action)
	{
		return m_bindSets[(int)BindSet].FindKeyCode(action);
	}

	public KeyCode FindKeyCode(InputPrefs.Bindset _bindset, InputAction.Action action)
	{
		return m_bindSets[(int)_bindset].FindKeyCode(action);
	}
	
	public KeyCode FindKeyCode(InputPrefs.Bindset _bindset, InputAction.Action action, float val)
	{
		return m_bindSets[(int)_bindset].FindKeyCode(action, val);
	}
	
	public float FindBindingValue(InputPrefs.Bindset _bindset, KeyCode code)
	{
		return m_bindSets[(int)_bindset].FindBindingValue(code);
	}

	public InputAxisBinding FindAxisBinding(InputPrefs.Bindset _bindset, int axisIndex)
	{
		return m_bindSets[(int)_bindset].FindAxisBinding(axisIndex);
	}

	public void CreateBinding(string _event, string _action, float _value)
	{
		m_bindSets[(int)BindSet].CreateBinding(_event, _action, _value);
	}

	public void CreateAxisBinding(int axisIndex, string _action)
	{
		m_bindSets[(int)BindSet].CreateAxisBinding(axisIndex, _action);
	}

	/// <summary>
	/// Does nothing if the axis has no binding in the current set, so "bindaxis" must run before
	/// "scaleaxis" or "deadzone"; GetBindingCommands writes them in that order.
	/// </summary>
	public void ScaleAxis(int axisIndex, float axisScale)
	{
		InputAxisBinding binding = FindAxisBinding(BindSet, axisIndex);
		if (binding == null)
			return;

		binding.SetScale(axisScale);
	}

	public void Deadzone(int axisIndex, float axisDeadzone)
	{
		InputAxisBinding binding = FindAxisBinding(BindSet, axisIndex);
		if (binding == null)
			return;
		
		binding.SetDeadzone(axisDeadzone);
	}
}
