/*
 * A node that finalizes, resets or disables part of its CauseAndEffectSystem when it becomes
 * activated. The effect runs in the IsActivated setter, only on a false-to-true change and only
 * while the node is not disabled. The termination type chooses the effect, and an optional
 * checkpoint is then saved for the active player. The node allows a pre-timer but no post-timer
 * and has no task.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CES2Terminator : CES2Object
{
	public CES2Terminator(string name, CauseAndEffectSystem system) : base(name, system)
	{
	}
	
	public override CESObjectType GetCESType()
	{
		return CESObjectType.Terminator;
	}

	public override void GatherReferences(ref List<CESReferenceObject> referenceList)
	{
	}
	
	public override bool CanDoPreTimer()
	{
		return true;
	}
	
	public override bool CanDoPostTimer()
	{
		return false;
	}
	
	public override Color GetDefaultColor()
	{
		return Color.blue;
	}
	
	public override CESTask GetTask()
	{
		return null;
	}

	public override bool IsActivated
	{
		get	{ return base.IsActivated; }
		set 
		{
			// Keeping the previous value makes repeated sets to true trigger the effect only once.
			bool prev = base.IsActivated;
			base.IsActivated = value;
			if( !m_disabled && base.IsActivated && !prev )
			{
				switch( m_terminationType )
				{
					case CESTerminatorType.Finalize:
						m_system.CompletionType = CESCompletionType.Terminator;
						m_system.IsComplete = true;
						base.IsActivated = false; // You can only finalize once!
						if( m_deleteUponTermination )
						{
							// Destroys the whole GameObject that hosts the system, not just this
							// node.
							GameObject.Destroy( ( System as MonoBehaviour ).gameObject );
						}
						break;
					case CESTerminatorType.Reset:
						m_system.RefreshSystem();
						break;
					case CESTerminatorType.DisableSubSustem:
						// Disables the subsystem this terminator itself belongs to.
						m_system.DisableSubSystem( m_subSystemID, true );
						break;
				}
				
				// The checkpoint is saved after any of the three termination types, once the
				// switch has run.
				if( m_checkpointOnTermination != null )
				{
					m_checkpointOnTermination.DoCheckpoint( GameObjectSingleton<GamestateManager>.Instance.GetActivePlayer() );
				}
			}
		}
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_terminator_gen.png";
	}
	
	
	public Checkpoint m_checkpointOnTermination = null;
	public CESTerminatorType m_terminationType;
	public bool m_deleteUponTermination;
}
