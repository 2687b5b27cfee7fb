/*
 * Pairs a subscription variable name with either an update callback or a publisher id and update
 * method; each constructor copies its arguments straight into the public fields.
 */
using UnityEngine;

// -------------------------------------------------------
public struct SubscriptionPackage2
{
	public string m_variableName;
	public CES2Action.SubscriptionDelegate m_updateFn;
	
	// ------------------------------------
	public SubscriptionPackage2(string v, CES2Action.SubscriptionDelegate fn)
	{
		m_variableName = v;
		m_updateFn = fn;
	}
}

// -------------------------------------------------------
[System.Serializable]
public class SubscriptionPairing
{
	public string m_variableName;
	/// <summary>
	/// The class is serializable, so Unity can save these fields.
	/// </summary>
	public int m_publisherId;
	public PublisherUpdateMethod m_updateMethod;
	
	// ------------------------------------
	public SubscriptionPairing(string v, int id, PublisherUpdateMethod m)
	{
		m_variableName = v;
		m_publisherId = id;
		m_updateMethod = m;
	}
}
