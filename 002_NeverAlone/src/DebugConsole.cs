using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The developer console: console variables by name, and scripts of commands, one a line. Its
/// OnStart runs the platform's autoexec script. A line is a key-binding command (unbindall,
/// bindset n, bind KEY ACTION VALUE, bindaxis i ACTION, scaleaxis i s, deadzone i d, as
/// InputSystem.SaveInputConfig writes them) or "name value", which sets a console variable.
/// Empty lines and lines starting with "//" or "#" are skipped.
/// </summary>
public class DebugConsole : GameSystem
{
	private Dictionary<string, Variable> m_variables = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
	private Queue<string> m_commands = new Queue<string>();
	private bool m_enabled = false;

	/// <summary>
	/// True while the console is open and takes the input that the game would read.
	/// </summary>
	public bool Enabled
	{
		get { return m_enabled; }
	}

	public override void OnStart()
	{
		ExecScript(FilePaths.ConsoleAutoexecPath);
	}

	/// <summary>
	/// Runs the commands queued since the last frame.
	/// </summary>
	public override void OnUpdate()
	{
		while (m_commands.Count > 0)
		{
			ExecCommand(m_commands.Dequeue());
		}
	}

	public bool GetConsoleVariable(string name, out Variable variable)
	{
		return m_variables.TryGetValue(name, out variable);
	}

	/// <summary>
	/// The variable under the name; the given one becomes it when there is none yet, so a value
	/// that a script set before keeps its value.
	/// </summary>
	public Variable RegisterConsoleVariable(string name, Variable variable)
	{
		Variable existing;
		if (m_variables.TryGetValue(name, out existing))
		{
			return existing;
		}
		m_variables.Add(name, variable);
		return variable;
	}

	/// <summary>
	/// Runs the command on the next update.
	/// </summary>
	public void QueueCommand(string command)
	{
		m_commands.Enqueue(command);
	}

	public void AddText(string text)
	{
		Debug.Log("Console: " + text);
	}

	/// <summary>
	/// Runs each line of the file at once. A missing or empty file does nothing.
	/// </summary>
	public void ExecScript(string path)
	{
		string text = FileSystem.LoadText(path);
		if (string.IsNullOrEmpty(text))
		{
			return;
		}

		string[] lines = text.Split('\n');
		for (int i = 0; i < lines.Length; ++i)
		{
			ExecCommand(lines[i]);
		}
	}

	private void ExecCommand(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("//") || line.StartsWith("#"))
		{
			return;
		}

		string[] args = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		string command = args[0].ToLowerInvariant();
		switch (command)
		{
			case "unbindall":
			case "bindset":
			case "bind":
			case "bindaxis":
			case "scaleaxis":
			case "deadzone":
				ExecBindingCommand(command, args);
				break;
			default:
				if (args.Length > 1)
				{
					SetVariable(args[0], line.Substring(args[0].Length).Trim());
				}
				break;
		}
	}

	/// <summary>
	/// Binding commands act on the input system's bindings; without an input system they are
	/// dropped, and a command with missing or malformed arguments is skipped.
	/// </summary>
	private void ExecBindingCommand(string command, string[] args)
	{
		InputSystem inputSystem = Game.Acquire<InputSystem>();
		if (inputSystem == null || inputSystem.InputInterface == null)
		{
			return;
		}
		InputBindings bindings = inputSystem.InputInterface.Bindings;

		int index = 0;
		float value = 1.0f;
		bool hasIndex = args.Length > 1 && int.TryParse(args[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out index);
		bool hasValue = args.Length > 2 && float.TryParse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value);

		switch (command)
		{
			case "unbindall":
				bindings.UnbindAll();
				break;
			case "bindset":
				if (hasIndex && index >= (int)InputPrefs.Bindset.BIND_DEFAULT && index <= (int)InputPrefs.Bindset.BIND_SECONDARY)
				{
					bindings.BindSet = (InputPrefs.Bindset)index;
				}
				break;
			case "bind":
				if (args.Length > 2)
				{
					if (args.Length > 3 && !float.TryParse(args[3], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
					{
						return;
					}
					bindings.CreateBinding(args[1], args[2], args.Length > 3 ? value : 1.0f);
				}
				break;
			case "bindaxis":
				if (hasIndex && args.Length > 2)
				{
					bindings.CreateAxisBinding(index, args[2]);
				}
				break;
			case "scaleaxis":
				if (hasIndex && hasValue)
				{
					bindings.ScaleAxis(index, value);
				}
				break;
			case "deadzone":
				if (hasIndex && hasValue)
				{
					bindings.Deadzone(index, value);
				}
				break;
		}
	}

	/// <summary>
	/// An existing variable keeps its type (a number variable converts the text); a new one is an
	/// Integer, Float or String by what the text reads as.
	/// </summary>
	private void SetVariable(string name, string value)
	{
		Variable variable;
		if (m_variables.TryGetValue(name, out variable))
		{
			variable.Set(value);
			return;
		}

		int number;
		float real;
		if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
		{
			variable = Variable.NewInt(number);
		}
		else if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
		{
			variable = Variable.NewFloat(real);
		}
		else
		{
			variable = Variable.NewString(value);
		}
		m_variables.Add(name, variable);
	}
}
