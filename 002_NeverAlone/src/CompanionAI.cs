using UnityEngine;

/// <summary>
/// The companion's partner AI; m_attackBone is where it holds what it carries in its jaws.
/// </summary>
public class CompanionAI : PartnerAI
{
	public Transform m_attackBone;
}
