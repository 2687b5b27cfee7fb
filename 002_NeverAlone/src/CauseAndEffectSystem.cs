using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds a graph of CES2 objects (actions, conditions, events, terminators, sub-systems,
/// publishers) and runs it: at start every object gets PreInit, then Init; the system then ticks
/// them on the frame the CES2Scheduler gives it for its priority, and tasks that need it in
/// FixedUpdate. Only completion is saved, per slot, through CauseAndEffectSerializer.
/// </summary>
public class CauseAndEffectSystem : MonoBehaviour, ISerializable<CauseAndEffectSerializer>
{
	/// <summary>
	/// Name of the child that holds the task objects.
	/// </summary>
	public const string TASK_CONTAINER = "CES Tasks";

	public CESPriority m_priority;
	public bool m_finalizeOnCheckpoint;
	public bool m_resetSystemOnTeleport;
	public CESLayoutStyle m_newObjectLayoutStyle;
	[SerializeField] private bool m_isActive = true;
	public List<CES2Object> m_objects = new List<CES2Object>();

	private CES2SubSystem m_hierarchy;
	private List<CES2SubSystem> m_subSystems = new List<CES2SubSystem>();
	private Dictionary<string, Timer> m_timers = new Dictionary<string, Timer>();
	private bool m_initialised;

	private bool m_isComplete;

	public int UpdateFrame { get; set; }
	public bool IsCheckpointed { get; set; }
	public CESCompletionType CompletionType { get; set; }

	public bool IsComplete
	{
		get { return m_isComplete; }
		set
		{
			bool running = IsRunning;
			m_isComplete = value;
			NotifyActivation(running);
		}
	}

	public bool IsActive
	{
		get { return m_isActive; }
		set
		{
			bool running = IsRunning;
			m_isActive = value;
			NotifyActivation(running);
		}
	}

	/// <summary>
	/// The root of the sub-system tree: it holds the objects that belong to no sub-system.
	/// </summary>
	public CES2SubSystem Hierarchy
	{
		get
		{
			if(m_hierarchy == null)
				BuildHierarchy();
			return m_hierarchy;
		}
	}

	public List<CES2SubSystem> SubSystemList
	{
		get
		{
			if(m_hierarchy == null)
				BuildHierarchy();
			return m_subSystems;
		}
	}

	void Start()
	{
		InitObjects();
		NotifyActivation(false);
	}

	void OnEnable()
	{
		if(!Game.HasInstance())
			return;

		CES2Scheduler scheduler = Game.Acquire<CES2Scheduler>();
		if(scheduler != null)
			scheduler.AddSystem(this);

		SaveLoadManager saveLoad = Game.AcquireComponent<SaveLoadManager>();
		if(saveLoad != null)
			saveLoad.CESEnabled(this);
	}

	void OnDisable()
	{
		if(!Game.HasInstance())
			return;

		CES2Scheduler scheduler = Game.Acquire<CES2Scheduler>();
		if(scheduler != null)
			scheduler.RemoveSystem(this);

		SaveLoadManager saveLoad = Game.AcquireComponent<SaveLoadManager>();
		if(saveLoad != null)
			saveLoad.CESDisabled(this);
	}

	void OnDestroy()
	{
		TermObjects();
	}

	/// <summary>
	/// Ticks the objects on this system's frame of its priority's cycle.
	/// </summary>
	public void Update()
	{
		if(!m_initialised || !IsActive || IsComplete)
			return;

		if(Time.frameCount % CES2Scheduler.GetPriorityRate((int)m_priority) != UpdateFrame)
			return;

		for(int i = 0; i < m_objects.Count; ++i)
		{
			m_objects[i].Update();
		}
	}

	void FixedUpdate()
	{
		if(!m_initialised || !IsActive || IsComplete)
			return;

		for(int i = 0; i < m_objects.Count; ++i)
		{
			m_objects[i].DoFixedUpdate();
		}
	}

	/// <summary>
	/// Ends every object (interrupting running actions) and starts the graph afresh.
	/// </summary>
	public void RefreshSystem()
	{
		TermObjects();
		InitObjects();
	}

	/// <summary>
	/// Starts the graph afresh with the named timers stopped.
	/// </summary>
	public void Reset()
	{
		m_timers.Clear();
		RefreshSystem();
	}

	/// <summary>
	/// Starts a completed system over again as well.
	/// </summary>
	public void ResetSystem()
	{
		IsComplete = false;
		Reset();
	}

	/// <summary>
	/// Sets the disabled flag of a sub-system and of everything in it; a negative id means the
	/// whole system.
	/// </summary>
	public void DisableSubSystem(int subSystemID, bool disable)
	{
		CES2SubSystem subSystem = (subSystemID < 0) ? Hierarchy : FindObjectByID(subSystemID) as CES2SubSystem;
		if(subSystem == null)
			return;

		subSystem.m_disabled = disable;
		subSystem.DisableSystem(disable);
	}

	/// <summary>
	/// Lets every task map its scene references to unique ids, so they are found again after a
	/// restore.
	/// </summary>
	public void GatherReferences()
	{
		List<CESReferenceObject> referenceList = new List<CESReferenceObject>();
		for(int i = 0; i < m_objects.Count; ++i)
		{
			m_objects[i].GatherReferences(ref referenceList);
		}
	}

	public CES2Object FindObjectByID(int id)
	{
		for(int i = 0; i < m_objects.Count; ++i)
		{
			if(m_objects[i].m_cesID == id)
				return m_objects[i];
		}
		return null;
	}

	/// <summary>
	/// Adds the objects directly inside the given sub-system to the list.
	/// </summary>
	public void GetObjectsOfSubSystem(int subSystemID, ref List<CES2Object> objects)
	{
		for(int i = 0; i < m_objects.Count; ++i)
		{
			if(m_objects[i].SubSystemID == subSystemID)
				objects.Add(m_objects[i]);
		}
	}

	/// <summary>
	/// Removes the object, its task and every link to it. A sub-system's children are removed with
	/// it, or else moved up a level.
	/// </summary>
	public void RemoveObject(CES2Object obj, bool deleteChildren)
	{
		if(obj.IsSubSystem)
		{
			if(deleteChildren)
				(obj as CES2SubSystem).DeleteChildren();
			else
				(obj as CES2SubSystem).PromoteChildren();
		}

		if(m_initialised)
			obj.Term();

		m_objects.Remove(obj);
		for(int i = 0; i < m_objects.Count; ++i)
		{
			m_objects[i].RemovePrerequisite(obj.m_cesID);
			m_objects[i].RemoveSubscription(obj.m_cesID);
		}

		CESTask task = obj.GetTask();
		if(task != null)
			Destroy(task.gameObject);

		BuildHierarchy();
	}

	/// <summary>
	/// Adds a copy of the object under a new id, with a copy of its task; a sub-system is copied
	/// with its children.
	/// </summary>
	public CES2Object DuplicateObject(CES2Object obj)
	{
		CES2Object copy = obj.IsSubSystem ? CopySubSystem(obj as CES2SubSystem) : obj.CopyObject();
		copy.m_cesID = NextObjectID();
		copy.System = this;
		copy.AlarmClock = null;

		CES2Formula formula = copy as CES2Formula;
		if(formula != null)
		{
			formula.ResetPublisherList();
			foreach(CES2Publisher publisher in (obj as CES2Formula).PublisherList)
			{
				formula.DuplicatePublisher(publisher, false);
			}
		}
		else if(copy is CES2Publisher && (copy as CES2Publisher).Task != null)
			(copy as CES2Publisher).CopyTask((copy as CES2Publisher).Task);
		else if(copy is CES2Action && (copy as CES2Action).m_task != null)
			(copy as CES2Action).CopyTask((copy as CES2Action).m_task);
		else if(copy is CES2Condition && (copy as CES2Condition).m_task != null)
			(copy as CES2Condition).CopyTask((copy as CES2Condition).m_task);
		else if(copy is CES2Event && (copy as CES2Event).m_task != null)
			(copy as CES2Event).CopyTask((copy as CES2Event).m_task);

		if(copy.GetTask() != null)
			SetTaskParentContainer(copy.GetTask().gameObject);

		m_objects.Add(copy);

		if(copy.IsSubSystem)
			(obj as CES2SubSystem).DuplicateChildren(copy.m_cesID, this);

		BuildHierarchy();
		return copy;
	}

	/// <summary>
	/// A sub-system is made anew with the source's place and flags, since a memberwise copy would
	/// share its child and connection lists with the source.
	/// </summary>
	private CES2SubSystem CopySubSystem(CES2SubSystem source)
	{
		CES2SubSystem copy = new CES2SubSystem(source.m_name + " (copy)", this);
		copy.m_rc = source.m_rc;
		copy.m_rcUp = source.m_rcUp;
		copy.m_layoutStyle = source.m_layoutStyle;
		copy.m_comment = source.m_comment;
		copy.m_disabled = source.m_disabled;
		copy.SubSystemID = source.SubSystemID;
		return copy;
	}

	/// <summary>
	/// Puts a task object under this system's task container, which is made when missing.
	/// </summary>
	public void SetTaskParentContainer(GameObject taskObject)
	{
		Transform container = transform.FindChild(TASK_CONTAINER);
		if(container == null)
		{
			container = new GameObject(TASK_CONTAINER).transform;
			container.parent = transform;
		}

		taskObject.transform.parent = container;
	}

	////////////////////////////////////
	// Named timers
	////////////////////////////////////

	public void StartTimer(string timerName)
	{
		Timer timer = FindTimer(timerName);
		if(timer == null)
		{
			timer = new Timer();
			m_timers[timerName] = timer;
		}
		timer.StartTiming();
	}

	public void StopTimer(string timerName)
	{
		Timer timer = FindTimer(timerName);
		if(timer != null)
			timer.StopTiming();
	}

	public bool IsTiming(string timerName)
	{
		Timer timer = FindTimer(timerName);
		return timer != null && timer.IsTiming();
	}

	public bool IsTimerElapsed(string timerName, float seconds)
	{
		Timer timer = FindTimer(timerName);
		return timer != null && timer.IsRunElapsed(seconds);
	}

	/// <summary>
	/// Seconds elapsed on a running timer, to one decimal; empty when it is not running.
	/// </summary>
	public string GetTimerElapsedString(string timerName)
	{
		return IsTiming(timerName) ? FindTimer(timerName).GetElapsed().ToString("0.0") : string.Empty;
	}

	////////////////////////////////////
	// Save support
	////////////////////////////////////

	public CauseAndEffectSerializer GetSerializer()
	{
		CauseAndEffectSerializer serializer = new CauseAndEffectSerializer();
		serializer.Fill(this);
		return serializer;
	}

	private bool IsRunning
	{
		get { return m_initialised && m_isActive && !m_isComplete; }
	}

	/// <summary>
	/// Tells the scheduler's listeners when the system starts running (at its start or when it is
	/// made active) and when it stops (on completion, with how it completed, or when it is made
	/// inactive).
	/// </summary>
	private void NotifyActivation(bool wasRunning)
	{
		if(wasRunning == IsRunning || !Game.HasInstance())
			return;

		CES2Scheduler scheduler = Game.Acquire<CES2Scheduler>();
		if(scheduler != null && scheduler.ActivationOccurred != null)
			scheduler.ActivationOccurred(this, new CESActivationArgs(this, IsRunning, CompletionType));
	}

	private Timer FindTimer(string timerName)
	{
		Timer timer = null;
		if(timerName != null)
			m_timers.TryGetValue(timerName, out timer);
		return timer;
	}

	/// <summary>
	/// PreInit first for all, so every wake-up link is hooked before Init activates the roots.
	/// </summary>
	private void InitObjects()
	{
		BuildHierarchy();

		for(int i = 0; i < m_objects.Count; ++i)
		{
			m_objects[i].System = this;
			m_objects[i].PreInit();
		}

		for(int i = 0; i < m_objects.Count; ++i)
		{
			m_objects[i].Init();
		}

		m_initialised = true;
	}

	private void TermObjects()
	{
		if(!m_initialised)
			return;

		for(int i = 0; i < m_objects.Count; ++i)
		{
			m_objects[i].Term();
		}

		m_initialised = false;
	}

	private void BuildHierarchy()
	{
		m_hierarchy = new CES2SubSystem("Hierarchy", this);
		m_hierarchy.m_cesID = -1;
		m_subSystems.Clear();

		for(int i = 0; i < m_objects.Count; ++i)
		{
			if(m_objects[i].IsSubSystem)
			{
				CES2SubSystem subSystem = m_objects[i] as CES2SubSystem;
				subSystem.ClearHierarchy();
				m_subSystems.Add(subSystem);
			}
		}

		for(int i = 0; i < m_objects.Count; ++i)
		{
			CES2SubSystem parent = FindObjectByID(m_objects[i].SubSystemID) as CES2SubSystem;
			(parent ?? m_hierarchy).AddToHierarchy(m_objects[i]);
		}
	}

	private int NextObjectID()
	{
		int next = 0;
		for(int i = 0; i < m_objects.Count; ++i)
		{
			next = Mathf.Max(next, m_objects[i].m_cesID + 1);
		}
		return next;
	}
}
