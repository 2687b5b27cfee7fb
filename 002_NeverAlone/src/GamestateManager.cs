using UnityEngine;

/// <summary>
/// The game's state: boot (Loading while the logos play, then Starting and IntroMovie), Playing,
/// Paused, and the death sequence (DyingWait until the player presses Jump, Dying, then
/// Respawning, which respawns the players at the last checkpoint and gives them back their
/// input). It also keeps which player is active, the pause owner, the cinematic flag, the
/// container of spawned objects and the demo's idle reset.
/// </summary>
public class GamestateManager : GameObjectSingleton<GamestateManager>
{
	/// <summary>
	/// In order: a value at or past Playing means a game is under way.
	/// </summary>
	public enum Gamestate
	{
		Loading,
		Starting,
		IntroMovie,
		Playing,
		Paused,
		Dying,
		DyingWait,
		Respawning,
	}

	/// <summary>
	/// The same states under the names the input and title code compare with GetGamestate(): the
	/// main menu is up from the intro on, and the game is active from Playing on.
	/// </summary>
	public enum GameState
	{
		MAIN_MENU = Gamestate.IntroMovie,
		ActiveGame = Gamestate.Playing,
	}

	public float m_dyingDuration = 2.0f;
	public float m_respawnDuration = 1.0f;
	/// <summary>
	/// Seconds without input after which a demo build restarts its demo; 0 never does.
	/// </summary>
	public float m_demoIdleResetTime = 120.0f;
	/// <summary>
	/// Water current speeds from slow to fast, which boats measure their current against.
	/// </summary>
	public float[] m_waterSurfaceSpeeds = new float[] { 0.5f, 1.0f, 2.0f };
	public bool m_captureMode = false;
	/// <summary>
	/// True while one player plays alone and the AI drives the other character.
	/// </summary>
	[System.NonSerialized]
	public bool m_companionIsAI = true;

	private Gamestate m_state = Gamestate.Loading;
	private Gamestate m_statePaused = Gamestate.Playing;
	private float m_stateTime = 0.0f;
	private float m_dyingDurationOverride = 0.0f;
	private bool m_player1Paused = true;
	private bool m_cinematicMode = false;
	private bool m_prohibitPlayerSwitching = false;
	private ActorType m_activePlayer = ActorType.Girl;
	private string m_activeZoneName = string.Empty;
	private GameObject m_dynamicObjectsContainer = null;
	private float m_idleTime = 0.0f;
	private bool m_viewRequested = false;
	private bool m_backRequested = false;

	public ActorType activePlayerType
	{
		get { return m_activePlayer; }
	}

	public bool IsCompanionAI
	{
		get { return m_companionIsAI; }
	}

	public bool ProhibitPlayerSwitching
	{
		get { return m_prohibitPlayerSwitching; }
		set { m_prohibitPlayerSwitching = value; }
	}

	/// <summary>
	/// Whether the first player (rather than the second) paused the game.
	/// </summary>
	public bool Player1Paused
	{
		get { return m_player1Paused; }
		set { m_player1Paused = value; }
	}

	public bool CinematicMode
	{
		get { return m_cinematicMode; }
		set { m_cinematicMode = value; }
	}

	public bool CaptureMode
	{
		get { return m_captureMode; }
	}

	public string ActiveZoneName
	{
		get { return m_activeZoneName; }
		set { m_activeZoneName = value; }
	}

	/// <summary>
	/// Shortens (or lengthens) the dying sequence under way; it lapses when that sequence ends.
	/// </summary>
	public float OverideDyingDuration
	{
		get { return m_dyingDurationOverride; }
		set { m_dyingDurationOverride = value; }
	}

	/// <summary>
	/// How far the dying or respawning sequence has gone, from 0 to 1.
	/// </summary>
	public float GamestateProgress
	{
		get
		{
			float duration = StateDuration();
			return duration > 0.0f ? Mathf.Clamp01(m_stateTime / duration) : 1.0f;
		}
	}

	public QuestSystem QuestSystem
	{
		get { return Singleton<QuestSystem>.Instance; }
	}

	/// <summary>
	/// The parent of objects spawned during play, made when first asked for (again after a scene
	/// change destroyed it).
	/// </summary>
	public GameObject DynamicObjectsContainer
	{
		get
		{
			if (m_dynamicObjectsContainer == null)
			{
				m_dynamicObjectsContainer = new GameObject("DynamicObjects");
			}
			return m_dynamicObjectsContainer;
		}
	}

	public Gamestate GetGamestate()
	{
		return m_state;
	}

	/// <summary>
	/// Enters the state with its progress at 0 and fires GameEvent.GamestateChange.
	/// </summary>
	public void SetGamestate(Gamestate state)
	{
		ChangeState(state, 0.0f);
	}

	public bool IsGamePaused()
	{
		return m_state == Gamestate.Paused;
	}

	public bool IsGamePlaying()
	{
		return m_state == Gamestate.Playing;
	}

	/// <summary>
	/// True during the boot states and while a scene loads.
	/// </summary>
	public bool IsGameLoading()
	{
		if (m_state <= Gamestate.Starting)
		{
			return true;
		}
		return Game.HasInstance() && ZoneManager.Instance != null && ZoneManager.Instance.IsLoadingScene;
	}

	/// <summary>
	/// Pausing stops game time and fires GameEvent.GamePause; resuming goes back to the state
	/// that was paused, at the same progress, and fires GameEvent.GameResume. Asking for the state
	/// the game is already in does nothing.
	/// </summary>
	public void SetPaused(bool paused, bool player1 = true)
	{
		if (paused == IsGamePaused())
		{
			return;
		}

		if (paused)
		{
			m_statePaused = m_state;
			m_player1Paused = player1;
			ChangeState(Gamestate.Paused, m_stateTime);
			Time.timeScale = 0.0f;
			GameEventManager.Instance.FireEvent(GameEvent.GamePause, gameObject);
		}
		else
		{
			ChangeState(m_statePaused, m_stateTime);
			ResetTimescale();
			GameEventManager.Instance.FireEvent(GameEvent.GameResume, gameObject);
		}
	}

	public void ResetTimescale()
	{
		Time.timeScale = 1.0f;
	}

	public GameObject GetPlayer(ActorType type)
	{
		return PlayerManager.GetPlayer(type);
	}

	public GameObject GetActivePlayer()
	{
		return PlayerManager.GetPlayer(m_activePlayer);
	}

	public GameObject GetInactivePlayer()
	{
		return PlayerManager.GetPlayer(OtherPlayer(m_activePlayer));
	}

	/// <summary>
	/// The player takes the given character (Girl or Companion); each character gets its control
	/// again, and GameEvent.GirlIsActivePlayer or CompanionIsActivePlayer tells the UI.
	/// </summary>
	public void SetActivePlayer(ActorType type)
	{
		if (type != ActorType.Girl && type != ActorType.Companion)
		{
			return;
		}

		m_activePlayer = type;
		PlayerManager.SetupPlayerControlProxies(ActorType.Girl);
		PlayerManager.SetupPlayerControlProxies(ActorType.Companion);
		GameEventManager.Instance.FireEvent(type == ActorType.Girl ? GameEvent.GirlIsActivePlayer : GameEvent.CompanionIsActivePlayer, GetActivePlayer());
	}

	/// <summary>
	/// Switches to the other character when it is spawned. Unless forced, no switch happens while
	/// switching is prohibited or an automaton forbids it.
	/// </summary>
	public void ToggleActivePlayer(bool force)
	{
		if (!force && (m_prohibitPlayerSwitching || (PlayerManager.PlayerIsAutomaton() && !PlayerManager.PlayerCanSwitchInAutomaton())))
		{
			return;
		}

		ActorType other = OtherPlayer(m_activePlayer);
		if (PlayerManager.GetPlayer(other) == null)
		{
			return;
		}
		SetActivePlayer(other);
	}

	/// <summary>
	/// The girl becomes the active player again.
	/// </summary>
	public void ResetActivePlayer()
	{
		SetActivePlayer(ActorType.Girl);
	}

	/// <summary>
	/// A copy of the prefab where it stands; see the other overload.
	/// </summary>
	public GameObject InstantiateObject(GameObject prefab, bool persistent)
	{
		return InstantiateObject(prefab, prefab.transform.position, prefab.transform.rotation, persistent, null);
	}

	/// <summary>
	/// A copy of the prefab at the position and rotation. A persistent copy stays over scene
	/// loads; any other goes under the parent, or the dynamic objects container without one.
	/// </summary>
	public GameObject InstantiateObject(GameObject prefab, Vector3 position, Quaternion rotation, bool persistent, Transform parent)
	{
		GameObject obj = (GameObject)Object.Instantiate(prefab, position, rotation);
		if (persistent)
		{
			Object.DontDestroyOnLoad(obj);
		}
		else
		{
			obj.transform.parent = parent != null ? parent : DynamicObjectsContainer.transform;
		}
		return obj;
	}

	/// <summary>
	/// The level is over: back to the main menu.
	/// </summary>
	public void EndGame()
	{
		Game.QuitToMainMenu();
	}

	public void EndGameAndQuit()
	{
		Application.Quit();
	}

	/// <summary>
	/// Restarts the demo from the main menu.
	/// </summary>
	public void ResetGameDemo()
	{
		SetPaused(false);
		Game.QuitToMainMenu();
	}

	/// <summary>
	/// Input was seen: the idle time starts again.
	/// </summary>
	public void ResetIdleTimers()
	{
		m_idleTime = 0.0f;
	}

	/// <summary>
	/// Whether a platform View request is pending; asking clears it. No platform of this build
	/// sends one.
	/// </summary>
	public bool GetAndResetIsViewRequested()
	{
		bool requested = m_viewRequested;
		m_viewRequested = false;
		return requested;
	}

	/// <summary>
	/// Whether a platform Back request is pending; asking clears it. No platform of this build
	/// sends one.
	/// </summary>
	public bool GetAndResetIsBackRequested()
	{
		bool requested = m_backRequested;
		m_backRequested = false;
		return requested;
	}

	/// <summary>
	/// Forgets every session user and input device, as after a sign-in change.
	/// </summary>
	public void DumpAllUsersAndDevices()
	{
		SessionManager sessionManager = SessionManager.Instance;
		if (sessionManager != null)
		{
			sessionManager.RemoveAllUsers();
		}
		InputSystem.RemoveAllDevices();
	}

	void Update()
	{
		bool companionIsAI = !PlayerManager.IsTwoPlayer;
		if (companionIsAI != m_companionIsAI)
		{
			m_companionIsAI = companionIsAI;
			PlayerManager.SetupPlayerControlProxies(ActorType.Girl);
			PlayerManager.SetupPlayerControlProxies(ActorType.Companion);
		}

		UpdateIdle();

		m_stateTime += Time.deltaTime;
		switch (m_state)
		{
			case Gamestate.Starting:
				SetGamestate(Gamestate.IntroMovie);
				break;
			case Gamestate.IntroMovie:
				SetGamestate(Gamestate.Playing);
				break;
			case Gamestate.Playing:
				// The active player's Toggle switches to the other character.
				CharacterAnimBase active = PlayerManager.GetComponent<CharacterAnimBase>(m_activePlayer);
				if (active != null && active.IsToggleRequested())
				{
					ToggleActivePlayer(false);
				}
				break;
			case Gamestate.DyingWait:
				InputDevice device = InputSystem.MasterInputDevice;
				if (device != null && device.GetActionDown(InputAction.Action.Jump))
				{
					SetGamestate(Gamestate.Dying);
				}
				break;
			case Gamestate.Dying:
				if (GamestateProgress >= 1.0f)
				{
					Respawn();
				}
				break;
			case Gamestate.Respawning:
				if (GamestateProgress >= 1.0f)
				{
					SetGamestate(Gamestate.Playing);
					InputSystem.SetPlayerInputIgnored(false);
				}
				break;
		}
	}

	/// <summary>
	/// Ends the dying sequence. Where there is no zone or it is a scrimshaw zone, nobody respawns
	/// and the game stays dead.
	/// </summary>
	private void Respawn()
	{
		Zone zone = ZoneManager.Instance.ActiveZoneObject;
		if (zone == null || zone.IsScrimshaw)
		{
			return;
		}

		m_dyingDurationOverride = 0.0f;
		SetGamestate(Gamestate.Respawning);
		SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
		if (saveLoadManager != null)
		{
			saveLoadManager.RespawnPlayers();
		}
	}

	private void UpdateIdle()
	{
		m_idleTime += Time.unscaledDeltaTime;
		if (m_demoIdleResetTime > 0.0f && m_idleTime >= m_demoIdleResetTime && MIVIRO.Build.DemoBuild && m_state == Gamestate.Playing && !ZoneManager.Instance.InDefaultZone)
		{
			m_idleTime = 0.0f;
			ResetGameDemo();
		}
	}

	private float StateDuration()
	{
		switch (m_state)
		{
			case Gamestate.Dying:
				return m_dyingDurationOverride > 0.0f ? m_dyingDurationOverride : m_dyingDuration;
			case Gamestate.Respawning:
				return m_respawnDuration;
		}
		return 0.0f;
	}

	private void ChangeState(Gamestate state, float stateTime)
	{
		if (state == m_state)
		{
			return;
		}
		m_state = state;
		m_stateTime = stateTime;
		GameEventManager.Instance.FireEvent(GameEvent.GamestateChange, gameObject);
	}

	private static ActorType OtherPlayer(ActorType type)
	{
		return type == ActorType.Girl ? ActorType.Companion : ActorType.Girl;
	}
}
