namespace NeverAlone
{
	/// <summary>
	/// A component that RestoreSupport tells before and after it caches a backup copy of its
	/// object, so it can leave out what should not be copied and rebuild it afterwards.
	/// </summary>
	public interface Restorable
	{
		void OnPreCache();
		void OnPostCache();
	}
}
