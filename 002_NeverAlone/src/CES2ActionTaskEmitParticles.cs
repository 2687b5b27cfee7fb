/*
 * Emits a fixed number of particles once from a mapped particle system, and completes the action
 * in the same call.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskEmitParticles : CESActionTask
{
    public ParticleSystem m_particleSys;
    /// <summary>
    /// Passed to Emit as the particle count; the default emits one particle.
    /// </summary>
    public int m_pfxCount = 1;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.EmitParticles;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_particle.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Effects) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.EmitParticles);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_particleSys = theObject.ValidateCESMapping<ParticleSystem>("m_particleSys", m_particleSys);
        if (m_particleSys)
        {
            referenceList.Add(new CESReferenceObject(m_particleSys.gameObject, CESObjectType.Action));
        }
    }

    public override void DoWork()
    {
        if (m_parent != null && m_particleSys != null)
        {
            m_particleSys.Emit(m_pfxCount);
        }
        // The action completes even when no particle system is mapped, so a missing reference does
        // not keep the action waiting.
        m_parent.ActionCompleted = true;
    }
}
