/*
 * Holds the node model of the cause-and-effect graph together with a few small helper classes.
 * CES2Object stores the editor rectangle, delay settings, prerequisite IDs with their parallel
 * type list, subscriptions, and activation and completion state. At runtime PreInit resolves
 * prerequisite IDs into a cache and hooks OnWakeUp to each prerequisite's AlarmClock. Init and
 * Reset clear state, each Update checks prerequisites and then advances the delay timer, and Term
 * unhooks the handlers. Raising IsActivated from false to true fires AlarmClock, which wakes
 * dependents so that they start polling. ValidateCESMapping records scene objects by UUID so that
 * references can be resolved again through RestoreSupport.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/**************************************************************************************************/
public class PrereqRemapping
{
	public int m_oldID = -1;
	public int m_newID = -1;
	
	public
	PrereqRemapping(int o, int n)
	{
		m_oldID = o;
		m_newID = n;
	}
}

/**************************************************************************************************/
public class CESReferenceObject
{
	public GameObject	m_gameObj;
	public CESObjectType m_type;
	
	public CESReferenceObject(GameObject g, CESObjectType t)
	{
		m_gameObj = g;
		m_type = t;
	}
}

/**************************************************************************************************/
public class CESConnectionHolder : MonoBehaviour
{
	/// <summary>
	/// Connections are addressed by list index, so GetConnection and RemoveConnection throw
	/// ArgumentOutOfRangeException for an index outside 0 to NumConnections-1.
	/// </summary>
	private List<CES2ConnectionInfo> m_connections = new List<CES2ConnectionInfo>();
	
    public CauseAndEffectSystem	System				{ get; set; }

	public void AddConnection(CES2ConnectionInfo ci)
	{
		m_connections.Add(ci);
	}
	
	public CES2ConnectionInfo GetConnection(int i)
	{
		return m_connections[i];
	}
	
	public void RemoveConnection(int i)
	{
		m_connections.RemoveAt(i);
	}
	
	public int NumConnections { get { return m_connections.Count; } }
}

/**************************************************************************************************/
public abstract class CESTask : MonoBehaviour
{	
	/// <summary>
	/// Every hook has a do-nothing or empty default, and GetExtraColor is the one member a task
	/// must implement.
	/// </summary>
	public virtual void DoUpdate() {}
	public virtual void Term() {}
	
	public virtual string GetExtraText() { return string.Empty; }
	public virtual bool HasExtraText() { return false; }
	public virtual bool ExtraTextDisplaysInEditMode() { return false; }
	
	public virtual bool UsesProgressBar() { return false; }
	public virtual float ProgressBarPct { get { return 0; } }
	
	public abstract Color GetExtraColor();

	public virtual void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList) {}
	
	public virtual string GetTaskIconPath() { return string.Empty; }
	
	public virtual void Reset() {}
}

/**************************************************************************************************/
[Serializable]
public abstract class CES2Object
{
    /// <summary>
    /// The IsActivated setter invokes handlers of this type with the activating object and null
    /// args.
    /// </summary>
    public delegate	void	AlarmClockHandler(CES2Object obj, System.EventArgs args);

	/// <summary>
	/// Marks this object awake so that CheckPrerequisites starts polling; both arguments are
	/// ignored.
	/// </summary>
	protected	void	OnWakeUp(CES2Object prereq, System.EventArgs args)
	{
		if(!m_isAwake)
		{
			m_isAwake = true;
		}
	}
	/// <summary>
	/// Dependents add OnWakeUp here in their PreInit and remove it in Term.
	/// </summary>
	public		        AlarmClockHandler   AlarmClock;

	public string		m_name;
	public Rect			m_rc;
	public Rect			m_rcPrevious;
	public int			m_cesID;
	public bool			m_disabled;
	public bool			m_disablePassThrough;
	public float		m_preDelay	= 0.0F;
	public float		m_postDelay = 0.0F;
	/// <summary>
	/// Each random share is a fraction of its base delay that Reset clamps to 0..1. For example, a
	/// pre-delay of 2 with a share of 0.5 gives a real delay between 1 and 3. A Random.value of
	/// 0.75 gives an offset of 0.25, so the real delay is 2.5.
	/// </summary>
	public float		m_preDelayRandom = 0.0F;
	public float		m_postDelayRandom = 0.0F;
	public string		m_comment;
	public CESLayoutStyle	m_layoutStyle;

	public PlayerSpawner m_girlSpawner = null;
	public PlayerSpawner m_companionSpawner = null;
	
	public CESSubjectType m_subjectType = CESSubjectType.Girl;

	/// <summary>
	/// True means every Prerequisite-type entry must be satisfied; false means any one of them is
	/// enough.
	/// </summary>
	public bool m_allPrereqsNeeded = true;
	public CESInterruptType	m_interruptType = CESInterruptType.All;
	/// <summary>
	/// A negative value makes IsDescendentOf return false immediately.
	/// </summary>
	[SerializeField]	protected	int		m_subSystemID	= -1;

	/// <summary>
	/// The two lists are parallel: entry i of m_prereqTypes describes entry i of m_prerequisites,
	/// and every edit below keeps their counts equal.
	/// </summary>
	[SerializeField]	protected	List<int>			m_prerequisites	= new List<int>();
	[SerializeField]	protected	List<CESPrereqType>	m_prereqTypes	= new List<CESPrereqType>();

	[SerializeField]	protected	List<int>			m_subscriptions	= new List<int>();

	protected Timer m_delayTimer;
	protected Timer m_animateTimer;
	[SerializeField] protected CauseAndEffectSystem m_system;

	/// <summary>
	/// Filled by PreInit in the same order as m_prerequisites, with null for IDs the system cannot
	/// find.
	/// </summary>
	protected List<CES2Object> m_cachedPrerequisites = new List<CES2Object>();

	/// <summary>
	/// Parallel key and value lists that act as a serialisable map from local variable IDs to
	/// UUIDs; lookups are linear.
	/// </summary>
	[SerializeField] private List<string> m_localToUuidsKeys = new List<string>();
	[SerializeField] private List<string> m_localToUuidsValues = new List<string>();

	private bool m_isActive;
	private bool m_isComplete;

	/// <summary>
	/// Set by PreInit when there are no actual prerequisites, or later by OnWakeUp; while false,
	/// CheckPrerequisites does nothing.
	/// </summary>
	protected bool m_isAwake;
	/// <summary>
	/// Stays true only if every resolved prerequisite has type Prerequisite, which lets the check
	/// stop once the object is active.
	/// </summary>
	protected	bool	m_purePrerequisites;
	
	public abstract CESObjectType GetCESType();
	
	public abstract bool CanDoPreTimer();
	public abstract bool CanDoPostTimer();
	public abstract Color GetDefaultColor();
	public abstract string GetTaskIconPath();	
	public abstract CESTask GetTask();

	public abstract void GatherReferences(ref List<CESReferenceObject> m_referenceList);

 

	public CES2Object() {}
	
	/// <summary>
	/// WindowWidth and WindowHeight are virtual, so a subclass's sizes are used here; a CES2Formula
	/// starts as Rect(0, 0, 160, 110). system must be non-null because its layout style is read.
	/// </summary>
	protected CES2Object(string name, CauseAndEffectSystem system)
	{
		m_name			= name;
		m_system		= system;
		m_cesID			= 0;
		m_comment		= string.Empty;
		m_subSystemID   = -1;

		m_layoutStyle = system.m_newObjectLayoutStyle;

		m_rc = new Rect(0,0, WindowWidth, WindowHeight);
		
		MarqueeSelected = false;
		MultiEdit = false;
		IconTexture = null;

		m_delayTimer	= new Timer();
		m_animateTimer	= new Timer();
		
		IsActivated		= false;
		IsComplete		= false;
	}

	/// <summary>
	/// Returns the value of the first matching key, or null when the key is absent.
	/// </summary>
	public string LocalToUUID(string key)
	{
		for( int i = 0; i < m_localToUuidsKeys.Count; ++i )
		{
			if( m_localToUuidsKeys[ i ] == key )
			{
				return m_localToUuidsValues[ i ];
			}
		}

		return null;
	}

	public bool LocalContainsKey(string key)
	{
		for( int i = 0; i < m_localToUuidsKeys.Count; ++i )
		{
			if( m_localToUuidsKeys[ i ] == key )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Overwrites the value of an existing key; otherwise appends to both lists together so that
	/// they stay aligned.
	/// </summary>
	public void MapLocalToUUID(string key, string val)
	{
		for( int i = 0; i < m_localToUuidsKeys.Count; ++i )
		{
			if( m_localToUuidsKeys[ i ] == key )
			{
				m_localToUuidsValues[ i ] = val;
				return;
			}
		}
		
		m_localToUuidsKeys.Add( key );
		m_localToUuidsValues.Add( val );
	}
	
	////////////////////////////////////
	// Virtual funcs
	////////////////////////////////////

	public virtual bool IsInverted() { return false; }
	public virtual bool IsOneShot() { return false; }
	public virtual bool IsRecurring() { return false; }
	public virtual bool IsInvertedOneShot() { return false; }
	
	public virtual float WindowWidth { get { return 160; } }
	public virtual float WindowHeight { get { return 80; } }
	public virtual Rect EditButtonRect { get { return new Rect(4,18, 150, 18); } }
	public virtual Rect ExpandButtonRect { get { return new Rect(0,0, 0 , 0); } }
	public virtual Rect ConnButtonRect { get { return new Rect(68, 45, 24, 24); } }
	public virtual Rect TaskIconRect { get { return new Rect(6, 42, 32, 32); } }
	public Rect TaskNotRect
	{
		get { return new Rect(6, 42, 16, 32); }
	}	
	public virtual Rect TaskExtraRect { get { return new Rect(120, 42, 32, 32); } }
	
	public virtual bool IsAwake
	{
		get { return m_isAwake; }
	}

	public bool HasPreDelay()
	{
		return m_preDelay > 0.0F;
	}
	
	public bool HasPostDelay()
	{
		return m_postDelay > 0.0F;
	}

	/// <summary>
	/// Indexing the sorted names by the cast value matches only when the enum values run 0, 1, 2
	/// and so on without gaps.
	/// </summary>
	public static string GetTaskCategoryName(CESTaskCategory category)
	{
		string[] names = Enum.GetNames(typeof(CESTaskCategory));
		return names[(int)category];
	}

	public bool IsSubjectPlayer()
	{
		return (m_subjectType != CESSubjectType.Other);
	}
	
	public bool IsPublisher()
	{
		return GetCESType()==CESObjectType.Publisher || GetCESType()==CESObjectType.Formula;
	}
	
	////////////////////////////////////
	// Subscriber stuff
	////////////////////////////////////

	public List<int> SubscriptionList
	{
		get { return m_subscriptions; }
		// Copies the items into a new list, so later changes to the caller's list do not reach
		// this object.
		set 
		{ 
			m_subscriptions = new List<int>();
			
			foreach(int id in value)
			{
				m_subscriptions.Add(id);
			}
		}
	}

	public int NumSubscriptions { get { return m_subscriptions.Count; } }
	
	public virtual bool CanSubscribe() { return false; }

	/// <summary>
	/// Does nothing for types whose CanSubscribe is false, and ignores an ID that is already
	/// present.
	/// </summary>
	public void AddSubscription(int subscrId)
	{
		if(CanSubscribe())
		{
			foreach(int id in m_subscriptions)
			{
				if(id == subscrId)
					return;
			}
	
			m_subscriptions.Add(subscrId);
		}		
	}
	
	public virtual void RemoveSubscription(int subId)
	{
		if(m_subscriptions.IndexOf(subId) >= 0)
		{
			m_subscriptions.Remove(subId);
		}
	}
	
	public void RemoveSubscriptionByIndex(int idx)
	{
		if(idx >= 0  && idx < m_subscriptions.Count)
		{
			m_subscriptions.RemoveAt(idx);
		}
	}


	public virtual void ClearSubscriptions()
	{
		m_subscriptions.Clear();
	}

	public void ReplaceSubscription(int idx, int newID)
	{
		if(idx >= 0 && idx < m_subscriptions.Count)
		{
			m_subscriptions[idx] = newID;
		}
	}

	/// <summary>
	/// Replaces the list with a fresh copy, so a memberwise clone stops sharing it with its source.
	/// </summary>
	public void RefreshSubscriptionList()
	{	
		List<int> tmpList = new List<int>();
		
		foreach(int i in m_subscriptions)
		{
			tmpList.Add(i);
		}
		
		m_subscriptions = tmpList;
	}

	////////////////////////////////////
	// Non-virtual funcs
	////////////////////////////////////
	
	public CES2Object CopyObject()
	{
		// MemberwiseClone is shallow. Fields not replaced below, such as the timers, the
		// prerequisite cache and the AlarmClock delegate, stay shared with the source.
		CES2Object obj = (CES2Object)MemberwiseClone();
		obj.m_name += " (copy)";
		obj.RefreshPrerequisiteLists();
		obj.RefreshSubscriptionList();
		// The copy gets its own object mappings, so remapping it leaves the original's alone.
		obj.m_localToUuidsKeys = new List<string>(m_localToUuidsKeys);
		obj.m_localToUuidsValues = new List<string>(m_localToUuidsValues);
		obj.MarqueeSelected = false;
		// The source is deselected as well as the copy.
		this.MarqueeSelected = false;
		return obj;
	}
	
	public bool IsSubSystem
	{
		get { return GetCESType() == CESObjectType.SubSystem; }
	}
	
	public bool IsFormula
	{
		get { return GetCESType() == CESObjectType.Formula; }
	}
	
	public bool MultiEdit
	{
		get;
		set;
	}
	
	public Texture IconTexture
	{
		get;
		set;
	}
	
	public virtual Rect GetRect()
	{
		return m_rc;
	}
	
	/// <summary>
	/// Must run before Update, because the check loops index m_cachedPrerequisites. Each call adds
	/// OnWakeUp to the prerequisites again, and only Term removes it.
	/// </summary>
	public void PreInit()
	{
		m_purePrerequisites	= true;
		m_isAwake = (NumActualPrerequisites == 0);
		
		if(m_cachedPrerequisites == null)
		{
			m_cachedPrerequisites = new List<CES2Object>();
		}
		
		m_cachedPrerequisites.Clear();
		
		for( int i = 0; i < m_prerequisites.Count; ++i )
		{
			// An ID that resolves to nothing is cached as null, so the check loops can index the
			// cache by prerequisite position.
			CES2Object obj = m_system.FindObjectByID(m_prerequisites[i]);
			m_cachedPrerequisites.Add(obj);
			if(obj != null)
			{
				obj.AlarmClock			+= OnWakeUp;
				
				// Requires m_prereqTypes to be at least as long as m_prerequisites;
				// ValidatePrerequisites ensures this.
				if( m_prereqTypes[ i ] != CESPrereqType.Prerequisite )
				{
					m_purePrerequisites	= false;
				}
			}
		}
	}

	public virtual void Init()
	{
		m_animateTimer	= new Timer();

		Reset();
	}
	
	/// <summary>
	/// Unhooks OnWakeUp from every cached prerequisite and skips the null placeholders.
	/// </summary>
	public virtual void Term()
	{
		for( int i = 0; i < m_cachedPrerequisites.Count; ++i )
		{
			CES2Object obj = m_cachedPrerequisites[ i ];
			if( obj != null )
			{
				obj.AlarmClock -= OnWakeUp;
			}
		}
	}

	/// <summary>
	/// The random shares are clamped only when the delay timer had to be created here. The object
	/// then activates immediately only if it has no actual prerequisites, is not a publisher or
	/// formula, and its system is active.
	/// </summary>
	public virtual void Reset()
	{
		if(m_delayTimer == null)
		{
			m_delayTimer = new Timer();
			m_preDelayRandom = Mathf.Clamp01(m_preDelayRandom);
			m_postDelayRandom = Mathf.Clamp01(m_postDelayRandom);
		}
		
		m_delayTimer.StopTiming();
		IsComplete = false;
		IsActivated = false;
		
		// Set active if it has no Prereqs and is not a Publiher
		if(NumActualPrerequisites == 0 && !IsPublisher() && m_system.IsActive)
			IsActivated = true;
	}
	
	/// <summary>
	/// CheckPrerequisites runs before the disabled test, so an Enable prerequisite can still revive
	/// a disabled object. The single delay timer serves both phases: it is compared with the
	/// pre-delay before activation and with the post-delay afterwards.
	/// </summary>
	public virtual void Update()
	{
		CheckPrerequisites();
		
		if(m_disabled || m_delayTimer == null)
			return;

		if(!IsActivated && m_delayTimer.IsRunElapsed(m_realPreDelayTime))
		{
			m_delayTimer.StopTiming();
			IsActivated = true;
		}
		else if(IsActivated && !IsComplete && m_delayTimer.IsRunElapsed(m_realPostDelayTime))
		{
			m_delayTimer.StopTiming();
			IsComplete = true;
		}
	}

	public virtual void DoFixedUpdate()
	{
	}

	public virtual bool SkipActivation()
	{
		return false;
	}
	
	protected	float	m_realPreDelayTime;
	protected	float	m_realPostDelayTime;

	/// <summary>
	/// Starts the post-delay, with its random share as the pre-delay has, or completes at once.
	/// </summary>
	protected void Finish()
	{
		// The post-delay is randomised the same way as the pre-delay. For example, a delay of 4
		// with a share of 0.25 gives a value between 3 and 5. Without a positive delay, or for
		// types that cannot run a post timer, the object completes immediately.
		if(m_postDelay > 0.0F && CanDoPostTimer())
		{
			float delayAmount = (UnityEngine.Random.value * m_postDelayRandom * 2.0F) - m_postDelayRandom;
			m_realPostDelayTime = m_postDelay + (delayAmount * m_postDelay);
			m_delayTimer.StartTiming();
		}
		else
		{
			IsComplete = true;
		}
	}
	
	/// <summary>
	/// Returns true exactly when the object is disabled, so only a disabled object can be enabled.
	/// </summary>
	public virtual bool CanEnable()
	{
		return m_disabled;
	}
	
	public void CheckAnimateComplete(float duration)
	{
		if(m_animateTimer != null && m_animateTimer.IsRunElapsed(duration))
			m_animateTimer.StopTiming();
	}
	
	/// <summary>
	/// Returns -1 while no animation timer is running.
	/// </summary>
	public float AnimateElapsed
	{
		get
		{
			if(m_animateTimer != null && m_animateTimer.IsTiming())
				return m_animateTimer.GetElapsed();
			else
				return -1.0F;
		}
	}
	
	/// <summary>
	/// Uses the Original variant of the prerequisite check.
	/// </summary>
	private void CheckPrerequisites()
	{
		CheckPrerequisitesOriginal();
	}

	private	void	CheckPrerequisitesOptimized()
	{
		if( IsPublisher() ||	// out
			!m_isAwake )		// already cached; no need to poll
		{
			return;
		}

		if(	m_purePrerequisites &&	// skip, since we won't have to disable bc no code/disablers
			m_isActive )			// skip, we're already on
		{
			return;
		}

		int	numFinalPrereqs	= 0;
		
		for( int i = 0; i < m_prerequisites.Count; ++i )
		{
			CES2Object obj = m_cachedPrerequisites[ i ];
			CESPrereqType type = m_prereqTypes[ i ];
			
			bool cond = 
				obj != null && 
				( obj.IsComplete ||
				( obj.IsActivated && 
				obj.m_disabled && 
				obj.m_disablePassThrough ));

			if( type == CESPrereqType.Prerequisite )
			{
				if( cond )
				{
					++numFinalPrereqs;
					
					if( !m_allPrereqsNeeded )
					{
						break;
					}
				}
				else
				{
					if( m_allPrereqsNeeded )
					{
						break;
					}
				}
			}
			else
			{
				if( !cond )
				{
					// false
					continue;
				}
				
				if( type == CESPrereqType.Disable )
				{
					if( !m_disabled )
					{	
						if( IsActivated )
						{
							Term();
						}
						
						m_delayTimer.StopTiming();
						
						if( m_disablePassThrough )
						{
							IsActivated = false;
						}
						IsComplete = false;
						m_disabled = true;
						
						return;
					}
				}
				else if( type == CESPrereqType.Enable )
				{
					if( CanEnable() )
					{
						m_disabled = false;
						Init();
					}
				}
			}
		}
		
		if( !IsActivated &&
			!IsComplete &&
			!m_delayTimer.IsTiming() )
		{
			if( ( numFinalPrereqs > 0 &&
				!m_allPrereqsNeeded ) ||
				numFinalPrereqs == NumActualPrerequisites )
			{
				if( SkipActivation() )
				{
					return;
				}
			
				if( !m_disabled &&
					m_preDelay > 0.0F && CanDoPreTimer() )
				{
					float delayAmount	= ( UnityEngine.Random.value * m_preDelayRandom * 2.0F ) - m_preDelayRandom;
					m_realPreDelayTime	= m_preDelay + ( delayAmount * m_preDelay );

					m_delayTimer.StartTiming();
				}
				else
				{
					IsActivated = true;
				}
			}
		}
	}

	private void CheckPrerequisitesOriginal()
	{
		// Publishers and formulas do not use prerequisites, and a sleeping or already active
		// pure-prerequisite object has nothing to re-evaluate.
		if(IsPublisher())
		{
			return;					
		}
		
		if(!m_isAwake)
			return;
			
		if(m_purePrerequisites && m_isActive)
		{
			return;
		}
	
		int numFinalPrereqs=0;
		
		for(int i = 0; i < m_prerequisites.Count; ++i)
		{
			CES2Object obj = m_cachedPrerequisites[i];
			CESPrereqType type = m_prereqTypes[i];
			
			if(obj != null)
			{
				// A prerequisite counts as satisfied when it is complete, or when it is active but
				// disabled with pass-through set.
				if(obj.IsComplete || (obj.IsActivated && obj.m_disabled && obj.m_disablePassThrough))
				{
					if(type == CESPrereqType.Prerequisite)
					{
						++numFinalPrereqs;
					}
					else if(type == CESPrereqType.Disable)
					{
						// A satisfied Disable entry terminates the object if it is active, stops
						// its timer and clears completion. It returns at once, so later entries
						// are not processed this frame.
						if(!m_disabled)
						{
							if(IsActivated) Term();
							
							m_delayTimer.StopTiming();
							
							if(m_disablePassThrough)
								IsActivated = false;
							IsComplete = false;
							m_disabled = true;
							
							return;
						}
					}
					else if(type == CESPrereqType.Enable)
					{
						// A satisfied Enable entry revives a disabled object through Init, which
						// also resets its state.
						if(CanEnable())
						{
							m_disabled = false;
							Init();
						}
					}
				}
			}
		}
		
		if(!IsActivated && !IsComplete && !m_delayTimer.IsTiming())
		{
			// Disable and Enable entries are not counted. With 3 Prerequisite entries and one
			// satisfied, the object proceeds when m_allPrereqsNeeded is false but waits for all 3
			// when it is true. With none, 0 == 0 passes immediately.
			if((numFinalPrereqs > 0 && !m_allPrereqsNeeded) || numFinalPrereqs == NumActualPrerequisites)
			{
				if(SkipActivation())
					return;
					
				// A disabled object, or one without a pre-delay, becomes activated immediately
				// instead of starting the timer.
				if(!m_disabled && m_preDelay > 0.0F && CanDoPreTimer())
				{
					float delayAmount = ((UnityEngine.Random.value * m_preDelayRandom * 2.0F) - m_preDelayRandom);
					m_realPreDelayTime = m_preDelay + (delayAmount * m_preDelay);

					m_delayTimer.StartTiming();
				}
				else
				{
					IsActivated = true;
				}
			}
		}
	}

	public virtual bool CanBeInterrupted()
	{
		return false;
	}
		
	////////////////////////////////////
	// Active/Complete Status Info
	////////////////////////////////////
	public bool IsComplete
	{
		get { return m_isComplete; }
		set { m_isComplete = value; }
	}
	
	public bool MarqueeSelected
	{
		get;
		set;
	}
	
	public virtual bool IsActivated
	{
		get { return m_isActive; }
		// AlarmClock fires only on a false-to-true change, so setting true again does not wake
		// dependents a second time.
		set 
		{
			bool prev = m_isActive;

			m_isActive = value;

			if( m_isActive &&
				prev != m_isActive &&
				AlarmClock != null )
			{
				AlarmClock( this, null );
			}
		}
	}

	////////////////////////////////////
	// Return the attachment point
	////////////////////////////////////
	public UnityEngine.Vector2 GetAttachPoint(bool toParent)
	{
		UnityEngine.Vector2 point = new UnityEngine.Vector2();
		UnityEngine.Rect rcMe = GetRect();
		
		if(m_layoutStyle == CESLayoutStyle.Vertical)
		{
			point.x = rcMe.x + (rcMe.width / 2.0F);
			point.y = rcMe.y + (toParent ? 0 : rcMe.height);
		}
		else
		{
			point.x = rcMe.x + (toParent ? 0 : rcMe.width);
			point.y = rcMe.y + (rcMe.height / 2.0F);
		}
		
		return point;
	}
		
	////////////////////////////////////
	// Prerequisite stuff
	////////////////////////////////////

	public List<int> PrerequisiteList
	{
		get { return m_prerequisites; }
		// Only the IDs are copied; the type list is not touched, so callers should set
		// PrerequisiteTypeList to a list of the same length.
		set 
		{
			m_prerequisites = new List<int>();
			
			foreach(int id in value)
			{
				m_prerequisites.Add(id);
			}
		}
	}

	public List<CESPrereqType> PrerequisiteTypeList
	{
		get { return m_prereqTypes; }
		set 
		{
			m_prereqTypes = new List<CESPrereqType>();
			
			foreach(CESPrereqType id in value)
			{
				m_prereqTypes.Add(id);
			}
		}
	}
	
	public int NumPrerequisites { get { return m_prerequisites.Count; } }
	/// <summary>
	/// Counts only entries typed Prerequisite, which is the number that activation and PreInit
	/// compare against.
	/// </summary>
	public int NumActualPrerequisites
	{
		get
		{
			int numPrereqs=0;
			for(int i = 0; i < m_prereqTypes.Count; ++i)
			{
				if(m_prereqTypes[i] == CESPrereqType.Prerequisite)
				{
					++numPrereqs;
				}
			}
			
			return numPrereqs;
		}
	}
	
	/// <summary>
	/// Duplicate IDs are ignored, and new entries are always typed Prerequisite.
	/// </summary>
	public void AddPrerequisite(int prereqId)
	{
		foreach(int id in m_prerequisites)
		{
			if(id == prereqId)
				return;
		}
		
		m_prerequisites.Add(prereqId);
		m_prereqTypes.Add(CESPrereqType.Prerequisite);
	}

	public void RemovePrerequisite(int prereqId)
	{	
		// The index is taken before removal so that the matching type entry can be removed too.
		int idx = m_prerequisites.IndexOf(prereqId);
		if( idx >= 0 )
		{
			m_prerequisites.Remove(prereqId);
			m_prereqTypes.RemoveAt(idx);
		}	
	}
	
	public void RemovePrerequisiteByIndex(int idx)
	{	
		if( idx >= 0 && 
			idx < m_prerequisites.Count )
		{
			m_prerequisites.RemoveAt(idx);
			m_prereqTypes.RemoveAt(idx);
		}	
	}
	
	public void ClearPrerequisites()
	{	
		m_prerequisites.Clear();
		m_prereqTypes.Clear();
	}

	/// <summary>
	/// Only the ID changes; the entry keeps its prerequisite type.
	/// </summary>
	public void ReplacePrerequisite(int idx, int newID)
	{
		if(idx >= 0 && idx < m_prerequisites.Count)
		{
			m_prerequisites[idx] = newID;
		}
	}

	public void RefreshPrerequisiteLists()
	{	
		List<int> tmpList = new List<int>();
		List<CESPrereqType> tmpTypeList = new List<CESPrereqType>();
		
		foreach(int i in m_prerequisites)
		{
			tmpList.Add(i);
		}
		
		foreach(CESPrereqType c in m_prereqTypes)
		{
			tmpTypeList.Add(c);
		}
		
		m_prerequisites = tmpList;
		m_prereqTypes = tmpTypeList;
	}
	
	/// <summary>
	/// Any mismatch in count discards every stored type and marks all entries as plain
	/// prerequisites.
	/// </summary>
	public void ValidatePrerequisites()
	{
		if(m_prereqTypes.Count != m_prerequisites.Count)
		{
			m_prereqTypes.Clear();
			for( int i = 0; i < m_prerequisites.Count; ++i )
			{
				m_prereqTypes.Add(CESPrereqType.Prerequisite);
			}
		}
	}

	////////////////////////////////////
	// System/SubSystem Hierarchy stuff
	////////////////////////////////////

	public CauseAndEffectSystem System
	{
		get { return m_system; }
		set { m_system = value; }
	}
	
	public bool IsSystemActive
	{
		get { return m_system.IsActive; }
	}
	
	public int SubSystemID
	{
		get { return m_subSystemID; }
		set { m_subSystemID = value; }
	}
	
	public bool IsDescendentOf(CES2Object theObj)
	{
		if(m_subSystemID < 0)
			return false;
			
		// Compares theObj with the direct HierarchyList entries of this object's subsystem, then
		// moves to that subsystem's parent by SubSystemID. The walk stops when the current
		// subsystem is System.Hierarchy, and a lookup that finds no subsystem falls back to
		// System.Hierarchy.
		CES2SubSystem subSys = System.FindObjectByID(SubSystemID) as CES2SubSystem;
		do
		{
			if(subSys == null)
				subSys = System.Hierarchy;
				
			foreach(CES2Object obj in subSys.HierarchyList)
			{
				if(obj == theObj)
					return true;
			}
			
			if(subSys != System.Hierarchy)
				subSys = System.FindObjectByID(subSys.SubSystemID) as CES2SubSystem;
		}
		while(subSys != System.Hierarchy);

		return false;
	}
	
	/// <summary>
	/// Searches depth first into nested subsystems; subsystem entries are recursed into but never
	/// compared with this object.
	/// </summary>
	public bool IsContainedIn(CES2SubSystem theSubSys)
	{
		for(int i = 0; i < theSubSys.HierarchyList.Count; ++i)
		{
			CES2Object obj = theSubSys.HierarchyList[i];
			
			if(obj.IsSubSystem)
			{
				if(IsContainedIn(obj as CES2SubSystem))
					return true;
			}
			else
			{
				if(obj == this)
					return true;
			}
		}
		
		return false;
	}
	
	public bool IsTiming
	{
		get { return (m_delayTimer == null) ? false : m_delayTimer.IsTiming(); }
	}
	
	/// <summary>
	/// The fraction of the current phase's delay that has elapsed; for example, 1.5 seconds into a
	/// real pre-delay of 3 gives 0.5.
	/// </summary>
	public float ElapsedDelayPercentage
	{
		get 
		{ 
			if(m_delayTimer == null)
				return 0.0F;
			else
				return m_delayTimer.GetElapsed() / (IsActivated ? m_realPostDelayTime : m_realPreDelayTime); 
		}
	}

	/// <summary>
	/// Finds a UniqueObject on go. Failing that, it asks RestoreSupport to generate one or adds
	/// one, and it gives up if neither yields a handle. It then makes sure the handle has a UUID,
	/// registers it, and records varId to that UUID.
	/// </summary>
	private void SaveCESMapping(string varId, GameObject go)
	{
		UniqueObject gameObjectHandle = go.GetComponent<UniqueObject>();
		
		if( gameObjectHandle == null )
		{
			RestoreSupport support = go.GetComponent<RestoreSupport>();
			
			if( support != null )
			{
				gameObjectHandle = support.GenerateRestorableUUID();
			}
			else
			{
				gameObjectHandle = go.AddComponent<UniqueObject>();
			}
		
			if( gameObjectHandle == null )
			{
				// Doesn't support refs, can't update it.
				return;
			}
		}

		if( gameObjectHandle.UUID == null ||
			gameObjectHandle.UUID == string.Empty )
		{	
			gameObjectHandle.GenerateUUID();
		}
		
		RestoreSupport.AddUniqueObject( gameObjectHandle );
		
		MapLocalToUUID(varId, gameObjectHandle.UUID);
	}

	/// <summary>
	/// Returns null for an unmapped varId, but throws when the mapping exists and its UUID is null
	/// or empty.
	/// </summary>
	private	GameObject	GetMappedGameObject(string varId)
	{
		if( !LocalContainsKey( varId ) )
		{
			return null;
		}

		string uuid = LocalToUUID(varId);
		
		if( string.IsNullOrEmpty( uuid ) )
		{	
			throw new NullReferenceException( "UUID empty for " + varId + " not found in " + m_name + " (" + m_system.name + ")" );
		}

		GameObject go = RestoreSupport.GetUniqueGameObject( uuid );

		return go;
	}

	/// <summary>
	/// Records obj's mapping unless its RestoreSupport is being destroyed. It then prefers the
	/// component found on the mapped object, so a null obj can be recovered from an earlier
	/// mapping; obj is returned only when no mapped object is found.
	/// </summary>
	public T ValidateCESMapping<T>(string varId, T obj) where T : Component 
	{
		if( obj != null )
		{
			RestoreSupport support = obj.GetComponent<RestoreSupport>();
			
			if( support != null )
		    {
				if( !support.IsDestroying )
				{
					SaveCESMapping( varId, obj.gameObject );
				}
			}
			else
			{
				SaveCESMapping( varId, obj.gameObject );
			}
		}
		
		GameObject go = GetMappedGameObject( varId );

		if( go == null )
		{
			return obj;
		}
		else
		{
			return go.GetComponent< T >();
		}
	}

	/// <summary>
	/// Unlike the generic overload, this returns the mapped object even when it is null, with no
	/// fallback to obj.
	/// </summary>
	public GameObject ValidateCESMapping(string varId, GameObject obj)
	{
		if( obj != null )
		{
			RestoreSupport support = obj.GetComponent<RestoreSupport>();
			
			if( support != null )
		    {
				if( !support.IsDestroying )
				{
					SaveCESMapping( varId, obj ); 
				}
			}
			else
			{
				SaveCESMapping( varId, obj );
			}
		}
		
		return GetMappedGameObject( varId );
	}
};

/**************************************************************************************************/
public class CESEditingBaseObject : CES2Object
{
	/// <summary>
	/// A concrete CES2Object with type None and no task; it cannot run pre or post timers.
	/// </summary>
	public CESEditingBaseObject(string name, CauseAndEffectSystem system) : base(name, system) {}
	public override CESObjectType GetCESType() { return CESObjectType.None; }
	public override void GatherReferences(ref List<CESReferenceObject> referenceList) {}
	public override bool CanDoPreTimer() { return false; }
	public override bool CanDoPostTimer() { return false; }
	public override Color GetDefaultColor() { return Color.white; }
	public override string GetTaskIconPath() { return string.Empty; }
	public override CESTask GetTask() { return null; }
}

/**************************************************************************************************/
public class CES2ConnectionInfo
{
	/// <summary>
	/// The ref parameters are only read, and the stored values are the object references
	/// themselves.
	/// </summary>
	public CES2ConnectionInfo(ref CES2Object obj, ref CES2Object prereq, Color clr)
	{
		TheObject			= obj;
		ThePrerequisite		= prereq;
		TheColor			= clr;
	}

	public	CES2Object	TheObject			{ get; set; }
	public	CES2Object	ThePrerequisite		{ get; set; }
	public Color		TheColor			{ get; set; }
	/// <summary>
	/// The constructor leaves these layout values at their defaults.
	/// </summary>
	public Rect			ArrowRect			{ get; set; }
	public 	Vector2		StartPoint			{ get; set; }
	public 	Vector2		EndPoint			{ get; set; }
}
