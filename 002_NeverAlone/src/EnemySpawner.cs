/// <summary>
/// A spawner of enemies; on a respawn of the players the enemies it made are removed.
/// </summary>
public class EnemySpawner : ObjectSpawner
{
	public void Infanticide()
	{
		for (int i = 0; i < m_spawned.Count; i++)
		{
			if (m_spawned[i] != null)
				Destroy(m_spawned[i]);
		}
		m_spawned.Clear();
	}
}
