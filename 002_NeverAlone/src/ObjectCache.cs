using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps built objects by name for reuse: FurGenerator stores its fur shells here and takes them
/// back for the next model with the same layers.
/// </summary>
public class ObjectCache : GameSystem
{
	private Dictionary<string, GameObject> m_fur = new Dictionary<string, GameObject>();

	/// <summary>
	/// A later shell under the same name replaces the earlier one.
	/// </summary>
	public void AddFur(string key, GameObject obj)
	{
		m_fur[key] = obj;
	}

	/// <summary>
	/// Null when nothing is stored under the name or the stored shell was destroyed.
	/// </summary>
	public GameObject FindFur(string key)
	{
		GameObject obj;
		if (m_fur.TryGetValue(key, out obj) && obj != null)
		{
			return obj;
		}
		return null;
	}
}
