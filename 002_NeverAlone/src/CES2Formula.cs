/*
 * Defines a formula node that owns a private list of child publishers and publishes a value taken
 * from one of them. Init initialises the base object and then each child, and after that forces
 * the formula active. Update runs the base update and then, unless the formula is disabled, each
 * child's task. PublishValue looks up the first subscription ID among the formula's own children
 * only, not across the whole system. It passes that child's value through
 * DoArithmeticOnPublishedValue. Child IDs come from the NextPublisherID counter when children are
 * duplicated, and AttachModeIsReturn chooses which of two rectangles GetRect reports.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CES2Formula : CES2Publisher
{
	/// <summary>
	/// Rectangle that GetRect returns while AttachModeIsReturn is set; the named constructor places
	/// it at (200, 500).
	/// </summary>
	public Rect m_rcUp;

	/// <summary>
	/// Children owned by this formula; FindPublisherFromID and PublishValue search only this list.
	/// </summary>
	[SerializeField] protected List<CES2Publisher> m_publishers = new List<CES2Publisher>();

	public CES2Formula()
	{
	}
	
	public CES2Formula(string name, CauseAndEffectSystem system) : base(name, system)
	{
		m_rcUp.x = 200.0F;
		m_rcUp.y = 500.0F;
		// The counter starts at 0, and DuplicatePublisher takes each new child ID from it.
		NextPublisherID = 0;
		
		AttachModeIsReturn = false;
	}
	
	////////////////////////////////////
	// Overrides
	////////////////////////////////////

	public override CESObjectType GetCESType() { return CESObjectType.Formula; }
	public override bool CanDoPreTimer() { return false; }
	public override bool CanDoPostTimer() { return false; }
	public override bool CanSubscribe() { return true; }
	public override Color GetDefaultColor() { return new Color(0.05F, 0.6F, 0.3F); }
	public override float WindowHeight { get { return 110; } }
	public override Rect ExpandButtonRect { get { return new Rect(4, 45, 150, 18); } }
	public override Rect ConnButtonRect { get { return new Rect(68, 75, 24, 24); } }
	public override Rect TaskIconRect { get { return new Rect(6, 72, 32, 32); } }
	public override Rect TaskExtraRect { get { return new Rect(120, 72, 32, 32); } }
	
	public float ReturnWindowWidth { get { return WindowWidth; } }
	public float ReturnWindowHeight { get { return WindowHeight; } }
	public Rect SaveButtonRect { get { return new Rect(4, 18, 70, 18); } }
	public Rect CancelButtonRect { get { return new Rect(83, 18, 70, 18); } }
	public Rect ReturnButtonRect { get { return new Rect(43, 30, 70, 18); } }
	public Rect ReturnConnButtonRect { get { return new Rect(68, 45, 24, 24); } }
	
	public override void Init()
	{
		base.Init();
		
		foreach(CES2Publisher publisher in m_publishers)
		{
			publisher.Init();
		}

		// This runs after base.Init and the children's Init, so it is the last step of
		// initialisation.
		IsActivated = true;	// Force alwaysactive	
	}

	public override void Update()
	{
		base.Update();
		
		if (m_disabled)
			return;
			
		// Only each child's task is ticked here; the children's own Update methods are not called
		// from this loop.
		foreach(CES2Publisher publisher in m_publishers)
		{
			if(publisher.Task != null)
			{
				publisher.Task.DoUpdate();
			}
		}
	}
	
	public override float PublishValue()
	{
		if(MasterPublisherID >= 0)
		{
			// MasterPublisherID is non-negative only when a subscription exists, so indexing
			// m_subscriptions[0] cannot go out of range here.
			CES2Publisher master = FindPublisherFromID(m_subscriptions[0]);
			
			if(master != null)
			{
				float rawVal = master.PublishValue();
				return DoArithmeticOnPublishedValue(rawVal);
			}
		}
		
		// Reached when there is no subscription, when the first ID is negative, or when no child
		// has that ID.
		return 0.0F;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_publish_formula_obj.png";
	}
	
	
	////////////////////////////////////
	// Publisher Manipulation
	////////////////////////////////////

	public int NextPublisherID {get; set;}
	public int NumPublishers { get { return m_publishers.Count; } }
	public void AddPublisher(CES2Publisher publisher)
	{
		m_publishers.Add(publisher);
	}
	
	public List<CES2Publisher> PublisherList
	{
		get { return m_publishers; }
	}
	
	public void RemovePublisher(CES2Publisher publisher)
	{
		m_publishers.Remove(publisher);
	}
	
	public void ResetPublisherList()
	{
		m_publishers = new List<CES2Publisher>();
	}
	
	/// <summary>
	/// Clones obj through CopyObject and copies its task. When changeID is true it also gives the
	/// clone a fresh ID and offsets it 50 units right and down. The clone is always appended to
	/// this formula's children. For example, with NextPublisherID at 3 the copy gets ID 3 and the
	/// counter becomes 4.
	/// </summary>
	public CES2Publisher DuplicatePublisher(CES2Publisher obj, bool changeID = true)
	{
		CES2Publisher copy = (obj.CopyObject() as CES2Publisher);
		if(changeID)
		{
			copy.m_cesID = NextPublisherID++;
			copy.m_rc.x += 50;
			copy.m_rc.y += 50;
		}
				
		if(obj.Task != null)
		{
			copy.CopyTask(obj.Task);
			// System here is the owning CauseAndEffectSystem property, which parents the copied
			// task's GameObject.
			System.SetTaskParentContainer(copy.Task.gameObject);
		}
	
		AddPublisher(copy);	
		return copy;
	}
	
	/// <summary>
	/// Linear search that returns the first child with a matching m_cesID, or null when none
	/// matches.
	/// </summary>
	public CES2Publisher FindPublisherFromID(int id)
	{
		for(int i = 0; i < m_publishers.Count; ++i)
		{
			if(m_publishers[i].m_cesID == id)
				return m_publishers[i];
		}
		
		return null;
	}

	public bool AttachModeIsReturn { get; set; }
	
	public override Rect GetRect()
	{
		if(AttachModeIsReturn)
		{
			return m_rcUp;
		}
		else
		{
			return m_rc;
		}
	}
	
	public int MasterPublisherID
	{
		get 
		{
			if(NumSubscriptions == 0)
				return -1;
			else
				return m_subscriptions[0];
		}
	}
	
	/// <summary>
	/// Points each child's task back at its owning child publisher; children without a task are
	/// skipped.
	/// </summary>
	public void HookupParents()
	{
		for(int i = 0; i < m_publishers.Count; ++i)
		{
			CES2Publisher publisher = m_publishers[i];
			if(publisher.Task != null)
			{
				publisher.Task.SetParent(publisher);
			}
		}
	}
}
