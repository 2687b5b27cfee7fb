using System;
using System.Collections.Generic;
using UnityEngine;
using MIVIRO;
using NeverAlone;
using P31.RestKit;
using NeverAlone.Profiling.InsightsAPI;

/// <summary>
/// Base for all gamestate components tha exist outside of the zone state and games assets
/// </summary>
public class Game : GameObjectUniqueSingleton<Game>
{

	/// <summary>
	/// Created only by the instance that wins SetInstance in Awake, so it stays null on a duplicate
	/// Game object; OnDestroy checks it for that reason.
	/// </summary>
	private Supervisor<IAgent>		m_supervisor				= null;
	private List<DefDatabase>		m_defDatabases				= new List<DefDatabase>();

	[SerializeField] private DataSupervisor		m_dataSupervisor			= null;
	[SerializeField] private GameObject[]		m_prefabs					= null;

	/// <summary>
	/// Keyed by exact runtime type, so two components of the same type overwrite each other and the
	/// last one instantiated wins.
	/// </summary>
	private Dictionary<System.Type, Component>	m_components				= null;

	public List<DefDatabase> Databases				{ get { return m_defDatabases; } }
	public Supervisor<IAgent> SupervisorDB			{ get { return m_supervisor; } }
	public Dictionary<System.Type,Component> PrefabInstances { get { return m_components; } }

	//Special Game State Stuff
	public static void QuitToMainMenu ()
	{
		ZoneManager.Instance.LoadScene (1, true, false);
	}

	/// <summary>
	/// Linear scan returning the first database assignable to TDatabase, including subclasses;
	/// returns null when none matches.
	/// </summary>
	public static TDatabase AcquireDatabase <TDatabase>() where TDatabase : DefDatabase
	{
		List<DefDatabase> databases = Game.Instance.Databases;
		for (int i = 0; i < databases.Count; i++)
		{
			TDatabase dataBase = databases[i] as TDatabase;
			if (dataBase != null)
			{
				return dataBase;
			}
		}

		return null;
	}

	public static T Acquire <T>() where T : class
	{
		return Instance.SupervisorDB.GetAgent <T>() as T;
	}

	public static T AcquireData <T>() where T : ScriptableObject
	{
		return Instance.DataSupervisor.GetData <T>();
	}

	/// <summary>
	/// Looks up the exact type only, so asking for a base class of a registered component returns
	/// null. Requires InstantiatePrefabs to have run, since the dictionary is null before that.
	/// </summary>
	public static T AcquireComponent <T>() where T : UnityEngine.Component
	{
		T acquiredComponent = null;
		Dictionary<System.Type, UnityEngine.Component> components = Instance.m_components;
		Type typeInDictionary = typeof( T );
		if ( components.ContainsKey( typeInDictionary ) )
		{
			acquiredComponent = (T)components[ typeInDictionary ];
		}

		return acquiredComponent;
	}

	public static void OnSaveSetttings( GamestateSerializer ser )
	{
		// Settings can be requested before or after the singleton exists; both checks turn that
		// into a no-op rather than an exception.
		if ( !HasInstance() )
			return;

		if ( Instance.SupervisorDB == null )
			return;

		Instance.SupervisorDB.OnSaveSetttings( ser );
	}

	public static void OnLoadSetttings( GamestateSerializer ser )
	{
		if ( !HasInstance() )
			return;

		if ( Instance.SupervisorDB == null )
			return;

		Instance.SupervisorDB.OnLoadSetttings( ser );
	}

	//Component stuff
	public DataSupervisor	DataSupervisor { get { return m_dataSupervisor; } }

	void Awake()
	{
		// Only the first Game builds the supervisor and services, and it is kept over scene loads;
		// a duplicate, such as the boot scene's when it is loaded again, goes.
		if (SetInstance(this))
		{
			DontDestroyOnLoad(gameObject);
			m_supervisor = new Supervisor<IAgent>();
			Initialize();
		}
		else
			Destroy(gameObject);
	}


	public void Initialize ()
	{
		// Databases and agents are registered before prefabs and resources, and Start/LateStart
		// run only after everything is added, so agents can look each other up during Start.
		InstantiateDatabases();
		InstantiateAgents();
		InstantiatePrefabs();
		InstantiateResources();

		m_supervisor.Start();
		m_supervisor.LateStart();
	}

	// Instantiate anything "device-specific" here
	void InstantiateResources ()
	{
		// Skipped when a prefab already supplied a UIManager, so a prefab instance takes priority
		// over the device-specific resource.
		InstantiateResource<UIManager>();
	}

	public void Shutdown ()
	{
		// Prefab objects are destroyed before the agents shut down; the databases are cleared
		// last, so AcquireDatabase returns null until Initialize runs again.
		ReleaseObjects();
		m_supervisor.Shutdown();
		m_supervisor.Clear();
		m_defDatabases.Clear();
	}

	void InstantiateDatabases()
	{
		m_defDatabases.Add( new DamageDefDB() );
	}

	void InstantiateAgents()
	{
		// These agent instantiation orders are deliberate and orderered based on dependencies...
		m_supervisor.Add(new QualityManager());
		m_supervisor.Add(new InsightService());
		m_supervisor.Add(new GameSettingsService());

		m_supervisor.Add(new FramerateMonitor());
		m_supervisor.Add(new PlayerPrefsStub());
		m_supervisor.Add(new DebugConsole());
		m_supervisor.Add(new DataLogger());
		m_supervisor.Add(new EventLogger());
		m_supervisor.Add(new TimerManager());
		m_supervisor.Add(new SessionManager());
		m_supervisor.Add(new GameEventManager());
		// Analytics takes each checkpoint's frames before the stats service, which records them
		// when no analytics tracker is present.
		m_supervisor.Add(new GoogleAnalyticsService());
		m_supervisor.Add(new FPSStatsService());
		m_supervisor.Add(new CloudSaveStatsService());
		m_supervisor.Add(new InputSystem());
		m_supervisor.Add(new JobManager()); 

		m_supervisor.Add (SystemServicesFactory.CreateSystemServices());

		m_supervisor.Add(new SystemNotifier());
		VariableDatabase variableDatabase = new VariableDatabase();
		m_supervisor.Add(variableDatabase);
		Singleton<QuestSystem>.Instance.Load();
		variableDatabase.VariableChanged += Singleton<QuestSystem>.Instance.OnVariableChanged;

		m_supervisor.Add(new RumbleSystem ());
		m_supervisor.Add(new PointOfInterestSystem());
		m_supervisor.Add(new CameraManager());
		m_supervisor.Add(new CES2Scheduler());

		m_supervisor.Add(new EnemySpawnerManager());

		m_supervisor.Add(new TargetManager());

		m_supervisor.Add(new GravityWellSystem());

		m_supervisor.Add( new MIVIRO.Localization() );

		m_supervisor.Add(new ConversationSystem());
		m_supervisor.Add(new PlayerManager());
		m_supervisor.Add(new ZoneManager());

		//This Needs To Be Set Before Gamestate
		m_supervisor.Add(new ObjectCache());

		m_supervisor.Add(new LookAtPointSystem());

		m_supervisor.Add(new DialogManager());
		m_supervisor.Add(new RenderManager());
		m_supervisor.Add (new StatSystem());

		// Editor agents are only registered where reflection is supported, so Acquire of these
		// types can return null on other platforms.
		if (PlatformCaps.SupportsReflection())
		{
			m_supervisor.Add(new GameObjectEditor());
			m_supervisor.Add(new VariableDatabaseEditor());
		}
	}






	/// <summary>
	/// Instantiates the prefabs that are children of this transform
	/// </summary>
	void InstantiatePrefabs()
	{
		Transform transform = this.gameObject.GetComponent<Transform>();

		// Rebuilt on each call, which discards any earlier mapping without destroying its objects.
		m_components = new Dictionary<System.Type, Component>();
		for (int i = 0, e = m_prefabs.Length; i < e; ++i)
		{
			GameObject obj = (GameObject)GameObject.Instantiate(m_prefabs[i]);
			if (obj != null)
			{
				// Parenting under this object lets ReleaseObjects and scene changes treat them as
				// part of Game.
				obj.transform.parent = transform;

				Component[] components = obj.GetComponents<Component>();
				for (int j = 0, f = components.Length; j < f; ++j)
				{
					// Every component on the instance, including Transform, is registered; a later
					// prefab with the same component type replaces the earlier entry.
					m_components[components[j].GetType()] = (Component)components[j];
				}
			}
		}
	}

	/// <summary>
	/// Instantiates the resource if we don't already have it.
	/// </summary>
	/// <typeparam name="T">The component type.</typeparam>
	void InstantiateResource<T>() where T : Component
	{
		// Must run after InstantiatePrefabs, because m_components is created there.
		if (m_components.ContainsKey(typeof(T))) 
		{
			return;
		}

		T resource = QualityManager.LoadDeviceSpecificResource<T>(false);
		T resourceInstance = (T)UnityEngine.Object.Instantiate(resource);
		resourceInstance.transform.SetParent (this.transform, false);	
		m_components[resourceInstance.GetType()] = resourceInstance;
	}

	/// <summary>
	/// Iterate through any and all major objects we want destroyed when we restart the game.
	/// </summary>
	void ReleaseObjects()
	{
		// Several entries can share one GameObject, so Destroy may be requested more than once for
		// the same object before the end of the frame.
		foreach(var component in m_components)
		{
			Destroy(component.Value.gameObject);
		}
		m_components.Clear();
	}

	/// <summary>
	/// Called when [level was loaded].
	/// </summary>
	/// <param name="level">The level.</param>
	void OnLevelWasLoaded(int level) 
	{
	
	}

	/// <summary>
	/// Called when [application quit].
	/// </summary>
	void OnApplicationQuit()
	{
	}

	void Update()
	{
		m_supervisor.Update();
	}

	void OnGUI()
	{
		m_supervisor.DrawDebugGUI();
	}

	void OnDestroy()
	{
		if ( m_supervisor != null ) m_supervisor.Shutdown();
	}

	public static void CheckValidGame()
	{
		
	}

}

public class GameEventArgs : System.EventArgs
{
}

public class GameReset : MonoBehaviour
{
	void OnEnable()
	{
		ResetIt();
	}

	void ResetIt()
	{
		// Without a gamestate there is no progress to reset, so the quest and variable state are
		// left as they are.
		if ( !GameObjectSingleton<GamestateManager>.HasInstance() )
			return;

		// -1 clears the active quest, and the change is committed straight away.
		Singleton<QuestSystem>.Instance.ActiveQuestID = -1;
		Singleton<QuestSystem>.Instance.Commit();

		VariableDatabase variableDatabase = Game.Acquire<VariableDatabase>();
		if ( variableDatabase != null )
			variableDatabase.Init();
	}
}
