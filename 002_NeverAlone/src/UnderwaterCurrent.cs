using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A current under water that flows along its own right axis. Followers that it attracts are
/// pulled onto its line and carried along until released.
/// </summary>
public class UnderwaterCurrent : MonoBehaviour
{
	public float m_speed = 2.0f;
	/// <summary>
	/// Units per second at which followers are pulled onto the current's line.
	/// </summary>
	public float m_attraction = 2.0f;

	private List<UnderwaterCurrentFollower> m_followers = new List<UnderwaterCurrentFollower>();

	public void AttractObject(UnderwaterCurrentFollower follower)
	{
		if (!m_followers.Contains(follower))
		{
			m_followers.Add(follower);
		}
	}

	public void ReleaseObject(UnderwaterCurrentFollower follower)
	{
		m_followers.Remove(follower);
	}

	void Update()
	{
		m_followers.RemoveAll(f => f == null);
		Vector3 dir = transform.right;
		foreach (UnderwaterCurrentFollower follower in m_followers)
		{
			Vector3 pos = follower.transform.position;
			Vector3 onLine = transform.position + Vector3.Project(pos - transform.position, dir);
			pos = Vector3.MoveTowards(pos, onLine, m_attraction * Time.deltaTime);
			follower.transform.position = pos + dir * m_speed * Time.deltaTime;
		}
	}
}
