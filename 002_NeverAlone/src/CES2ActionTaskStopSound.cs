/*
 * Stops the audio item named by m_audioItemId through the AudioController and completes the parent
 * action in the same DoWork call. No references are gathered and no per-frame work is done.
 */
using UnityEngine;

public class CES2ActionTaskStopSound : CESActionTask
{
    public string m_audioItemId;

    public CES2ActionTaskStopSound()
    {
    }
    
    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.StopSound;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_stopsound.png";
    }
    
    static public string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName( CESTaskCategory.Audio ) + "/" + CES2Action.GetTaskTypeName( ActionTaskType.StopSound );
    }

    public override void DoWork()
    {
        AudioController.Stop( m_audioItemId );
        m_parent.ActionCompleted = true;
    }
}
