using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Makes copies of its prefabs at its own position: a chosen one, or one picked at random.
/// </summary>
public class ObjectSpawner : MonoBehaviour
{
	public List<GameObject> m_prefabs = new List<GameObject>();

	protected List<GameObject> m_spawned = new List<GameObject>();

	/// <summary>
	/// Spawns the prefab at index; an index out of range spawns nothing.
	/// </summary>
	public GameObject SpawnObject(int index)
	{
		if (index < 0 || index >= m_prefabs.Count || m_prefabs[index] == null)
			return null;

		GameObject obj = (GameObject)Instantiate(m_prefabs[index], transform.position, transform.rotation);
		m_spawned.Add(obj);
		return obj;
	}

	public GameObject DoSpawn()
	{
		if (m_prefabs.Count == 0)
			return null;
		return SpawnObject(Random.Range(0, m_prefabs.Count));
	}
}
