/*
 * Drives one SpiritObject from an action. AddReferences resolves and registers the object, and
 * DoWork turns the chosen SpiritPlatActionType into a call on it, then marks the parent action
 * complete. Activate, Deactivate, AuthorizeMaterialization and Telegraph work on any SpiritObject.
 * The ledge tip, jump depression and motion commands need the object to be a SpiritPlatformBase.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskSpiritPlatform : CESActionTask
{
    // SUBJECT OBJECTS
    public SpiritObject m_spiritPlat;

    // PARAMETERS
    public SpiritPlatActionType m_spiritType;
    /// <summary>
    /// Passed to Authorize only for AuthorizeMaterialization; every other action type ignores it.
    /// </summary>
    public bool m_doAuthorization = true;
    
    public CES2ActionTaskSpiritPlatform()
    {
        
    }
    
    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.SpiritObject;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_spirit.png";
    }
    
    static public string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName( CESTaskCategory.Gameplay ) + "/" + CES2Action.GetTaskTypeName( ActionTaskType.SpiritObject );
    }

    public override void AddReferences(CES2Object theObject, ref List< CESReferenceObject > referenceList)
    {
        // VALIDATE AND PROCURE NECESSARY SUBJECT OBJECTS
        m_spiritPlat = theObject.ValidateCESMapping< SpiritObject >( "m_spiritPlat", m_spiritPlat );        
        if( m_spiritPlat )
        {
            referenceList.Add( new CESReferenceObject(m_spiritPlat.gameObject, CESObjectType.Action) );
        }
    }

    public override void DoWork()
    {
        // NO SPIRIT PLAT = NO WORK
        if( m_spiritPlat == null )
        {
            // Returning here skips the completion flag, so the parent action stays unfinished.
            return;
        }
        
        if( m_spiritType == SpiritPlatActionType.Activate )
        {
            m_spiritPlat.ActivatePlatform();
        }
        else
        if( m_spiritType == SpiritPlatActionType.Deactivate )
        {
            m_spiritPlat.DeactivatePlatform();
        }
        else
        if( m_spiritType == SpiritPlatActionType.AuthorizeMaterialization )
        {
            m_spiritPlat.Authorize(m_doAuthorization);
        }
        else
        if( m_spiritType == SpiritPlatActionType.Telegraph )
        {
            m_spiritPlat.Telegraph();
        }
        else
        if( m_spiritPlat is SpiritPlatformBase )
        {
            // Reached for every remaining action type. If the object is not a SpiritPlatformBase,
            // or the type has no case below, nothing is called but the action still completes.
            SpiritPlatformBase spiritPlat = m_spiritPlat as SpiritPlatformBase;

            switch( m_spiritType )
            {
                case SpiritPlatActionType.LedgeTipLeft:
                    spiritPlat.StartLedgeTipLeft();
                    break;
                case SpiritPlatActionType.LedgeTipRight:
                    spiritPlat.StartLedgeTipRight();
                    break;
                case SpiritPlatActionType.JumpDepression:
                    spiritPlat.StartJumpDepression();
                    break;
                case SpiritPlatActionType.StartMovingForward:
                    spiritPlat.StartForwardMotion();
                    break;
                case SpiritPlatActionType.StartMovingReverse:
                    spiritPlat.StartReverseMotion();
                    break;
                case SpiritPlatActionType.StopMoving:
                    spiritPlat.StopMotion();
                    break;
            }
        }
        // This action is completed
        m_parent.ActionCompleted = true;
    }
}
