/*
 * Marks a player's CharacterAnimBase as having a fear decorator pending. Only player subjects are
 * supported, since the task has no mapped object.
 */
using System.Xml.Serialization;
using UnityEngine;

public class CES2ActionTaskFearDecoration : CESActionTask
{
    private CharacterAnimBase m_theSubject;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.FearDecoration;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_fear.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.FearDecoration);
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);

        // With no player indicated, the subject stays null and the task changes nothing.
        if (m_parent.m_subjectType != CESSubjectType.No_Player_Indicated)
        {
            GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
            if (player)
            {
                m_theSubject = player.GetComponent<CharacterAnimBase>() as CharacterAnimBase;
            }
        }
    }

    public override void DoWork()
    {
        if (m_theSubject != null)
        {
            m_theSubject.FearDecoratorPending = true;
        }
        // The action completes whether or not a subject was found.
        m_parent.ActionCompleted = true;
    }
}
