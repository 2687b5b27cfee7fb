public class InputPrefs
{
	/// <summary>
	/// The values index the three binding sets of InputBindings, so they must stay 0 to 2.
	/// </summary>
	public enum Bindset
	{
		BIND_DEFAULT = 0,
		BIND_PRIMARY = 1,
		BIND_SECONDARY = 2,
	}
}
