using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An AI that is not a player's partner. It watches a list of targets, the players unless the
/// inspector names others; an override target, when set, is watched instead.
/// </summary>
public class NonPlayerAI : BaseAI, IDebugInfoPublisher
{
	public List<GameObject> m_targetList = new List<GameObject>();
	public GameObject m_overrideTarget;
	public float m_detectionDistance = 5.0f;

	protected GameObject m_currentTarget;
	protected PathController m_pathCtrl;
	protected Vector3 m_finalDestination;

	protected override void Start()
	{
		base.Start();
		m_pathCtrl = GetComponent<PathController>();
	}

	protected override void Update()
	{
		// Players spawn after the zone's AIs start, so an empty list is filled once they exist.
		if (m_targetList.Count == 0)
		{
			AddTarget(PlayerManager.GetPlayer(ActorType.Girl));
			AddTarget(PlayerManager.GetPlayer(ActorType.Companion));
		}

		base.Update();
	}

	private void AddTarget(GameObject target)
	{
		if (target != null)
			m_targetList.Add(target);
	}

	public bool HasValidTargets
	{
		get
		{
			if (m_overrideTarget != null)
				return true;
			for (int i = 0; i < m_targetList.Count; i++)
			{
				if (m_targetList[i] != null)
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// The target nearest this AI within m_detectionDistance, or null.
	/// </summary>
	protected GameObject FindNearestTarget()
	{
		if (m_overrideTarget != null)
			return m_overrideTarget;

		GameObject best = null;
		float bestDist = m_detectionDistance * m_detectionDistance;
		for (int i = 0; i < m_targetList.Count; i++)
		{
			if (m_targetList[i] == null)
				continue;
			float d = (m_targetList[i].transform.position - transform.position).sqrMagnitude;
			if (d <= bestDist)
			{
				bestDist = d;
				best = m_targetList[i];
			}
		}
		return best;
	}

	public virtual void ReportDebugInfo(DebugInfo dbg)
	{
		dbg.AddField("AI State", m_currentStateId.ToString());
		dbg.AddField("Target", (m_currentTarget != null) ? m_currentTarget.name : "None");
		dbg.AddField("Destination", m_finalDestination, 2);
	}

	/// <summary>
	/// Draws a line to the destination being pursued.
	/// </summary>
	public virtual void OnDrawGizmos()
	{
		if (m_finalDestination != Vector3.zero)
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawLine(transform.position, m_finalDestination);
		}
	}
}
