/// <summary>
/// Costumes a player can wear; each value indexes PlayerCostume.m_costumes.
/// </summary>
public enum CostumeType
{
	Default,
	Alternate,
}
