/*
 * An action task that writes a relative jump speed into a JumpTrigger or, failing that, a
 * LedgeTrigger, and then completes at once. The speed can be driven by a Speed subscription whose
 * base is the value captured in Init.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2ActionTaskJumpSpeed : CESActionTask
{
    public float m_jumpSpeeed = 1.0f;
    public JumpTrigger m_jumpTrigger;
    public LedgeTrigger m_ledgeTrigger;
	/// <summary>
	/// Copy of m_jumpSpeeed taken in Init, used as the base for the Speed subscription.
	/// </summary>
	private float m_originalJumpSpeeed;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.AdjustJumpSpeed;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_jump_speed.png";
    }

    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AdjustJumpSpeed);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_jumpTrigger = theObject.ValidateCESMapping<JumpTrigger>("m_jumpTrigger", m_jumpTrigger);
        if (m_jumpTrigger)
            referenceList.Add(new CESReferenceObject(m_jumpTrigger.gameObject, CESObjectType.Action));
        
        m_ledgeTrigger = theObject.ValidateCESMapping<LedgeTrigger>("m_ledgeTrigger", m_ledgeTrigger);
        if (m_ledgeTrigger)
            referenceList.Add(new CESReferenceObject(m_ledgeTrigger.gameObject, CESObjectType.Action));
    }

    public override void MapSubscriptions()
    {
        m_parent.SubscriptionPackageList.Add( new SubscriptionPackage2("Speed", UpdateSpeed));
    }

    public void UpdateSpeed(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_jumpSpeeed, m_originalJumpSpeeed, theValue, method); 
    }
    public override void Init(CES2Action parent)
    {
        base.Init(parent);
        m_originalJumpSpeeed = m_jumpSpeeed;
  
    }
    public override void DoWork()
    {
        // With neither trigger assigned, the task returns without marking the action complete.
        if (m_jumpTrigger == null && m_ledgeTrigger == null)
            return;

        m_parent.UpdateSubscriptions();

        // Only one trigger is written. When both are assigned, the JumpTrigger takes the speed and
        // the LedgeTrigger keeps its current value.
        if (m_jumpTrigger != null)
            m_jumpTrigger.m_relativeSpeed = m_jumpSpeeed;
        else if (m_ledgeTrigger != null) 
            m_ledgeTrigger.m_relativeJumpSpeed = m_jumpSpeeed;

        m_parent.ActionCompleted = true;
    }
}
