using UnityEngine;

/// <summary>
/// Places a player: Spawn makes the player from m_playerPrefab at this spawner, facing
/// m_direction and swimming when m_spawnSwimming is set, and registers it with PlayerManager.
/// </summary>
public class PlayerSpawner : MonoBehaviour
{
	public ActorType m_actorType = ActorType.Girl;
	public GameObject m_playerPrefab;
	public CurrentDirection m_direction = CurrentDirection.DirForward;
	public bool m_spawnSwimming;

	public ActorType SpawnActorType
	{
		get { return m_actorType; }
	}

	/// <summary>
	/// Returns the new player, or null without a prefab. A swimming spawn puts the water surface
	/// at the spawner's height.
	/// </summary>
	public GameObject Spawn()
	{
		if (m_playerPrefab == null)
			return null;

		GameObject player = (GameObject)Instantiate(m_playerPrefab, transform.position, transform.rotation);

		BasicAnimation anim = player.GetComponent<BasicAnimation>();
		if (anim != null)
			anim.InitializeDirection(m_direction);

		CharacterAnimBase character = player.GetComponent<CharacterAnimBase>();
		if (character != null && m_spawnSwimming)
			character.OnSwimTransition(true, transform.position.y, true);

		PlayerManager.RegisterPlayer(m_actorType, player);
		return player;
	}
}
