using UnityEngine;

public class ActivateBehavior : PositionedInteractiveBehavior
{
    public delegate void ActivationHandler(ActivateBehavior activator, InteractionArgs args);


    private Timer m_behaviorTimer;

    private float m_animDuration;

    public ActivationHandler ObjectActivated;

	protected override void Awake()
	{
		base.Awake();

        m_behaviorTimer = new Timer();
	}
    protected override void Update()
    {
        base.Update();

        // An explicit duration from the trigger takes precedence; zero or less falls back to the
        // length of the current animation.
        float timerLength = 0.0f;
        if (m_animDuration > 0.0f)
        {
            timerLength = m_animDuration;
        }
        else
        {
            timerLength = m_animCtrl.CurrentAnimationDuration;
        }

        //if an action has a movement lerp time AND an animation duration, we have to make sure both are over before we end
        float endTime = Mathf.Max(m_locationLerpTime, timerLength);

        // Triggers that stay active while interacting end only on a stop request, never by time;
        // the others end once both the movement lerp and the animation time have passed.
        if (!m_interactiveTrigger.m_activeWhileInteracting && m_behaviorTimer.IsRunElapsed(endTime))
        {
            m_behaviorTimer.StopTiming();
            End();
        }
        else if (m_interactiveTrigger.m_activeWhileInteracting && m_animCtrl.InputProxy.IsInteractStopRequested(true))
        {
            End();
        }
    }

    public override bool Begin(GameObject obj, InteractionTrigger trigger)
    {
        if (!base.Begin(obj, trigger))
        {
            return false;
        }
        // Read before the timer starts, so Update measures against this trigger's duration.
        m_animDuration = trigger.m_interactionDuration;

        m_behaviorTimer.StartTiming();

        // Send an event saying this object was activated
        // if something is listening.
        if (this.ObjectActivated != null)
        {
            // Listeners are raised only after the base Begin has accepted the interaction.
            this.ObjectActivated(this, new InteractionArgs(m_interactiveObject, true));
        }

        return true;
    }

    public override void End()
    {
        base.End();
        // The base End runs first, then the actor's interaction state is cleared.
        EndInteraction();
    }
}
