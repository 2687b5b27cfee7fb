/// <summary>
/// The three kinds of inventory change, Add, Remove and Drop, valued 0 to 2.
/// </summary>
public enum InventoryModificationType
{
	Add,
	Remove,
	Drop,
}
