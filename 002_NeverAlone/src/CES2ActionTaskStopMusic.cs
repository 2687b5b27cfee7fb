/*
 * Asks the AudioController to stop the music with a fade of m_fadeoutDuration seconds, and marks
 * the parent action complete right after the request in the same DoWork call.
 */
using UnityEngine;

public class CES2ActionTaskStopMusic : CESActionTask
{
    public float m_fadeoutDuration = 3.0f;

    public CES2ActionTaskStopMusic()
    {
    }
    
    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.StopMusic;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_stopmusic.png";
    }
    
    static public string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName( CESTaskCategory.Audio ) + "/" + CES2Action.GetTaskTypeName( ActionTaskType.StopMusic );
    }

    public override void DoWork()
    {
        AudioController.StopMusic( m_fadeoutDuration );
        m_parent.ActionCompleted = true;
    }
}
