/*
 * Forces a CharacterAnimBase to move at a fixed speed with turning prohibited for m_walkDuration
 * seconds. DoWork starts the turn lock and a timer. DoUpdate writes OverrideSpeed every frame and,
 * once the duration elapses, writes -1, stops the timer and completes. OnInterrupt also writes -1.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Set player character walking forward and prohibit turning for specified duration.
/// </summary>
public class CES2ActionTaskWalkForward : CESActionTask
{
	public CharacterAnimBase m_otherWalkSubject;
	/// <summary>
	/// Written to OverrideSpeed each frame while the action runs.
	/// </summary>
	public float			 m_walkSpeed 							= 0f;
	public float			 m_walkDuration							= 1f;

	private CharacterAnimBase m_theSubject;
	private Timer			  m_timer;
	

	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.WalkForward;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_walk.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.AI) + "/" 
			+ CES2Action.GetTaskTypeName(ActionTaskType.WalkForward);
	}

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_otherWalkSubject = theObject.ValidateCESMapping<CharacterAnimBase>("m_otherWalkSubject", m_otherWalkSubject);
		if (m_otherWalkSubject)
		{
			referenceList.Add(new CESReferenceObject(m_otherWalkSubject.gameObject, CESObjectType.Action));
		}
	}


	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		
		m_timer	= new Timer();

		if (m_parent.m_subjectType == CESSubjectType.OtherObject)
		{
			m_theSubject = m_otherWalkSubject;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (player)
			{
				m_theSubject = player.GetComponent<CharacterAnimBase>();
			}
		}
	}
	
	public override void DoWork()
	{
        // Without a subject, the timer never starts and the action is not completed here.
        if (!m_theSubject)
        {
            return;
        }

		m_theSubject.ProhibitedTurnDuration = m_walkDuration;
		m_theSubject.ProhibitTurnForDuration();
		m_timer.StartTiming();
	}

	public override void DoUpdate()
	{
		base.DoUpdate();

        if (m_theSubject)
        {
            // Reapplied every frame; on the final frame it is replaced by -1 right away.
            m_theSubject.OverrideSpeed = m_walkSpeed;
		    if (m_timer.IsRunElapsed(m_walkDuration))
		    {
			    m_theSubject.OverrideSpeed = -1f;			
			    m_parent.ActionCompleted = true;
			    m_timer.StopTiming();
		    }
        }
	}
	
	/// <summary>
	/// The override is cleared only if a subject exists; the action completes either way.
	/// </summary>
	public override void OnInterrupt()
	{
		m_timer.StopTiming();
		if (m_theSubject)
		{
			m_theSubject.OverrideSpeed = -1f;
		}
		m_parent.ActionCompleted = true;
	}

	/// <summary>
	/// A progress bar is shown only for a positive duration, while the action is active and not
	/// done.
	/// </summary>
	public override bool UsesProgressBar()
	{
		return m_parent.IsActivated && !m_parent.ActionCompleted && m_walkDuration > 0;
	}
	
	public override float ProgressBarPct
	{
		get
		{
			if (m_timer != null)
			{
				// m_timer is null until Init runs.
				return m_timer.GetElapsedPercentage(m_walkDuration);
			}
			
			return 0f;
		}
	}
}
