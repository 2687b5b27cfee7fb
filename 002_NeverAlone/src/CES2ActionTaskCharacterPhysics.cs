/*
 * Sets whether an actor controller is dynamic. Init picks the subject: the assigned
 * ActorController when the parent's subject type is Other, otherwise the one on the matching
 * player. DoWork copies m_charPhysicsDynamic into its IsDynamic flag.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Character Physics task.
/// </summary>
public class CES2ActionTaskCharacterPhysics : CESActionTask
{
	public ActorController					m_otherCharPhysicsSubject;
    /// <summary>
    /// Written to IsDynamic as it stands; false by default.
    /// </summary>
    public bool								m_charPhysicsDynamic = false;
	
	private ActorController					m_theSubject;

	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.CharacterPhysics;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_charctrl_phys.png";
	}
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Physics) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.CharacterPhysics);
	}
			
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_otherCharPhysicsSubject = theObject.ValidateCESMapping<ActorController>("m_otherCharPhysicsSubject", m_otherCharPhysicsSubject);
		if (m_otherCharPhysicsSubject != null)
			referenceList.Add(new CESReferenceObject(m_otherCharPhysicsSubject.gameObject, CESObjectType.Action));
	}
			
	/// <summary>
	/// The subject found here is kept and used by every later DoWork call.
	/// </summary>
	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		
		if(m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherCharPhysicsSubject;
		}
		else
		{
			GameObject subjectObject = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if(subjectObject)
			{
				m_theSubject = subjectObject.GetComponent<ActorController>();			
			}
		}
	}
	
	public override void DoWork()
	{
		// A missing subject leaves the action incomplete, and the lookup is not retried here.
		if(m_theSubject != null)
		{
			m_theSubject.IsDynamic = m_charPhysicsDynamic;			
			m_parent.ActionCompleted = true;
		}
	}
}
