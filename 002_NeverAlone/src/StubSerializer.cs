/// <summary>
/// The serializer of platforms without profile storage: it keeps nothing, so every key reads as
/// missing.
/// </summary>
public class StubSerializer : GamestateSerializer
{
	protected override void Write(string key, string value)
	{
	}

	public override void Load(byte[] data)
	{
	}

	public override void Load(string path)
	{
	}

	public override void Commit()
	{
	}

	public override void Delete()
	{
	}

	public override string GetName()
	{
		return "Stub";
	}
}
