/*
 * Attaches an object to the companion's attack bone with a set local offset and rotation. When
 * m_companionCarry is false, it instead moves the object under the gamestate manager's dynamic
 * objects container. The companion is looked up in Init and looked up again in DoWork if it was
 * missing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Companion Carry task.
/// </summary>
public class CES2ActionTaskCompanionCarry : CESActionTask
{
	public GameObject						m_companionCarryObject;
	public Vector3							m_companionCarryOffset;
	public Vector3							m_companionCarryRotation;
	public bool								m_companionCarry = true;

	private CompanionAI						m_theCompanion;
	
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.CompanionCarry;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_fox_carry.png";
	}
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.AI) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.CompanionCarry);
	}
	
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_companionCarryObject = theObject.ValidateCESMapping("m_companionCarryObject", m_companionCarryObject);
		if (m_companionCarryObject)
			referenceList.Add(new CESReferenceObject(m_companionCarryObject, CESObjectType.Action));
	}

	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		
		GameObject m_companionObject = PlayerManager.GetPlayer(ActorType.Companion);
		
		if(m_companionObject)
		{
			m_theCompanion = m_companionObject.GetComponent<CompanionAI>();
		}
	}

	public override void DoWork()
	{
		// Returns without completing when there is no gamestate manager or no carry object.
		if(!GameObjectSingleton<GamestateManager>.HasInstance() || m_companionCarryObject == null)
		{
			return;
		}
		
		if(m_theCompanion == null)
		{
			// Retries the lookup in case the companion did not exist when the action was set up.
			// This also re-runs base.Init.
			Init(m_parent);
		}
		if(m_theCompanion == null || m_theCompanion.m_attackBone == null)
		{
			return;
		}
	
			
		if(m_companionCarry)
		{
			m_companionCarryObject.transform.parent = m_theCompanion.m_attackBone;
			m_companionCarryObject.transform.localPosition = m_companionCarryOffset;
			m_companionCarryObject.transform.localEulerAngles = m_companionCarryRotation;
		}
		else
		{
			// Only the parent changes. Setting transform.parent keeps the world position, so the
			// object is released where it is.
			m_companionCarryObject.transform.parent = GameObjectSingleton<GamestateManager>.Instance.DynamicObjectsContainer.transform;
		}
		
		m_parent.ActionCompleted = true;
	}
}
