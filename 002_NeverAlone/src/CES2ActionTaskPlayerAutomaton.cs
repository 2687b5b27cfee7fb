using UnityEngine;

/// <summary>
/// Cutscene action that moves a character into or out of automaton control, optionally handing it
/// to AI or back to the player, and completes in the same frame.
/// </summary>
public class CES2ActionTaskPlayerAutomaton : CESActionTask
{
	public PartnerAI  m_otherAutomatonObject;
	public bool       m_switchPlayerAI = false; 
	public bool       m_allowPlayerSwitching = false; 
	public bool       m_simulateManualPlayerSwitch = false;
	public bool		  m_enterAutomaton = true;  //Only back out of auto if we are simulating something like a support 
	public bool		  m_forceShowBolaButton = false;
	
	public override ActionTaskType GetTaskType() { return ActionTaskType.PlayerAutomaton; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_automaton.png"; } //Return path from ActionTask to Icon in assets folder

	PartnerAI m_theSubject;

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.AI) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.PlayerAutomaton);
	}

	public override void Init(CES2Action parent)
	{
		base.Init(parent);

		if (m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherAutomatonObject;
		}
		else
		{
			//Get the specifically targeted player
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (player)
			{
				m_theSubject = player.GetComponent<PartnerAI>();
			}
		}
	}

	public override void DoWork()
	{
		// The subject is resolved again if it was lost or the game state manager was missing at
		// init; if it is still unresolved, the calls below dereference it.
		if (!m_theSubject || !GameObjectSingleton<GamestateManager>.HasInstance())
		{
			Init(m_parent);
		}

		//Support demo trigger based automaon enter / leave mode
		if (m_enterAutomaton)
		{
			// Uses the objects flag to allow or diallow player switching into it
			m_theSubject.GotoAutomatonState(m_allowPlayerSwitching, true);						// Possessing automaton
		}
		else
		{
			m_theSubject.GotoFollowState();						// Leaving automaton
		}

		// Input proxies are switched only when this flag is set; entering or leaving the automaton
		// state alone leaves them as they are.
		if( m_switchPlayerAI )								// If we need to putting into AI controlled mode
		{
			if (m_enterAutomaton)
			{
				CharacterAnimBase anim = m_theSubject.gameObject.GetComponent<CharacterAnimBase>();
	
				if( anim != null )
				{
					anim.EnableAIInputProxy(true); 			// enable AI inputs option
					anim.OnSwitchToAI();				  	// force enter animation state
				}
			}
			else
			{
				// The proxies are rebuilt only when the companion is not AI-driven or the
				// automaton was not AI-controlled before, so an AI companion returning to AI keeps
				// its current control.
				if (!GameObjectSingleton<GamestateManager>.Instance.m_companionIsAI || !m_theSubject.WasAutomatonPreviouslyAIControlled)
				{
					if (m_simulateManualPlayerSwitch)
					{
						GameObjectSingleton<GamestateManager>.Instance.ToggleActivePlayer(true);
					}
					else
					{
						//Out of automaton we need to make sure we rebuild the proxies
						PlayerManager.SetupPlayerControlProxies(m_parent.m_subjectType);
					}
				}
			}
		}

		//When leaving automaton we fire the event to allow player switching
		if (!m_enterAutomaton)
		{
			// This fires after the control change above so listeners read the updated switching
			// state.
			GameEventManager.Instance.FireEvent(GameEvent.ActorCanSwitchUpdated, m_theSubject.gameObject);
		}

		//Support demo triggering
		if (m_forceShowBolaButton)
		{
			NeverAlone.Mobile.VirtualGamepad.ForceShowBolaButton(true);
		}

		m_parent.ActionCompleted = true;
	}
}
