/*
 * Sets a SpiritWalkerAnimController's walk speed, either at once or over m_duration seconds shaped
 * by m_curve. Init records the configured speed as the subscription baseline and creates the
 * timer. DoWork either writes the speed and completes, or starts the timer. DoUpdate then
 * refreshes subscriptions each frame and writes the speed scaled by the curve until the timer runs
 * out. A published "Walk Speed" value can replace m_walkSpeed through the parent's subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MIVIRO;

public class CES2ActionTaskSpiritWalkerSpeed : CESActionTask
{
    public SpiritWalkerAnimController m_spiritWalker;
    public float m_walkSpeed = 1f;
    public float m_duration = 0f;
    /// <summary>
    /// Sampled with the elapsed fraction of m_duration. For example, a speed of 2 with a curve
    /// value of 0.5 at the midpoint gives a walk speed of 1.
    /// </summary>
    public AnimationCurve m_curve = new AnimationCurve();

    private Timer m_timer;
    public float m_originalSpeed = 0f;
    public CES2ActionTaskSpiritWalkerSpeed()
    {
    }
    
    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.SpiritWalkerSpeed;
    }
    
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_spirit_tree_speed.png";
    }
    
    static public string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName( ActionTaskType.SpiritWalkerSpeed );
    }

    public override void AddReferences(CES2Object theObject, ref List< CESReferenceObject > referenceList)
    {
        // VALIDATE AND PROCURE NECESSARY SUBJECT OBJECTS
        m_spiritWalker = theObject.ValidateCESMapping< SpiritWalkerAnimController >( "m_spiritWalker", m_spiritWalker );     
        if( m_spiritWalker )
        {
            referenceList.Add( new CESReferenceObject(m_spiritWalker.gameObject, CESObjectType.Action) );
        }
    }

    public override void MapSubscriptions()
    {
        m_parent.SubscriptionPackageList.Add( new SubscriptionPackage2( "Walk Speed", new CES2Action.SubscriptionDelegate( UpdateSpeed ) ) );
    }

    public void UpdateSpeed( float theValue, PublisherUpdateMethod method )
    {
        // The parent rewrites m_walkSpeed from the published value according to the method, with
        // the speed captured in Init as the base value.
        m_parent.UpdateSubscriptionValue( ref m_walkSpeed, m_originalSpeed, theValue, method );
    }

    public override void Init( CES2Action parent ) 
    {
        base.Init( parent );

        m_originalSpeed = m_walkSpeed;
        m_timer = new Timer();
    }

    public override void DoWork()
    {
        if( m_spiritWalker == null )
        {
            return;
        }

        // A zero or negative duration takes the immediate branch, which writes the raw speed with
        // no curve and no subscription refresh.
        if( m_duration > 0 )
        {
            m_timer.StartTiming();
        }
        else
        {
            m_spiritWalker.m_walkSpeed = m_walkSpeed;
            m_parent.ActionCompleted = true;
        }
    }

    public override void OnInterrupt()
    {
        base.OnInterrupt();

        m_timer.StopTiming();
        m_parent.ActionCompleted = true;

    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        if( m_spiritWalker == null )
        {
            return;
        }

        if( m_timer.IsTiming() == false )
        {
            return;
        }
        
        // Completion is flagged before the write below, so the speed is still written on the frame
        // the timer ends.
        if( m_timer.IsRunElapsed( m_duration ) )
        {
            m_timer.StopTiming();
            m_parent.ActionCompleted = true;
        }

        m_parent.UpdateSubscriptions();

        m_spiritWalker.m_walkSpeed = m_walkSpeed * m_curve.Evaluate(m_timer.GetElapsedPercentage( m_duration ) );

    }

    public override bool UsesProgressBar ()
    {
        return ( m_parent.IsActivated && !m_parent.ActionCompleted ) && m_duration > 0;
    }

    /// <summary>
    /// Reports 0 until Init has created the timer.
    /// </summary>
    public override float ProgressBarPct { get { return m_timer != null ? m_timer.GetElapsedPercentage( m_duration ) : 0.0f; } }
}
