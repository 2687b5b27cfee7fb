/*
 * A node that groups other objects of a CauseAndEffectSystem, where its children are whatever the
 * system reports under this node's m_cesID. Each group operation (delete, promote, duplicate,
 * disable) fetches that child list fresh from the system and then acts on it. The node has no
 * task, no pre-timer or post-timer, and always reports itself awake. It draws in one of two
 * layouts, the normal window or the return window, chosen by AttachModeIsReturn. The hierarchy and
 * connection lists kept here are recreated whenever they are found null.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CES2SubSystem : CES2Object
{
	public CES2SubSystem(string name, CauseAndEffectSystem system) : base(name, system)
	{
		// Sets the default position of the return-mode rectangle, which GetRect uses instead of
		// m_rc while AttachModeIsReturn is true.
		m_rcUp.x = 200;
		m_rcUp.y = 200;
		this.AttachModeIsReturn = false;
	}
	
	public override CESObjectType GetCESType()
	{
		return CESObjectType.SubSystem;
	}

	public override void GatherReferences(ref List<CESReferenceObject> referenceList)
	{
	}
	
	public override bool CanDoPreTimer()
	{
		return false;
	}
	
	public override bool CanDoPostTimer()
	{
		return false;
	}
	
	public override Color GetDefaultColor()
	{
		return DragHilited ? Color.magenta : new Color( 0.65f, 0.3f, 0.5f );
	}

	public override CESTask GetTask()
	{
		return null;
	}

	public override float WindowWidth { get { return 180; } }
	public override float WindowHeight { get { return 120; } }
	public override Rect EditButtonRect { get { return new Rect( 14, 25, 150, 18 ); } }
	public override Rect ExpandButtonRect{ get { return new Rect( 14, 55, 150, 18 ); } }
	public override Rect ConnButtonRect { get { return new Rect( 78, 85, 24, 24 ); } }
	public override Rect TaskIconRect { get { return new Rect( 6, 82, 32, 32 ); } }

	/// <summary>
	/// The return-mode layout takes the base class window size rather than the 180 by 120 override.
	/// </summary>
	public float ReturnWindowWidth { get { return base.WindowWidth; } }
	public float ReturnWindowHeight { get { return base.WindowHeight; } }
	public Rect ReturnButtonRect { get { return new Rect( 4, 18, 150, 18 ); } }
	public Rect ReturnConnButtonRect { get { return new Rect( 68, 45, 24, 24 ); } }

	public override bool IsAwake { get { return true; } }

	public bool DragHilited { get; set; }
	
	public Rect m_rcUp;

	public bool AttachModeIsReturn { get; set; }
	bool m_isCheckpointed = false;

	private List<CES2Object> m_childrenHierarchy = new List<CES2Object>();
	public List<CES2Object> HierarchyList
	{
		get { return m_childrenHierarchy; }
	}
	
	private List<CES2ConnectionInfo> m_connectionList = new List<CES2ConnectionInfo>();
	public List<CES2ConnectionInfo> ConnectionList
	{
		get { return m_connectionList; }
	}
	
	public void DeleteChildren()
	{
		List<CES2Object> children = new List<CES2Object>();
		// The children are copied into a local list first, so each RemoveObject call works through
		// a fixed set of objects.
		this.System.GetObjectsOfSubSystem( m_cesID, ref children );
		for( int i = 0; i < children.Count; ++i )
		{
			this.System.RemoveObject( children[ i ], true );
		}
	}
	
	public void PromoteChildren()
	{
		List<CES2Object> children = new List<CES2Object>();
		this.System.GetObjectsOfSubSystem( m_cesID, ref children );
		for( int i = 0; i < children.Count; ++i )
		{
			// Re-parents each direct child to this node's own parent, m_subSystemID, which moves
			// the children up one level.
			children[i].SubSystemID = m_subSystemID;
		}
	}
	
	/// <summary>
	/// Pairs an original child's ID with its duplicate's ID, so that prerequisites on the copies
	/// can be redirected.
	/// </summary>
	class PrereqRemapping
	{
		public int m_oldID;
		public int m_newID;
		
		public PrereqRemapping( int oldID, int newID )
		{
			m_oldID = oldID;
			m_newID = newID;
		}
	}
	
	public void DuplicateChildren( int newParent, CauseAndEffectSystem newSystem )
	{
		List<CES2Object> children = new List<CES2Object>();
		this.System.GetObjectsOfSubSystem( m_cesID, ref children );
		
		List<PrereqRemapping> prereqMapping = new List<PrereqRemapping>();
		List<CES2Object> newList = new List<CES2Object>();

		// The first pass copies every child into newSystem under newParent and records each
		// old-to-new ID pair. Prerequisites are rewritten only after all copies exist, because a
		// prerequisite may point at a child that is copied later.
		for( int i = 0; i < children.Count; ++i )
		{
			CES2Object subsystem = newSystem.DuplicateObject( children[ i ] );
			subsystem.SubSystemID = newParent;
			
			newList.Add( subsystem );
			prereqMapping.Add( new PrereqRemapping( children[i].m_cesID, subsystem.m_cesID ) );
		}
		
		foreach( CES2Object child in newList )
		{
			for( int j = 0; j < child.PrerequisiteList.Count; ++j )
			{
				int prereq = child.PrerequisiteList[j];
				// A prerequisite outside the group finds no mapping and keeps its old ID. For
				// example, with the mapping 5 to 12, a prerequisite of 5 becomes 12 while a
				// prerequisite of 3 stays 3.
				PrereqRemapping remap = prereqMapping.Find( ( p ) => { return p.m_oldID == prereq; } );
				if( remap != null )
				{
					child.ReplacePrerequisite( j, remap.m_newID );
				}
			}
		}
	}

	public void DisableSystem( bool disable )
	{
		List<CES2Object> children = new List<CES2Object>();
		this.System.GetObjectsOfSubSystem( m_cesID, ref children );
		for( int i = 0; i < children.Count; ++i )
		{
			CES2Object child = children[ i ];
			child.m_disabled = disable;
			
			// Recursing passes the flag down to the children of nested subsystems as well, at any
			// depth.
			if( child.IsSubSystem )
			{
				CES2SubSystem subSystem = (object)child as CES2SubSystem;
				subSystem.DisableSystem( disable );
			}
		}
	}
	
	public override Rect GetRect()
	{
		return this.AttachModeIsReturn ? m_rcUp : m_rc;
	}

	public void AddToHierarchy( CES2Object child )
	{
		// The list is recreated if it is null, so adding to it never throws.
		if( m_childrenHierarchy == null )
		{
			m_childrenHierarchy = new List<CES2Object>();
		}
		
		m_childrenHierarchy.Add( child );
	}
	
	public void ClearHierarchy()
	{
		if( m_childrenHierarchy == null )
		{
			m_childrenHierarchy = new List<CES2Object>();
		}
		
		m_childrenHierarchy.Clear();
	}
	
	public void AddConnection( CES2ConnectionInfo conn )
	{
		if( m_connectionList == null )
		{
			m_connectionList = new List<CES2ConnectionInfo>();
		}
		
		m_connectionList.Add( conn );
	}
	
	public void ClearConnections()
	{
		if( m_connectionList == null )
		{
			m_connectionList = new List<CES2ConnectionInfo>();
		}
		
		m_connectionList.Clear();
	}

	
	public bool IsCheckpointed
	{
		get	{ return m_isCheckpointed; }
		set { m_isCheckpointed = value; }
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_subsystem_gen.png";
	}
}
