using System.Collections.Generic;

/// <summary>
/// The targets that projectiles may home on: each Targetable registers itself, and a bola that
/// catches one unregisters it.
/// </summary>
public class TargetManager : GameSystem
{
	private List<Targetable> m_targets = new List<Targetable>();

	public List<Targetable> TargetList
	{
		get { return m_targets; }
	}

	/// <summary>
	/// A target already in the list is not added twice.
	/// </summary>
	public void RegisterTarget(Targetable target)
	{
		if (!m_targets.Contains(target))
		{
			m_targets.Add(target);
		}
	}

	public void UnregisterTarget(Targetable target)
	{
		m_targets.Remove(target);
	}
}
