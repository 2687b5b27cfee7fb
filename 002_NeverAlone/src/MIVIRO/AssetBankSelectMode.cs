namespace MIVIRO
{
	/// <summary>
	/// How an AssetBank picks its next asset: in order, or at random without repeating the last.
	/// </summary>
	public enum AssetBankSelectMode
	{
		Linear,
		Random,
	}
}
