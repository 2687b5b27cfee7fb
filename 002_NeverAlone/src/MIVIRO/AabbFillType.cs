namespace MIVIRO
{
	/// <summary>
	/// How an audio trigger's zone follows the listener: Fill keeps it at the point of the trigger's
	/// box nearest the listener; None leaves it where it was made.
	/// </summary>
	public enum AabbFillType
	{
		None,
		Fill,
	}
}
