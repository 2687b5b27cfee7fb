/// <summary>
/// A data definition: a number and a name, kept in a DefList.
/// </summary>
public class Def
{
	/// <summary>
	/// The id a field holds when it names no definition.
	/// </summary>
	public const int DefaultValue = -1;

	private int m_id = DefaultValue;
	private string m_name = string.Empty;

	public Def()
	{
	}

	public Def(string name)
	{
		m_name = name;
	}

	public Def(int id, string name)
	{
		m_id = id;
		m_name = name;
	}

	public int ID
	{
		get { return m_id; }
		set { m_id = value; }
	}

	public string Name
	{
		get { return m_name; }
		set { m_name = value; }
	}
}
