/*
 * Allows or prohibits idle fidgets on a character. Init picks the subject: the mapped
 * m_otherFidgetObject for the Other subject type, or the player's CharacterAnimBase otherwise.
 * DoWork then sets the subject's flag and completes the action.
 */
using UnityEngine;

using System.Collections.Generic;


public class CES2ActionTaskAllowFidgets : CESActionTask 
{
		public CharacterAnimBase	m_otherFidgetObject;
		public bool				m_allowFidgets = false;
	
		private CharacterAnimBase	m_theSubject = null;
	
		public override ActionTaskType GetTaskType() { return ActionTaskType.AllowFidgets; }
		public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_fidget.png"; }
	
		public static string GetCategorizedType()
		{
				return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.AllowFidgets);
		}

		public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
		{
				// Re-validates the mapped object and lists its GameObject as a reference only when
				// it resolves.
				this.m_otherFidgetObject = theObject.ValidateCESMapping<CharacterAnimBase>("m_otherFidgetObject", this.m_otherFidgetObject);
				if (this.m_otherFidgetObject)
				{
						referenceList.Add( new CESReferenceObject( this.m_otherFidgetObject.gameObject, CESObjectType.Action) );
				}		
		}
	
		public override void Init(CES2Action parent)
		{
				base.Init(parent);
				// If the mapped object is unset, the subject stays null and DoWork leaves the
				// action incomplete.
				if (m_parent.m_subjectType == CESSubjectType.Other)
				{
						this.m_theSubject = m_otherFidgetObject;
				}
				else
				{
						GameObject player = PlayerManager.GetPlayer(m_parent.m_subjectType);
						if (player)
						{
								this.m_theSubject = player.GetComponent<CharacterAnimBase>();
						}
				}
		}
	
		public override void DoWork()
		{
				if (this.m_theSubject != null)
				{
						// The field is a prohibition, so the flag is inverted: allowing fidgets
						// clears ProhibitFidget.
						this.m_theSubject.ProhibitFidget = !this.m_allowFidgets;
						this.m_parent.ActionCompleted = true;
				}
		}
}
