/// <summary>
/// A named setting that the developer console can change: the variable it reads is the console's
/// own, shared with scripts and GetConsoleVariable. Made while no console exists, it keeps its
/// value to itself.
/// </summary>
public class ConsoleVariable
{
	private Variable m_variable;

	public ConsoleVariable(string name) : this(name, 0, VarFlag.None)
	{
	}

	public ConsoleVariable(string name, int defaultValue) : this(name, defaultValue, VarFlag.None)
	{
	}

	public ConsoleVariable(string name, int defaultValue, VarFlag flags)
	{
		Variable variable = Variable.NewInt(defaultValue);
		variable.Flag = flags;
		m_variable = Register(name, variable);
	}

	public ConsoleVariable(string name, string defaultValue)
	{
		m_variable = Register(name, Variable.NewString(defaultValue));
	}

	public int Integer
	{
		get { return m_variable.Integer; }
	}

	public void Set(int value)
	{
		m_variable.Set(value);
	}

	private static Variable Register(string name, Variable variable)
	{
		if (!Game.HasInstance() || Game.Instance.SupervisorDB == null)
		{
			return variable;
		}

		DebugConsole console = Game.Acquire<DebugConsole>();
		return console != null ? console.RegisterConsoleVariable(name, variable) : variable;
	}
}
