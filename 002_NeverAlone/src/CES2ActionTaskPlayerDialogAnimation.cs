/*
 * Plays a dialog animation on a player or on an inspector-assigned character and, when asked,
 * holds the action open until a named animator state exits. Init resolves the subject and
 * subscribes to its AnimStateChanged event, Term unsubscribes, DoWork sets the animator
 * parameters, and OnAnimationStateEvent completes the action on the matching exit transition.
 */
using UnityEngine;

public class CES2ActionTaskPlayerDialogAnimation : CESActionTask
{
	public CharacterAnimBase           m_otherPlayerDialog;
	public bool						   m_waitForClipCompletion = false;
	public string					   m_animCompletionStateName;
	public int                         m_animCompletionStateIdx = 0;
	public int						   m_dialogAnimIdx = 0;
	public AnimationClip			   m_facialAnimation = null;
	public float					   m_facialAnimationCrossFade = 0.0f;

	public override ActionTaskType GetTaskType() { return ActionTaskType.PlayerDialogAnimation; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_player_dialog_anim.png"; } //Return path from ActionTask to Icon in assets folder

	CharacterAnimBase m_theSubject;

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.PlayerDialogAnimation);
	}

	public override void Init(CES2Action parent)
	{
		base.Init(parent);

		//Get the specifically targeted player
		if (m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherPlayerDialog;
		}
		else
		{		
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			
			if (player)
			{
				m_theSubject = player.GetComponent<CharacterAnimBase>();
			}
		}

		//Subscribe to the event
		if (m_theSubject)
		{
            m_theSubject.AnimStateChanged += new BasicAnimation.AnimStateChangeHandler(OnAnimationStateEvent);
		}
	}

	public override void Term()
	{
		base.Term();

		if (m_theSubject)
		{
			// Removing through a new delegate instance works because C# delegates compare equal
			// when they wrap the same method on the same target.
			m_theSubject.AnimStateChanged -= new BasicAnimation.AnimStateChangeHandler(OnAnimationStateEvent);
		}
	}

	public override void DoWork()
	{
		if (m_theSubject)
		{
			//Set the dialog index and flag it
            m_theSubject.SetAnimInteger("CurrentDialog", m_dialogAnimIdx + 1);
            m_theSubject.SetAnimFlag("Dialog", true);
			
			// The facial clip plays only when the subject also has a legacy Animation component; a
			// positive cross-fade time blends into it, while zero or less starts it at once.
			if(m_theSubject.GetComponent<Animation>() != null)
			{
				if(m_facialAnimationCrossFade > 0.0f)
				{
					m_theSubject.GetComponent<Animation>().CrossFade(m_facialAnimation.name, m_facialAnimationCrossFade);
				}
				else
				{
					m_theSubject.GetComponent<Animation>().Play(m_facialAnimation.name);
				}
			}
			
			//If we are not waiting for completion we are done - this is for kicking off
			if (!m_waitForClipCompletion)
			{
				m_parent.ActionCompleted = true;
			}
		}
	}

    private void OnAnimationStateEvent(BasicAnimation anim, AnimStateArgs args)
    {
        // The handler stays subscribed from Init until Term, so events are ignored unless the
        // system is active, this action is activated and the event comes from this task's own
        // subject.
        if ((m_parent.IsSystemActive == true) && (m_parent.IsActivated) && (anim == m_theSubject))
		{
			if( args.m_animHash == Animator.StringToHash( m_animCompletionStateName ) && args.m_changeType == AnimStateChangeType.ExitTransition )							
			{
				m_parent.ActionCompleted = true;
			}
		}
	}

	public override void OnInterrupt()
	{
		base.OnInterrupt();

		//We need to turn off the animation
		if (m_theSubject)
		{
            m_theSubject.SetAnimFlag("ForceIdle", true);
		}
	}

	public override bool UsesProgressBar()
	{
		return m_parent.IsActivated && !m_parent.ActionCompleted && m_waitForClipCompletion;
	}
	
	public override float ProgressBarPct 
	{
		get
		{
			if( m_theSubject != null )
				return m_theSubject.CurrentStateElapsedPct;
			else
				return 0.0f;
		}
	}
}
