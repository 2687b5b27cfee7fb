/// <summary>
/// A list of definitions that Game holds for the whole run; Game.AcquireDatabase finds it by type.
/// </summary>
public class DefDatabase
{
	protected DefList m_defList = new DefList();

	public DefDatabase()
	{
	}

	public DefList Defs
	{
		get { return m_defList; }
	}

	/// <summary>
	/// Null when no definition has the id.
	/// </summary>
	public Def FindByID(int id)
	{
		return m_defList.FindByID(id);
	}
}
