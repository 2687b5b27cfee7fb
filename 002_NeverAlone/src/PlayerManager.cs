using UnityEngine;

/// <summary>
/// Knows the two player characters, the girl and the companion. Each spawned player registers
/// here (RegisterPlayer), and GameEvent.PlayersSpawned tells the listeners. A destroyed player
/// reads as null until the next spawn. Two players play when a second user joined the session.
/// </summary>
public class PlayerManager : GameSystem
{
	private static GameObject[] s_players = new GameObject[2];

	/// <summary>
	/// True while the session holds a second user, who plays the companion on the second device.
	/// </summary>
	public static bool IsTwoPlayer
	{
		get
		{
			if (!Game.HasInstance() || Game.Instance.SupervisorDB == null)
			{
				return false;
			}
			SessionManager sessionManager = SessionManager.Instance;
			return sessionManager != null && sessionManager.GetUserCount() > 1;
		}
	}

	/// <summary>
	/// Called by a spawner for the player it made, which gets its control (see
	/// SetupPlayerControlProxies); another type than Girl or Companion is ignored.
	/// </summary>
	public static void RegisterPlayer(ActorType type, GameObject player)
	{
		int index = PlayerIndex(type);
		if (index < 0)
		{
			return;
		}

		s_players[index] = player;
		SetupPlayerControlProxies(type);
		if (Game.HasInstance() && GameEventManager.Instance != null)
		{
			CameraManager.Instance.OnPlayerAdded();
			GameEventManager.Instance.FireEvent(GameEvent.PlayersSpawned, player);
		}
	}

	/// <summary>
	/// The girl or the companion (their Communicated forms name the same players); null for any
	/// other type or when that player is not spawned.
	/// </summary>
	public static GameObject GetPlayer(ActorType type)
	{
		int index = PlayerIndex(type);
		if (index < 0 || s_players[index] == null)
		{
			return null;
		}
		return s_players[index];
	}

	/// <summary>
	/// Null for Other: a CES subject of Other is the task's own mapped object.
	/// </summary>
	public static GameObject GetPlayer(CESSubjectType type)
	{
		switch (type)
		{
			case CESSubjectType.Girl:
				return GetPlayer(ActorType.Girl);
			case CESSubjectType.Companion:
				return GetPlayer(ActorType.Companion);
		}
		return null;
	}

	/// <summary>
	/// The companion for the girl and the girl for the companion; null for any other object.
	/// </summary>
	public static GameObject GetOtherPlayer(GameObject player)
	{
		if (player == null)
		{
			return null;
		}
		if (player == GetPlayer(ActorType.Girl))
		{
			return GetPlayer(ActorType.Companion);
		}
		if (player == GetPlayer(ActorType.Companion))
		{
			return GetPlayer(ActorType.Girl);
		}
		return null;
	}

	public static T GetComponent<T>(ActorType type) where T : Component
	{
		GameObject player = GetPlayer(type);
		return player != null ? player.GetComponent<T>() : null;
	}

	/// <summary>
	/// True once a player has been spawned and is still alive.
	/// </summary>
	public static bool PlayersAreInitialized()
	{
		return GetPlayer(ActorType.Girl) != null || GetPlayer(ActorType.Companion) != null;
	}

	/// <summary>
	/// Gives the player's character its control: the player's device in a two-player game or when
	/// it is the active player, the AI otherwise.
	/// </summary>
	public static void SetupPlayerControlProxies(ActorType type)
	{
		CharacterAnimBase anim = GetComponent<CharacterAnimBase>(type);
		if (anim == null)
		{
			return;
		}

		bool ai = false;
		if (!IsTwoPlayer && GameObjectSingleton<GamestateManager>.HasInstance())
		{
			ai = PlayerIndex(type) != PlayerIndex(GameObjectSingleton<GamestateManager>.Instance.activePlayerType);
		}
		anim.EnableAIInputProxy(ai);
	}

	public static void SetupPlayerControlProxies(CESSubjectType type)
	{
		switch (type)
		{
			case CESSubjectType.Girl:
				SetupPlayerControlProxies(ActorType.Girl);
				break;
			case CESSubjectType.Companion:
				SetupPlayerControlProxies(ActorType.Companion);
				break;
		}
	}

	/// <summary>
	/// True while a player's partner AI holds it in the automaton state.
	/// </summary>
	public static bool PlayerIsAutomaton()
	{
		return Automaton(ActorType.Girl) != null || Automaton(ActorType.Companion) != null;
	}

	/// <summary>
	/// True when every player held as an automaton lets the player switch to it.
	/// </summary>
	public static bool PlayerCanSwitchInAutomaton()
	{
		PartnerAI girl = Automaton(ActorType.Girl);
		PartnerAI companion = Automaton(ActorType.Companion);
		return (girl == null || girl.AutomatonAllowsPlayerSwitching) && (companion == null || companion.AutomatonAllowsPlayerSwitching);
	}

	private static PartnerAI Automaton(ActorType type)
	{
		PartnerAI ai = GetComponent<PartnerAI>(type);
		return (ai != null && ai.IsInAutomatonState()) ? ai : null;
	}

	private static int PlayerIndex(ActorType type)
	{
		switch (type)
		{
			case ActorType.Girl:
			case ActorType.CommunicatedGirl:
				return 0;
			case ActorType.Companion:
			case ActorType.CommunicatedCompanion:
				return 1;
		}
		return -1;
	}
}
