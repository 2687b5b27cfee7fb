/*
 * Puts a character into swimming at a given water level. Init picks the subject once: the mapped
 * m_otherSwimSubject when the subject type is Other, or otherwise the player's CharacterAnimBase.
 * DoWork starts the swim transition at the y of m_waterLevel, can force the submerged swim state,
 * and then completes the action.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskSwim : CESActionTask
{
    public CharacterAnimBase m_otherSwimSubject;
    public Transform m_waterLevel;
    public bool m_startSubmerged = true;

    /// <summary>
    /// Resolved in Init rather than in DoWork, so the player lookup happens once per
    /// initialisation.
    /// </summary>
    private CharacterAnimBase m_theSubject = null;
    
    public CES2ActionTaskSwim()
    {
    }

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.Swim;
    }
    
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_swimming.png";
    }

    static public string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName( CESTaskCategory.Gameplay ) + "/" + CES2Action.GetTaskTypeName( ActionTaskType.Swim );
    }
    
    public override void AddReferences(CES2Object theObject, ref List< CESReferenceObject > referenceList)
    {
        // VALIDATE AND PROCURE NECESSARY SUBJECT OBJECTS
        m_otherSwimSubject = theObject.ValidateCESMapping< CharacterAnimBase >( "m_otherSwimSubject", m_otherSwimSubject );        
        if( m_otherSwimSubject )
        {
            referenceList.Add( new CESReferenceObject(m_otherSwimSubject.gameObject, CESObjectType.Action) );
        }
    }

    public override void Init( CES2Action parent )
    {
        base.Init( parent );

        if( m_parent.m_subjectType == CESSubjectType.Other ) 
        {
            m_theSubject = m_otherSwimSubject;
        }
        else
        {
            GameObject subject = PlayerManager.GetPlayer( m_parent.m_subjectType );
            // If no player object is found, or it lacks a CharacterAnimBase, the subject stays
            // null and DoWork does nothing.
            if( subject )
            {
                m_theSubject = subject.GetComponent< CharacterAnimBase >();
            }
        }
    }

    public override void DoWork()
    {
        // If either the subject or the water level is missing, nothing happens and the action
        // stays incomplete.
        if( m_theSubject != null && m_waterLevel != null )
        {
            m_theSubject.OnSwimTransition( true, m_waterLevel.position.y, true );   

			// A submerged start turns on reflective sliding, sets the Swim anim flag and clears
			// Tread; otherwise only the transition call runs.
			if (m_startSubmerged)
			{
				m_theSubject.CharController.UseReflectiveSliding = true;
				m_theSubject.SetAnimFlag( "Swim", true );
				m_theSubject.SetAnimFlag( "Tread", false );
			}
            m_parent.ActionCompleted = true;
        }
    }
}
