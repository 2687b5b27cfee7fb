/*
 * Shows or hides a mapped Renderer by setting its enabled flag, then completes the action. The
 * GameObject itself stays active, so its other components keep working.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskEnableRenderer : CESActionTask
{
    public Renderer m_rendererObject;
    public bool m_doEnable;
    //Internal
    private GameObject m_theSubject;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.EnableRenderer;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_render.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Miscellaneous) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.EnableRenderer);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_rendererObject = theObject.ValidateCESMapping<Renderer>("m_rendererObject", m_rendererObject);
        if (m_rendererObject)
        {
            referenceList.Add(new CESReferenceObject(m_rendererObject.gameObject, CESObjectType.Action));
        }
    }

    public override void DoWork()
    {
        // A missing or destroyed renderer leaves the action incomplete.
        if (!m_rendererObject)
        {
            return;
        }
        // Looks up the Renderer on the mapped renderer's own GameObject, not on its children.
        Renderer renderer = m_rendererObject.GetComponent<Renderer>();
        renderer.enabled = m_doEnable;
        m_parent.ActionCompleted = true;
    }
}
