/*
 * Changes Unity's global Time.timeScale for m_timeScaleDuration seconds, with optional
 * curve-driven intro and outro blends. DoWork records the current scale and starts the main timer.
 * DoUpdate then handles one phase per frame (end, intro blend, outro start or outro blend), using
 * a second timer for the blends. It puts back the recorded scale at the end or on interrupt.
 */
using UnityEngine;

public class CES2ActionTaskTimeScale : CESActionTask
{
    // DATA
    public float m_timeScaleValue = 1.0f;
    public float m_timeScaleDuration = 1.0f;
    public float m_timeScaleIntroDuration = 0.0f;
    public float m_timeScaleOutroDuration = 0.0f;
    public AnimationCurve m_timeScaleIntroCurve;
    public AnimationCurve m_timeScaleOutroCurve;

    private TimerReal m_mainTimer;
    private TimerReal m_transTimer;
    private float m_initialValue;
    /// <summary>
    /// Tells whether the shared transition timer is timing the intro or the outro.
    /// </summary>
    bool m_intro = true;
    
    public CES2ActionTaskTimeScale()
    {

    }
    
    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.TimeScale;
    }
    
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_timescale.png";
    }
    
    static public string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName( CESTaskCategory.Effects ) + "/" + CES2Action.GetTaskTypeName( ActionTaskType.TimeScale );
    }

    public override void Init( CES2Action parent )
    {
        base.Init( parent );

        m_mainTimer = new TimerReal();
        m_transTimer = new TimerReal();
    }

    public override void DoWork()
    {
        // Recorded so that the end of the effect, or an interrupt, can put back the scale that was
        // active before.
        m_initialValue = Time.timeScale;
        m_mainTimer.StartTiming();

        if( m_timeScaleIntroDuration > 0.0f )
        {
            m_transTimer.StartTiming();
            m_intro = true;
        }
        else
        {
            Time.timeScale = m_timeScaleValue;
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        // The end check comes first, so reaching the full duration restores the initial scale even
        // while an outro blend is still running.
        if( m_mainTimer.IsRunElapsed( m_timeScaleDuration ) )
        {
            // End
            Time.timeScale = m_initialValue;
            m_mainTimer.StopTiming();
            m_parent.ActionCompleted = true;
        }
        else if( m_intro == true && m_transTimer.IsTiming() )
        {
            // Intro
            float fraction = m_transTimer.GetElapsed() / m_timeScaleIntroDuration;
            float transition = m_timeScaleIntroCurve.Evaluate(fraction);
            // Example: an initial scale of 1, a target of 0.2 and a curve value of 0.5 give
            // Lerp(1, 0.2, 0.5) = 0.6.
            Time.timeScale = Mathf.Lerp( m_initialValue, m_timeScaleValue, transition );
            
            if( m_transTimer.IsRunElapsed( m_timeScaleIntroDuration ) )
            {
                Time.timeScale = m_timeScaleValue;
                m_transTimer.StopTiming();
            }
        }
        else if( m_timeScaleOutroDuration > 0.0f && m_transTimer.IsTiming() == false && m_mainTimer.IsRunElapsed( m_timeScaleDuration - m_timeScaleOutroDuration ) )
        {
            // Transition to outro
            m_intro = false;
            // The outro starts once duration minus outro duration has passed and the intro timer
            // has stopped. For a duration of 5, an intro of 1 and an outro of 2, the intro runs
            // from 0 to 1 s and the outro from 3 s to 5 s.
            m_transTimer.StartTiming();
        }
        else if( m_intro == false && m_transTimer.IsTiming() )
        {
            // Outro
            float fraction = m_transTimer.GetElapsed() / m_timeScaleOutroDuration;
            float transition = m_timeScaleOutroCurve.Evaluate(fraction);
            // The outro blends from the target back toward the recorded scale.
            Time.timeScale = Mathf.Lerp( m_timeScaleValue, m_initialValue, transition );
                
            if( m_transTimer.IsRunElapsed( m_timeScaleOutroDuration ) )
            {
                m_transTimer.StopTiming();
            }
        }
    }

    public override void OnInterrupt()
    {
        base.OnInterrupt();

        m_mainTimer.StopTiming();
        m_transTimer.StopTiming();
        // Restores the recorded scale whichever phase was running when the interrupt came.
        Time.timeScale = m_initialValue;

        m_parent.ActionCompleted = true;
    }

    public override bool UsesProgressBar ()
    {
        return ( m_parent.IsActivated && !m_parent.ActionCompleted ) && m_timeScaleDuration > 0;
    }

    /// <summary>
    /// Reports 0 before Init has created the timers.
    /// </summary>
    public override float ProgressBarPct { get { return m_mainTimer != null ? m_mainTimer.GetElapsedPercentage( m_timeScaleDuration ) : 0.0f; } }
}
