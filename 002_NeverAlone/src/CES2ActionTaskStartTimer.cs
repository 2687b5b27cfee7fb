/*
 * Runs a named timer on the parent's system. DoWork starts it, and DoUpdate stops it and completes
 * the action once m_timerLifespan has elapsed. An interrupt stops it early and also completes the
 * action.
 */
using UnityEngine;

public class CES2ActionTaskStartTimer : CESActionTask
{
    // DATA
    public string m_timerName;
    public int m_timerIdx = 0;
    public float m_timerLifespan;

    public CES2ActionTaskStartTimer() 
    {
    }

    public override ActionTaskType GetTaskType() 
    {
        return ActionTaskType.StartTimer;
    }

    public override string GetTaskIconPath() 
    {
        return "Assets/Gizmos/CES/ces_action_stopwatch.png";
    }

    static public string GetCategorizedType() 
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Miscellaneous) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.StartTimer);
    }
    
    public override void DoWork() 
    {
        m_parent.System.StartTimer( m_timerName );
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        // A lifespan of zero or less turns off the automatic stop, leaving the timer running until
        // OnInterrupt.
        if( m_timerLifespan > 0.0f && m_parent.System.IsTimerElapsed( m_timerName, m_timerLifespan ) )
        {
            m_parent.System.StopTimer( m_timerName );
            m_parent.ActionCompleted = true;
        }
    }

    public override void OnInterrupt()
    {
        m_parent.System.StopTimer( m_timerName );
        m_parent.ActionCompleted = true;
    }
}
