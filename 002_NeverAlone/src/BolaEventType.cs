/// <summary>
/// What happened to a bola; the values line up with BolaEventArgs.BolaEventTypes.
/// </summary>
public enum BolaEventType
{
	Launch,
	Hit,
	Destroy,
}
