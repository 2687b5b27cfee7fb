/*
 * Enables or disables a script component, chosen by type name, on a mapped transform or on a
 * player. Init resolves the target transform. DoWork searches that transform's MonoBehaviours for
 * the name and sets the enabled flag.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskEnableComponent : CESActionTask
{
    public Transform m_otherComponentObject;
    /// <summary>
    /// Compared with Type.ToString(), which returns the full type name including any namespace.
    /// </summary>
    public string m_componentName;
    public int m_componentIdx = 0;
    public bool m_enableComponent;

    private Transform m_theSubject;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.EnableComponent;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_component.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Miscellaneous) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.EnableComponent);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_otherComponentObject = theObject.ValidateCESMapping<Transform>("m_otherComponentObject", m_otherComponentObject);
        if (m_otherComponentObject)
        {
            referenceList.Add(new CESReferenceObject(m_otherComponentObject.gameObject, CESObjectType.Action));
        }
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);

        // With no player indicated the mapped transform is used. Otherwise the player's transform
        // is used if PlayerManager returns a player, and the target stays null if it does not.
        if (m_parent.m_subjectType == CESSubjectType.No_Player_Indicated)
        {
            m_theSubject = m_otherComponentObject;
        }
        else
        {
            GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
            if (player)
            {
                m_theSubject = player.transform;
            }
        }
    }

    public override void DoWork()
    {
        if (m_theSubject == null)
        {
            return;
        }

        // Only components on the target GameObject itself are searched, not those on its children.
        MonoBehaviour[] components = m_theSubject.GetComponents<MonoBehaviour>();
        foreach (MonoBehaviour component in components)
        {
            // The first match is set and ends the search; if no component matches, the action
            // stays incomplete.
            if (m_componentName == component.GetType().ToString())
            {
                component.enabled = m_enableComponent;
                m_parent.ActionCompleted = true;
                break;
            }
        }
    }
}
