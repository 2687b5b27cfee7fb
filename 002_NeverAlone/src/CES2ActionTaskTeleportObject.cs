/*
 * Moves a transform to a destination transform or to a configured position, and can also copy
 * rotation. Init resolves both the subject and the destination, each either from a mapped
 * transform (type Other) or from a player object. It also stores the configured position and
 * rotation as base values for the six Position and Rotation subscriptions. DoWork refreshes those
 * subscriptions, applies position then rotation, clears motion on player subjects and completes
 * the action.
 */
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskTeleportObject : CESActionTask
{
    // SUBJECT OBJECTS
    public Transform m_otherObjectToTeleport;
    /// <summary>
    /// Other means m_teleportDestination is used; any other value looks up that player's transform
    /// in Init.
    /// </summary>
    public CESSubjectType m_teleportDestinationType;
    public Transform m_teleportDestination;

    public bool m_useTeleportRotation = false;
    /// <summary>
    /// Target used only when no destination transform resolves; subscriptions can rewrite each of
    /// its components.
    /// </summary>
    public Vector3 m_teleportPosition;
    public Vector3 m_teleportRotation;
    public bool m_useLocalPosition = false;

    private Transform m_theSubject = null;
    private Transform m_theDestination = null;

    /// <summary>
    /// Copies of the configured position and rotation taken in Init. They are passed as base values
    /// whenever subscriptions update m_teleportPosition and m_teleportRotation.
    /// </summary>
    public Vector3 m_originalDestPos;
    public Vector3 m_originalDestRot;

    public CES2ActionTaskTeleportObject()
    {
    }

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.TeleportObject;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_teleport.png";
    }

    static public string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName( CESTaskCategory.Transform ) + "/" + CES2Action.GetTaskTypeName( ActionTaskType.TeleportObject );
    }

    public override void AddReferences( CES2Object theObject, ref List< CESReferenceObject > referenceList )
    {
        // VALIDATE AND PROCURE NECESSARY SUBJECT OBJECTS
        m_otherObjectToTeleport = theObject.ValidateCESMapping< Transform >( "m_otherObjectToTeleport", m_otherObjectToTeleport ); 
        if( m_otherObjectToTeleport )
        {
            referenceList.Add( new CESReferenceObject(m_otherObjectToTeleport.gameObject, CESObjectType.Action) );
        }
        m_teleportDestination = theObject.ValidateCESMapping< Transform >( "m_teleportDestination", m_teleportDestination );
        if( m_teleportDestination )
        {
            referenceList.Add( new CESReferenceObject(m_teleportDestination.gameObject, CESObjectType.Action) );
        }
    }

    public override void MapSubscriptions()
    {
        // Each published channel writes one vector component. The handlers below ignore position
        // updates while m_teleportDestination is set, and rotation updates also need
        // m_useTeleportRotation.
        m_parent.SubscriptionPackageList.Add(  new SubscriptionPackage2( "Position X", new CES2Action.SubscriptionDelegate( UpdatePosX ) ) );
        m_parent.SubscriptionPackageList.Add(  new SubscriptionPackage2( "Position Y", new CES2Action.SubscriptionDelegate( UpdatePosY ) ) );
        m_parent.SubscriptionPackageList.Add(  new SubscriptionPackage2( "Position Z", new CES2Action.SubscriptionDelegate( UpdatePosZ ) ) );
        m_parent.SubscriptionPackageList.Add(  new SubscriptionPackage2( "Rotation X", new CES2Action.SubscriptionDelegate( UpdateRotX ) ) );
        m_parent.SubscriptionPackageList.Add(  new SubscriptionPackage2( "Rotation Y", new CES2Action.SubscriptionDelegate( UpdateRotY ) ) );
        m_parent.SubscriptionPackageList.Add(  new SubscriptionPackage2( "Rotation Z", new CES2Action.SubscriptionDelegate( UpdateRotZ ) ) );
    }
    
    public void UpdatePosX( float theValue, PublisherUpdateMethod method )
    {
        if( m_teleportDestination == null )
            m_parent.UpdateSubscriptionValue( ref m_teleportPosition.x, m_originalDestPos.x, theValue, method );
    }
    
    public void UpdatePosY( float theValue, PublisherUpdateMethod method )
    {
        if( m_teleportDestination == null )
            m_parent.UpdateSubscriptionValue( ref m_teleportPosition.y, m_originalDestPos.y, theValue, method );
    }
    
    public void UpdatePosZ( float theValue, PublisherUpdateMethod method )
    {
        if( m_teleportDestination == null )
            m_parent.UpdateSubscriptionValue( ref m_teleportPosition.z, m_originalDestPos.z, theValue, method );
    }
    
    public void UpdateRotX( float theValue, PublisherUpdateMethod method )
    {
        if( m_teleportDestination == null && m_useTeleportRotation )
            m_parent.UpdateSubscriptionValue( ref m_teleportRotation.x, m_originalDestRot.x, theValue, method );
    }
    
    public void UpdateRotY( float theValue, PublisherUpdateMethod method )
    {
        if( m_teleportDestination == null && m_useTeleportRotation )
            m_parent.UpdateSubscriptionValue( ref m_teleportRotation.y, m_originalDestRot.y, theValue, method );
    }
    
    public void UpdateRotZ( float theValue, PublisherUpdateMethod method )
    {
        if( m_teleportDestination == null && m_useTeleportRotation )
            m_parent.UpdateSubscriptionValue( ref m_teleportRotation.z, m_originalDestRot.z, theValue, method );
    }

    /// <summary>
    /// With m_useLocalPosition the same vector is written relative to the parent instead of in
    /// world space; a null subject is ignored.
    /// </summary>
    private void SetPosition( Vector3 newPos )
    {
        if( m_theSubject ) 
        {
            if( m_useLocalPosition ) {
                m_theSubject.localPosition = newPos;
            } else {
                m_theSubject.position = newPos;
            }
        }
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);

        // Get the object to be teleported
        if( m_parent.m_subjectType == CESSubjectType.Other ) 
        {
            m_theSubject = m_otherObjectToTeleport;
        }
        else
        {
            // A missing player leaves m_theSubject null, which makes DoWork return without
            // completing.
            GameObject subject = PlayerManager.GetPlayer( m_parent.m_subjectType );
            if( subject )
            {
                m_theSubject = subject.transform;
            }
        }

        // Get where the object should be teleported
        if( m_teleportDestinationType == CESSubjectType.Other ) 
        {
            m_theDestination = m_teleportDestination;
        }
        else
        {
            // If this player is missing, m_theDestination stays null and DoWork falls back to
            // m_teleportPosition.
            GameObject destination = PlayerManager.GetPlayer( m_teleportDestinationType );
            if( destination )
            {
                m_theDestination = destination.transform;
            }
        }

        // Store original parameters
        m_originalDestPos = m_teleportPosition;
        m_originalDestRot = m_teleportRotation;
    }

    public override void DoWork()
    {
        if( !m_theSubject ) 
        {
            return;
        }
        
        // Subscriptions are pulled before the target is read, so published position and rotation
        // values apply to this teleport.
        m_parent.UpdateSubscriptions();

        // A resolved destination wins. For example, a destination at (10, 0, 5) is used even if
        // m_teleportPosition holds (1, 2, 3).
        SetPosition( ( m_theDestination != null ? m_theDestination.position : m_teleportPosition ) );

        if( m_useTeleportRotation )
        {
            if( m_theDestination != null )
            {
                m_theSubject.rotation = m_theDestination.rotation;
            }
            else
            {
                // Without a destination, the configured rotation is applied as world-space Euler
                // angles in degrees.
                m_theSubject.eulerAngles = m_teleportRotation;
            }
        }

        // Only player subjects have their motion cleared. Both components are optional and are
        // checked separately.
        if( m_parent.m_subjectType != CESSubjectType.Other )
        {
            // If it's the player being teleported then stop their motion as well
            CharacterAnimBase theAnim = m_theSubject.GetComponent< CharacterAnimBase >();
            if( theAnim != null )
            {
                // Both trajectory velocity components are zeroed, and fall detection is reset
                // after the position change.
                theAnim.TrajectoryVelocityX = theAnim.TrajectoryVelocityY = 0.0f;

                theAnim.ResetFallDetection();                
            }

            // Also stop any other motion if the object has the right component
            VelocityAggregate aggregate = m_theSubject.GetComponent< VelocityAggregate >();
            if( aggregate != null )
            {
                aggregate.ClearVelocity();
            }
        }

        m_parent.ActionCompleted = true;
    }
}
