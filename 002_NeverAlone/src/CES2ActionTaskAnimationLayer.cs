/*
 * Overrides the weight of a named animation layer on a BasicAnimation subject. Init takes the
 * mapped m_otherAnimLayerSubject for the Other subject type, or the player's component otherwise.
 * DoWork looks the layer up by m_layerName and applies m_weight.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2ActionTaskAnimationLayer : CESActionTask 
{
	public BasicAnimation		m_otherAnimLayerSubject;
	public string				m_layerName;
	public int					m_layerIndex = 0;
	public float				m_weight		= 0.0f;

	private BasicAnimation		m_theSubject;
	
	public override ActionTaskType GetTaskType() { return ActionTaskType.AnimationLayerWeight; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_anim_mask.png"; }
	
	public static string GetCategorizedType()       
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AnimationLayerWeight);
	}

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		// Re-validates the mapped subject; only a resolved one is added to the reference list.
		this.m_otherAnimLayerSubject = theObject.ValidateCESMapping<BasicAnimation>( "m_otherAnimLayerSubject", this.m_otherAnimLayerSubject);
		if (this.m_otherAnimLayerSubject )
		{
			referenceList.Add( new CESReferenceObject( this.m_otherAnimLayerSubject.gameObject, CESObjectType.Action) );
		}		
	}

	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		
		if (m_parent.m_subjectType == CESSubjectType.Other)
		{
			this.m_theSubject = this.m_otherAnimLayerSubject;
		}
		else
		{
			GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (player)
			{
				m_theSubject = player.GetComponent<BasicAnimation>();
			}
		}
	}

	public override void DoWork()
	{
		if (m_theSubject)
		{
			// DoWork does nothing if no subject was resolved.
			int layerID = m_theSubject.GetLayerIndex(m_layerName);
			// Only indices above zero are accepted, so base layer 0 or any negative result leaves
			// the weight untouched and the action incomplete.
			if (layerID > 0)
			{
				m_theSubject.OverrideLayerWeight(layerID, m_weight);
				m_parent.ActionCompleted = true;
			}
		}
	}
}
