/*
 * Moves a boat along world X from paddle strokes, shaping the push with an inertia curve and the
 * slowdown with a drag curve, and stops it when the bow or stern detector reports an obstruction.
 * Update runs in a fixed order: end the impact-animation throttle, move the boat, sink a child
 * transform by the carried weight, then pass the surface-current strength to the animator.
 * Passengers are tracked through global BoatEntry and BoatExit events so that rapids enter and
 * exit calls can flag their animations. The remaining queries either defer to the boat trigger or
 * cast rays from the mount points to decide whether a character may leave the boat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Boat : MonoBehaviour 
{
    public const string PARAM_IMPACT_BOW = "ImpactBow";
    public const string PARAM_IMPACT_STERN = "ImpactStern";
    public const string PARAM_STRENGTH = "CurrentStrength";

    [SerializeField]
    private BoatTrigger m_boatTrigger;

    [SerializeField]
    private BasicAnimation m_animation;

    [SerializeField]
    private Transform m_companionLocator;

    [SerializeField]
    private BoatCollisionTrigger m_collisionDetectorBow;

    [SerializeField]
    private BoatCollisionTrigger m_collisionDetectorStern;

    [SerializeField]
    private Transform m_weightResponder;

    [SerializeField]
    private Transform m_mountPointBow;

    [SerializeField]
    private Transform m_mountPointCenterFore;

    [SerializeField]
    private Transform m_mountPointCenterBack;

    [SerializeField]
    private Transform m_mountPointStern;

    [SerializeField]
    private Transform m_jumpDownwardsRef;

    [SerializeField]
    private float m_maxSpeed = 3.0f;
    
    [SerializeField]
    private float m_minSpeed = 0.075f;

    [SerializeField]
    private float m_strokeForce = 6.0f;

    [SerializeField]
    private float m_backstrokeForce = 5.0f;

    [SerializeField]
    private float m_dragForce = 0.035f;

    [SerializeField]
    private AnimationCurve m_dragCurve = new AnimationCurve();

    [SerializeField]
    private AnimationCurve m_inertiaCurve = new AnimationCurve();

    [SerializeField]
    private float m_impactAnimRestriction = 2.0f;

    [SerializeField]
    private float m_unitWeightDisplacement = 0.1f;

    [SerializeField]
    private float m_maxWeight = 5.0f;

    [SerializeField]
    private float m_displacementSpeed = 3.0f;

    [SerializeField]
    private float m_jumpUpwardsCheck = 1.0f;

    [SerializeField]
    private float m_jumpOutwardsCheck = 2.0f;

    [SerializeField]
    private float m_jumpDownwardsCheck = 2.0f;

    /// <summary>
    /// Signed speed in units per second along world X. Positive values are the ones the bow
    /// obstruction blocks, and AddRowingForce keeps the value within plus or minus m_maxSpeed.
    /// </summary>
    private float m_accumulatedVelocity = 0.0f;
    
    /// <summary>
    /// Becomes true once speed has exceeded m_minSpeed. After that, dropping back under m_minSpeed
    /// snaps the boat to a stop instead of letting it creep.
    /// </summary>
    private bool m_overcomeInertia = false;

    private BoatSurfaceCurrentResponder m_currentResponder;

    private List<CharacterAnimBase> m_passengers;

    private bool m_isCollidingBow = false;
    private bool m_isCollidingStern = false;

    /// <summary>
    /// Throttles impact animations. While it runs, further bow or stern hits still update the
    /// collision flags but do not retrigger an animation.
    /// </summary>
    private Timer m_impactTimer;

    /// <summary>
    /// Raw running total of AddWeight minus RemoveWeight, with no clamping. Only UpdateWeight
    /// clamps it, to the range 0 to m_maxWeight.
    /// </summary>
    private float m_currentWeight = 0.0f;
    private float m_currentDisplacement = 0.0f;

    void Start() 
    {
        // Read every frame by SetIdleAmount, so this component must be on the same object.
        m_currentResponder = GetComponent<BoatSurfaceCurrentResponder>();

        m_passengers = new List<CharacterAnimBase>();

        if( m_collisionDetectorBow != null )
            m_collisionDetectorBow.TriggerChanged += BowCollisionDetected;

        if( m_collisionDetectorStern != null )
            m_collisionDetectorStern.TriggerChanged += SternCollisionDetected;

        m_impactTimer = new Timer();

        // add events for passenger management
        GameEventManager.Instance.Subscribe( OnBoatEntered, GameEvent.BoatEntry );
        GameEventManager.Instance.Subscribe( OnBoatExited, GameEvent.BoatExit );
    }

    void OnDestroy()
    {
        if( m_collisionDetectorBow != null )
            m_collisionDetectorBow.TriggerChanged -= BowCollisionDetected;

        if( m_collisionDetectorStern != null )
            m_collisionDetectorStern.TriggerChanged -= SternCollisionDetected;

        GameEventManager.Instance.Unsubscribe( OnBoatEntered, GameEvent.BoatEntry );
        GameEventManager.Instance.Unsubscribe( OnBoatExited, GameEvent.BoatExit );
    }

    /// <summary>
    /// Runs on both enter and exit, and the sender check ignores events from any other trigger.
    /// m_isCollidingBow follows the latest event, so it stays true from an enter until the matching
    /// exit.
    /// </summary>
    private void BowCollisionDetected( TriggerBase theTrigger, TriggerArgs args )
    {
        if( theTrigger != m_collisionDetectorBow )
            return;

        m_isCollidingBow = args.m_entering;

        // Only an entering hit can start an animation, and only when the timer is idle. Bow and
        // stern share one timer, so a hit at either end suppresses the other end's animation for
        // m_impactAnimRestriction seconds.
        if( args.m_entering && !m_impactTimer.IsTiming() )
        {
            m_animation.SetAnimTrigger( PARAM_IMPACT_BOW );

            m_impactTimer.StartTiming();
        }
    }

    private void SternCollisionDetected( TriggerBase theTrigger, TriggerArgs args )
    {
        if( theTrigger != m_collisionDetectorStern )
            return;

        m_isCollidingStern = args.m_entering;

        if( args.m_entering && !m_impactTimer.IsTiming() )
        {
            m_animation.SetAnimTrigger( PARAM_IMPACT_STERN );

            m_impactTimer.StartTiming();
        }
    }

    /// <summary>
    /// True while the bow detector reports contact. UpdateMotion then zeroes any positive velocity.
    /// </summary>
    public bool ForwardMotionRestricted
    {
        get
        {
            return m_isCollidingBow;
        }
    }

    public bool ReverseMotionRestricted
    {
        get
        {
            return m_isCollidingStern;
        }
    }

    /// <summary>
    /// Handles every BoatEntry event raised through the manager. Any instigator carrying a
    /// CharacterAnimBase is added, and a repeated entry adds a second copy to the list.
    /// </summary>
    public void OnBoatEntered( GameEvent evt, GameObject instigator, GameEventArgs args )
    {
        var charAnim = instigator.GetComponent<CharacterAnimBase>();

        if( charAnim != null )
        {
            AddPassenger( charAnim );
        }
    }
    
    /// <summary>
    /// List.Remove drops only the first matching copy, so one exit per entry keeps the list
    /// balanced.
    /// </summary>
    public void OnBoatExited( GameEvent evt, GameObject instigator, GameEventArgs args )
    {
        var charAnim = instigator.GetComponent<CharacterAnimBase>();

        if( charAnim != null )
        {
            RemovePassenger( charAnim );
        }
    }

    void Update() 
    {
        // Stops the impact throttle after m_impactAnimRestriction seconds so the next hit can
        // animate again.
        if( m_impactTimer.IsRunElapsed( m_impactAnimRestriction ) )
            m_impactTimer.StopTiming();

        UpdateMotion();

        UpdateWeight();

        SetIdleAmount();
	}

    /// <summary>
    /// Drag is a fixed amount per Update call and is not scaled by Time.deltaTime. Position does
    /// use deltaTime.
    /// </summary>
    private void UpdateMotion()
    {
        if( AbsoluteAccumulatedVelocity > m_minSpeed )
        {
            m_overcomeInertia = true;
        }

        if( AbsoluteAccumulatedVelocity > 0.0f )
        {
            // The drag curve is sampled at speed as a fraction of the maximum. For example, a
            // velocity of -1.5 with a maximum of 3 samples at 0.5, and a curve value of 0.4
            // removes 0.4 × 0.035 = 0.014 from the magnitude this frame.
            float dragAmount = m_dragCurve.Evaluate( AbsoluteAccumulatedVelocity / m_maxSpeed ) * m_dragForce;

            m_accumulatedVelocity -= Mathf.Sign( m_accumulatedVelocity ) * dragAmount;

            // reached impediment?
            if( (ForwardMotionRestricted && m_accumulatedVelocity > 0.0f) || (ReverseMotionRestricted && m_accumulatedVelocity < 0.0f) )
            {
                // Moving into an obstruction kills all velocity and clears the inertia flag.
                // Moving away from it is still allowed.
                m_accumulatedVelocity = 0.0f;
                m_overcomeInertia = false;
            }

            // Only world X changes here, so Y and Z are left to whatever else moves the object.
            transform.position += new Vector3( (m_accumulatedVelocity * Time.deltaTime), 0.0f, 0.0f );

            // With m_minSpeed at 0.075, a boat that once went faster and then drags down to 0.07
            // stops dead here. A boat that never passed 0.075 keeps drifting under drag instead.
            if( m_overcomeInertia && AbsoluteAccumulatedVelocity < m_minSpeed )
            {
                m_accumulatedVelocity = 0.0f;
                m_overcomeInertia = false;
            }
        }
    }

    /// <summary>
    /// Sinks the weight responder along local Y. A weight of 3 at 0.1 per unit targets 0.3 down,
    /// while a weight of 7 is clamped to 5 and targets 0.5. The Lerp at m_displacementSpeed 3 with
    /// a 0.02 s frame covers 6% of the remaining gap, so the boat eases down rather than snapping.
    /// </summary>
    private void UpdateWeight()
    {
        // is weigh responder missing?
        if( m_weightResponder == null )
        {
            // ignore, nothing to translate
            return;
        }

        // clamp current weight
        float currentWeight = Mathf.Clamp( m_currentWeight, 0.0f, m_maxWeight );

        // amount to move boat down
        float realTarget = currentWeight * m_unitWeightDisplacement;

        // smoothly interpolate
        m_currentDisplacement = Mathf.Lerp( m_currentDisplacement, realTarget, m_displacementSpeed * Time.deltaTime );

        // Overwrites the whole local position, so the responder's local X and Z are always held at
        // zero.
        m_weightResponder.localPosition = new Vector3( 0.0f, -m_currentDisplacement, 0.0f );
    }

    private void AddPassenger( CharacterAnimBase passenger )
    {
        m_passengers.Add( passenger );
    }

    private void RemovePassenger( CharacterAnimBase passenger )
    {
        m_passengers.Remove( passenger );
    }

    /// <summary>
    /// Call to register a positive displacement from paddles.
    /// At most, the displacement is already clipped at max speed.
    /// </summary>
    public void AddRowingForce( bool forwardDir, bool forwardStroke, float strength )
    {
        // determine stroke force
        float forceMagnitude = forwardStroke? m_strokeForce : m_backstrokeForce;
        
        // compare with inertia curve
        float finalForce = m_inertiaCurve.Evaluate( AbsoluteAccumulatedVelocity / m_maxSpeed ) * forceMagnitude * (forwardDir? 1 : -1);

        // add accumulation
        m_accumulatedVelocity += finalForce * strength * Time.deltaTime;

        // clip max
        m_accumulatedVelocity = Mathf.Clamp( m_accumulatedVelocity, -m_maxSpeed, m_maxSpeed );
    }

    /// <summary>
    /// Call to determine the amount of accumulated velocity of the boat.
    /// You may call this to determine how much boat is "moving" without caring
    /// which direction it is moving.
    /// </summary>
    public float AbsoluteAccumulatedVelocity
    {
        get
        {
            return Mathf.Abs( m_accumulatedVelocity );
        }
    }

    /// <summary>
    /// Determine whether or not the supplied obj transform is in the soft-locked center segment.
    /// </summary>
    public bool IsInCenterSegment( Transform obj )
    {
        // Both overloads and GetCenterProximity defer entirely to m_boatTrigger, which must be
        // assigned.
        return m_boatTrigger.IsObjectInCenterSection( obj );
    }

    /// <summary>
    /// Determine whether or not the supplied obj position is in the soft-locked center segment.
    /// </summary>
    public bool IsInCenterSegment( Vector3 pos )
    {
        return m_boatTrigger.IsObjectInCenterSection( pos );
    }

    /// <summary>
    /// Response between -1 and 1, 0 being completely centered. 
    /// </summary>
    public float GetCenterProximity( Transform obj )
    {
        return m_boatTrigger.GetCenterProximity( obj );
    }

    public Transform GetClosestMountPoint( Transform obj )
    {
        // Chooses the end from the object's X only. A traversal past halfway, such as 0.7, returns
        // the bow mount, and 0.5 or less returns the stern.
        float traveledPct = m_boatTrigger.GetTraversalPercentage( obj.position.x );

        return ( traveledPct > 0.5f )? m_mountPointBow : m_mountPointStern;
    }

    public Transform GetCenterMountPoint( bool fore )
    {
        return fore? m_mountPointCenterFore : m_mountPointCenterBack;
    }

    /// <summary>
    /// The center-fore mount serves as the center reference even for objects nearer the back. A
    /// positive dot means the object's forward points less than 90 degrees away from it.
    /// </summary>
    public bool IsFacingCenter( Transform obj )
    {
        Vector3 objToCenter = m_mountPointCenterFore.position - obj.position;

        return Vector3.Dot( obj.forward, objToCenter.normalized ) > 0.0f;
    }

    /// <summary>
    /// Passes the animator the current speed divided by the third configured surface speed. For
    /// example, a current of 1.5 against an entry of 3 gives 0.5, and the value passes 1 when the
    /// current is faster than that entry.
    /// </summary>
    private void SetIdleAmount()
    {
        // calculate percentage strength
        float strength = m_currentResponder.CurrentSpeed / GamestateManager.Instance.m_waterSurfaceSpeeds[2];

        if( m_animation != null )
        {
            m_animation.SetAnimFloat( PARAM_STRENGTH, strength );
        }
    }

    /// <summary>
    /// Flags only the passengers in the list at the time of the call, so a character that boards
    /// later is not flagged until the next call.
    /// </summary>
    public void OnRapidsEnterDetected()
    {
        int count = m_passengers.Count;

        for( int i = 0; i < count; i++ )
        {
            m_passengers[i].SetAnimFlag( "Rapids", true );
        }
    }

    public void OnRapidsExitDetected()
    {
        int count = m_passengers.Count;
        
        for( int i = 0; i < count; i++ )
        {
            m_passengers[i].SetAnimFlag( "Rapids", false );
        }
    }

    /// <summary>
    /// Returns 0 when no locator is assigned.
    /// </summary>
    public float CompanionLocationZ
    {
        get
        {
            if( m_companionLocator == null )
                return 0.0f;

            return m_companionLocator.position.z;
        }
    }

    /// <summary>
    /// No clamping happens here, so RemoveWeight can take the total below zero. UpdateWeight treats
    /// a negative total as zero displacement.
    /// </summary>
    public void AddWeight( float amount )
    {
        m_currentWeight += amount;
    }

    public void RemoveWeight( float amount )
    {
        m_currentWeight -= amount;
    }

    public float Weight
    {
        get
        {
            return m_currentWeight;
        }
    }

    public void ParentToBoat( Transform obj )
    {
        if( m_boatTrigger == null )
            return;

        // Parents the object to the transform exposed by the boat trigger, and does nothing when
        // no trigger is assigned.
        obj.parent = m_boatTrigger.TheParent;
    }

    /// <summary>
    /// Decides whether a character leaving over the nearer end lands in water. First, a horizontal
    /// ray from the mount point raised by m_jumpUpwardsCheck, pointing right at the bow or left at
    /// the stern, must hit nothing within m_jumpOutwardsCheck. Then a ray cast straight down from
    /// the far end of that ray, twice the upward offset long, is examined.
    /// </summary>
    public bool ShouldDiveOutFromBoat( Transform obj )
    {
        Transform mountPiont = GetClosestMountPoint( obj );

        Vector3 direction = ( mountPiont == m_mountPointBow )? Vector3.right : Vector3.left;

        // not jumpable if close to edge
        Vector3 upperBodyPos = mountPiont.position + (Vector3.up * m_jumpUpwardsCheck);

        if( Physics.Raycast( upperBodyPos, direction, m_jumpOutwardsCheck, PhysicsUtils.IgnoreTriggersMask ) )
        {
            // hit too low
            return false;
        }

        // parachute raycast to ground
        RaycastHit[] hits = Physics.RaycastAll( upperBodyPos + (direction * m_jumpOutwardsCheck), Vector3.down, m_jumpUpwardsCheck * 2 );

        // our hits are unsorted, so do manual first trigger lookup (don't count surface current triggers)
        PhysicsUtils.RaycastHitDistanceComparer comparer = new PhysicsUtils.RaycastHitDistanceComparer();

        // RaycastAll returns hits in no particular order, so they are sorted by distance to find
        // the nearest relevant one.
        Array.Sort( hits, comparer );

        for( int i = 0; i < hits.Length; i++ )
        {
            // Ledge, surface-current and boat-influence colliders are skipped, and the first other
            // hit decides the result: a SwimTrigger gives true, anything else gives false. No
            // qualifying hit also gives false.
            LedgeTrigger ledge = hits[i].transform.GetComponent<LedgeTrigger>();

            if( ledge != null )
                continue;
            
            // trigger is SurfaceCurrentTrigger, ignore
            SurfaceCurrentTrigger currenT = hits[i].transform.GetComponent<SurfaceCurrentTrigger>();

            if( currenT != null )
            {
                // ignore trigger
                continue;
            }

            // trigger is BoatInfluenceTrigger, ignore
            BoatInfluenceTrigger influenceT = hits[i].transform.GetComponent<BoatInfluenceTrigger>();

            if( influenceT != null )
            {
                // ignore trigger
                continue;
            }

            // trigger is SwimTrigger
            SwimTrigger swimT = hits[i].transform.GetComponent<SwimTrigger>();

            if( swimT != null )
            {
                // reached valid trigger, is a swim trigger
                return true;
            }

            // reached valid trigger, is not a swim trigger
            return false;
        }

        // never reached valid trigger, not a swim trigger
        return false;
    }

    /// <summary>
    /// Casts down from the object's X and Z at the height of m_jumpDownwardsRef, ignoring
    /// characters. Any hit within m_jumpDownwardsCheck means something is underneath, and the dive
    /// is refused.
    /// </summary>
    public bool CanDiveDownFromBoat( Transform obj )
    {
        Vector3 checkDownOrigin = obj.position;

        checkDownOrigin.y = m_jumpDownwardsRef.position.y;

        if( Physics.Raycast( checkDownOrigin, Vector3.down, m_jumpDownwardsCheck, PhysicsUtils.IgnoreCharactersMask ) )
        {
            return false;
        }

        return true;
    }
}
