/*
 * A character animation task that, when run, sets wind-drift flags on a chosen character and
 * finishes at once. AddReferences passes the other-subject field through ValidateCESMapping and
 * lists that subject as a reference. Init picks the subject from the parent's subject type: either
 * that other subject or the player's CharacterAnimBase. DoWork then writes the flags. Init must
 * run before DoWork, since DoWork uses the subject Init picks.
 */
using UnityEngine;
using System.Collections.Generic;

// -------------------------------------------------------
// A Wind Drift Task for characters
// -------------------------------------------------------
public class CES2ActionTaskWindDrift : CESActionTask
{
	/// <summary>
	/// Used only when the parent's subject type is Other.
	/// </summary>
	public CharacterAnimBase m_otherWindDriftSubject = null;
	
	public bool m_allowWindDrift;
	public bool m_allowFullMotion = false;
	
	private CharacterAnimBase m_theSubject = null;

	// ---------------------------------------------------
	public CES2ActionTaskWindDrift( ) { }
	
	// ---------------------------------------------------
	public override ActionTaskType GetTaskType() { return ActionTaskType.WindDrift; }
	
	// ----------------------------------------------------
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_wind_drift.png"; }
	
    // -------------------------------------------------------
    static public string GetCategorizedType() { return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/"+ CES2Action.GetTaskTypeName(ActionTaskType.WindDrift); }

	
	// -------------------------------------------------------
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		// The field takes whatever ValidateCESMapping returns before the reference is added.
		m_otherWindDriftSubject = theObject.ValidateCESMapping<CharacterAnimBase>("m_otherWindDriftSubject", m_otherWindDriftSubject);
		
		// ----------------------
		if (m_otherWindDriftSubject)
		{ referenceList.Add(new CESReferenceObject(m_otherWindDriftSubject.gameObject, CESObjectType.Action)); }
	}
	
	// -------------------------------------------------------
	public override void Init(CES2Action parent)
	{
        base.Init(parent);
		
		// --------------------
		// get the character anim given the subject type
		if (m_parent.m_subjectType == CESSubjectType.Other)
			m_theSubject = m_otherWindDriftSubject;
		// --------------------
		else
		{
			GameObject playerObject = PlayerManager.GetPlayer(m_parent.m_subjectType);
			if (playerObject != null)
				m_theSubject = playerObject.GetComponent<CharacterAnimBase>();
		}
	}
	
	// ---------------------------------------------------
	public override void DoWork()
	{
        // With no subject, nothing is set and the action is never marked completed.
        if (m_theSubject == null) { return; }
		
		// ---------------------------------
		m_theSubject.AllowWindDrift = m_allowWindDrift;
		// Slow motion is chosen only when drift and full motion are both off.
		m_theSubject.SlowWindMotionAnimation = !m_allowWindDrift && !m_allowFullMotion;
		
		// ---------------------------------
		m_parent.ActionCompleted = true;
	}
	
}
