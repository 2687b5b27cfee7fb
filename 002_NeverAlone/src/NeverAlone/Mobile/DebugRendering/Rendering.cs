namespace NeverAlone.Mobile.DebugRendering
{
	public class Rendering
	{
		/// <summary>
		/// Stored in PlayerPrefs under each change's type name. UNDO must not be 0, the value of a
		/// missing key, or every change would be undone at start.
		/// </summary>
		public enum DoUndo
		{
			DO = 0,
			UNDO = 1,
		}
	}
}
