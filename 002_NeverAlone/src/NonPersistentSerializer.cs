/// <summary>
/// Keeps the profile in memory only (demo builds): loading a path and committing touch no file.
/// </summary>
public class NonPersistentSerializer : GamestateSerializer
{
	public override void Load(string path)
	{
	}

	public override void Commit()
	{
	}

	public override void Delete()
	{
		m_values.Clear();
	}

	public override string GetName()
	{
		return "NonPersistent";
	}
}
