/*
 * Gathers the girl, the companion and any listed objects onto a cinematic mark and holds them
 * there. DoWork applies the start configuration. With a positive hold time it starts a timer, and
 * DoUpdate snaps everyone to the mark each frame until the time elapses. A zero or negative time
 * positions them once and completes at once. Completion, interruption and Term all revert the
 * configuration through ConfigureAll(false). The timer also drives the progress bar.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Cinematic Organizer task.
/// </summary>
public class CES2ActionTaskCinematicOrganizer : CESActionTask
{
	/// <summary>
	/// Each organized object's interaction node is placed here. When null, nothing moves, but
	/// configuration still happens.
	/// </summary>
	public Transform						m_cinematicMark;
	
	public bool								m_cinematicIncludeGirl;
	public bool								m_cinematicIncludeCompanion;
	public bool								m_showCinematicOrganizees;
	/// <summary>
	/// Null entries are skipped both when positioning and when configuring.
	/// </summary>
	public List<AttachmentNodes>			m_cinematicOrganizees = new List<AttachmentNodes>();

	/// <summary>
	/// Hold time passed to the timer. Zero or less means a single placement with no hold.
	/// </summary>
	public float							m_cinematicOrganizingTime;
	public bool								m_disablePath = false;
	public bool								m_bypassCharCtrl;
	public bool								m_playerAutomaton = false;
	
	private AttachmentNodes					m_girlNodes;
	private AttachmentNodes					m_companionNodes;
	
	private Timer							m_timer;
	
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.CinematicOrganizer;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_director.png";
	}
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Cinematic) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.CinematicOrganizer);
	}
	
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_cinematicMark = theObject.ValidateCESMapping<Transform>("m_cinematicMark", m_cinematicMark);
		if(m_cinematicMark)
			referenceList.Add(new CESReferenceObject(m_cinematicMark.gameObject, CESObjectType.Action));
		for( int i = 0 ; i < m_cinematicOrganizees.Count ; i++ )
		{
			m_cinematicOrganizees[i] = theObject.ValidateCESMapping<AttachmentNodes>("m_cinematicOrganizees" + i, m_cinematicOrganizees[i]);
			if(m_cinematicOrganizees[i])
				referenceList.Add(new CESReferenceObject(m_cinematicOrganizees[i].gameObject, CESObjectType.Action));
		}
	}
		
	public override void Init(CES2Action parent)
	{
		base.Init(parent);
	
		GameObject obj = PlayerManager.GetPlayer(ActorType.Girl);
		
		if(obj)
		{
			m_girlNodes = obj.GetComponent<AttachmentNodes>();
		}
		
		obj = PlayerManager.GetPlayer(ActorType.Companion);
		
		if(obj)
		{
			m_companionNodes = obj.GetComponent<AttachmentNodes>();
		}

		m_timer = new Timer();
	}
	
	public override void DoWork()
	{
		ConfigureAll(true);
		
		if(m_cinematicOrganizingTime > 0.0f)
		{
			m_timer.StartTiming();	
		}
		else
		{
			// In this case the configuration from ConfigureAll(true) stays applied until Term
			// reverts it.
			PositionAll();
			m_parent.ActionCompleted = true;
		}
	}
	
	public override void DoUpdate()
	{
		base.DoUpdate();

		// Positioning runs before the elapsed check, so objects are still snapped to the mark on
		// the frame they are released.
		PositionAll();
		
		if(m_timer.IsRunElapsed(m_cinematicOrganizingTime))
		{
			m_timer.StopTiming();
			
			ConfigureAll(false);
			m_parent.ActionCompleted = true;
		}
	}
	
	public override void OnInterrupt()
	{
		base.OnInterrupt ();
		
		// Reverts the configuration and completes at once, so an interrupted organizer leaves no
		// one bypassed or in automaton state.
		ConfigureAll(false);
		m_timer.StopTiming();
		m_parent.ActionCompleted = true;
	}
	
	public override void Term()
	{
		base.Term ();

		ConfigureAll(false);
		// The timer exists only once Init has run, hence the null check.
		if(m_timer != null)
		{
			m_timer.StopTiming();
		}
	}
	
	private void PositionAll()
	{
		if(m_cinematicMark == null)
		{
			return;
		}
		
		if(m_cinematicIncludeGirl && m_girlNodes != null)
		{
			PositionObject(m_girlNodes);
		}
		
		if(m_cinematicIncludeCompanion && m_companionNodes != null)
		{
			PositionObject(m_companionNodes);
		}
		
		for(int i = 0; i < m_cinematicOrganizees.Count; i++)
		{
			if(m_cinematicOrganizees[i] != null)
			{
				PositionObject(m_cinematicOrganizees[i]);
			}
		}
	}
	
	private void ConfigureAll(bool starting)
	{
		if(m_cinematicIncludeGirl && m_girlNodes != null)
		{
			ConfigureObject(m_girlNodes, starting);
		}
		
		if(m_cinematicIncludeCompanion && m_companionNodes != null)
		{
			ConfigureObject(m_companionNodes, starting);
		}
		
		for(int i = 0; i < m_cinematicOrganizees.Count; i++)
		{
			if(m_cinematicOrganizees[i] != null)
			{
				ConfigureObject(m_cinematicOrganizees[i], starting);
			}
		}
	}
	
	private void PositionObject(AttachmentNodes obj)
	{
		Transform interactionNode = obj.GetNode(AttachmentNode.Interaction);
	
		if(interactionNode != null)
		{
			// The root is shifted so that the interaction node, not the pivot, lands on the mark.
			// For example, with the node 1 above the root and the mark at y 5, the root goes to y
			// 4.
			Vector3 carryDiff = interactionNode.position - obj.transform.position;
			Vector3 safePoint = m_cinematicMark.position - carryDiff;
	
			obj.transform.position = safePoint;
		}
	}
	
	private void ConfigureObject(AttachmentNodes obj, bool starting)
	{
		// Each setting is inverted between start and end, so a call with true followed by one with
		// false always leaves path following on, bypass off and gravity on.
		if(m_disablePath)
		{
			PathController pathController = obj.gameObject.GetComponent<PathController>();
			if(pathController != null)
			{
				pathController.Following = !starting;
				pathController.Orienting = !starting;
			}
		}
		
		if(m_bypassCharCtrl)
		{
			ActorController actorController = obj.gameObject.GetComponent<ActorController>();
			if(actorController != null)
			{
				actorController.Bypass = starting;
				actorController.UseGravity = !starting;
			}
		}
		
		if(m_playerAutomaton)
		{
			PartnerAI partnerAi = obj.gameObject.GetComponent<PartnerAI>();
			if(partnerAi != null)
			{
				CharacterAnimBase characterAnim = obj.gameObject.GetComponent<CharacterAnimBase>();
				if(starting)
				{
					// On start, the partner AI enters automaton state and the character's input is
					// routed through the AI proxy.
					partnerAi.GotoAutomatonState(false, true);
					if(characterAnim != null)
					{
						characterAnim.EnableAIInputProxy(true);
						characterAnim.OnSwitchToAI();
					}
				}
				else
				{
					partnerAi.GotoFollowState();
					if (characterAnim != null && partnerAi.WasAutomatonPreviouslyAIControlled == false)
					{
						// On the way out, control proxies are rebuilt only for a partner that was
						// not AI-controlled before. The communicated-girl setup is used when this
						// object is the girl player, and the communicated-companion setup
						// otherwise.
						bool girlCommunitedPartner = partnerAi.gameObject == PlayerManager.GetPlayer(ActorType.Girl) ? true : false;
						PlayerManager.SetupPlayerControlProxies(girlCommunitedPartner ? ActorType.CommunicatedGirl : ActorType.CommunicatedCompanion);
						
						characterAnim.OnSwitchFromAI();						
					}
				}
			}			
		}
	}
	
	public override bool UsesProgressBar()
	{
		// Shown only while the activated action is still running with a finite, positive hold
		// time.
		return m_parent.IsActivated && !m_parent.ActionCompleted && m_cinematicOrganizingTime > 0 && float.IsPositiveInfinity(m_cinematicOrganizingTime) == false;
	}	
	
	public override float ProgressBarPct
	{
		get
		{
			return m_timer == null ? 0.0f : m_timer.GetElapsedPercentage(m_cinematicOrganizingTime);
		}
	}
}
