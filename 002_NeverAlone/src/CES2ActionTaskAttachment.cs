/*
 * Attaches an Attachment component to an AttachmentNodes subject, or detaches it, as a one-shot
 * action. Init picks the subject: the designer-assigned nodes for Other, otherwise the player's
 * component. DoWork makes the change once both objects exist and report live.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskAttachment : CESActionTask
{
	public bool m_enableAttach = true;
	public AttachmentNodes m_otherAttachNodes;
	public Attachment m_attachment;
	
	private AttachmentNodes m_theSubject;

	public override ActionTaskType GetTaskType () { return ActionTaskType.Attachment; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_attach.png"; }

	public static string GetCategorizedType () { return CES2Object.GetTaskCategoryName(CESTaskCategory.Transform) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.Attachment); }

	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_otherAttachNodes = theObject.ValidateCESMapping("m_otherAttachNodes", m_otherAttachNodes);
		if (m_otherAttachNodes)
		{
			referenceList.Add(new CESReferenceObject(m_otherAttachNodes.gameObject, CESObjectType.Action));
		}
		
		m_attachment = theObject.ValidateCESMapping("m_attachment", m_attachment);
		if (m_attachment)
		{
			referenceList.Add(new CESReferenceObject(m_attachment.gameObject, CESObjectType.Action));
		}
	}

	public override void Init (CES2Action parent)
	{
		base.Init(parent);
		
		if (m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_otherAttachNodes;
		}
		else
		{
			GameObject go = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (go)
			{
				m_theSubject = go.GetComponent<AttachmentNodes>();
			}
		}
	}

	public override void DoWork()
	{
		// If either object is missing or not live, DoWork returns before completion is flagged, so
		// the action stays incomplete. Detach only uses m_attachment, but the subject is still
		// checked.
		if (!m_theSubject || !m_attachment)
		{
			return;
		}
		
		if (!m_theSubject.IsLive() || !m_attachment.IsLive())
		{
			return;
		}

		if (m_enableAttach)
		{
			m_attachment.Attach(m_theSubject);
		}
		else
		{
			m_attachment.Detach();
		}

		// Completion is set only after an attach or detach call has been made.
		m_parent.ActionCompleted = true;
	}

}
