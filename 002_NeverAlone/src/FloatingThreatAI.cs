/*
 * Drives a floating hazard through a state machine that Start registers: Patterned threats begin
 * in Idle and the others begin in Patrol. Each frame, Update checks for targets within
 * m_attackRange of the capture and attack points and hands the first hit to the subclass's
 * DoAttack. The state objects call back into this class: Patrol moves the threat along the spline,
 * and Aggressive threats also look for targets within detection distance to chase. A chase records
 * where it began as m_retreatPoint. Straying beyond m_retreatRange from that point forces Retreat,
 * which starts a cooldown that blocks both scans, then steers back and resumes Patrol on arrival.
 */
using UnityEngine;
using System.Collections.Generic;


public enum FloatingThreatBehaviorType
{
    Patterned = 0,
    Passive,
    Aggressive,
}

public abstract class FloatingThreatAI : NonPlayerAI
{
    /// <summary>
    /// Decides the start state and which per-frame work the states do: Passive and Aggressive
    /// threats patrol, and only Aggressive ones scan for pursuit, chase and retreat.
    /// </summary>
    public FloatingThreatBehaviorType m_behaviorType = FloatingThreatBehaviorType.Patterned;

    /// <summary>
    /// Attack and capture points share m_attackRange as their hit radius, and InspectTarget tests
    /// capture points first.
    /// </summary>
    public List<Transform> m_attackPoints = new List<Transform>(); 
    public List<Transform> m_capturePoints = new List<Transform>();

    public float                m_attackRange = 0.5f;

    /// <summary>
    /// How long the patterned animation holds the extended and the retracted pose before toggling;
    /// IsPatternChangeTime picks one of them.
    /// </summary>
    public float m_patternExtendTime = 5.0f;
    public float m_patternRetractTime = 5.0f;
    public float                m_patrolSpeed = 0.25f;
    public float                m_pursuitSpeed = 2.0f;
    public float                m_angularTurnSpeed = 3.0f;
    public float                m_maxRotationTwist = 15.0f;
    /// <summary>
    /// Leash radius around m_retreatPoint: pursuing past it triggers Retreat, and while retreating
    /// only targets within it can start a new chase. It is compared squared, so the default 8
    /// becomes 64.
    /// </summary>
    public float                m_retreatRange = 8.0f;
    /// <summary>
    /// Arrival distance for ReturnToPath; the default 0.5 is compared as 0.25 against the squared
    /// distance.
    /// </summary>
    public float                m_retreatDestThresh = 0.5f;
    public float                m_pursuitCooldownTime = 3.0f;
    /// <summary>
    /// UpdatePath turns the threat only when some target is within this distance of the first
    /// attack point.
    /// </summary>
    public float                m_updatePathDistanceCutoff = 50.0f;

    protected FloatingThreatAnimController m_threatAnimCtrl;

    /// <summary>
    /// m_patternTimer paces the extend/retract toggle; m_cooldownTimer starts on Retreat and makes
    /// both scan methods return early while it runs.
    /// </summary>
    protected Timer m_patternTimer;
    protected Timer m_cooldownTimer;

    /// <summary>
    /// Where the current pursuit began; set to the spawn position in Start and refreshed whenever a
    /// chase starts outside Retreat.
    /// </summary>
    protected Vector3 m_retreatPoint = Vector3.zero;
    /// <summary>
    /// Position at the last UpdatePath turn, used to derive the heading; frames where UpdatePath
    /// returns early leave it unchanged.
    /// </summary>
    protected Vector3 m_previousPos;
    /// <summary>
    /// Targetable of m_currentTarget, cached so PursueTarget can read its transform each frame.
    /// </summary>
    protected Targetable m_currentTgt;

    public bool IsExtended { get; set; }

    protected FloatingThreatAI()
    {
    }

    protected override void Start()
    {
        base.Start();

        m_threatAnimCtrl                = this.GetComponent<FloatingThreatAnimController>();
        this.IsExtended                 = false;
        m_patternTimer                  = new Timer();
        m_cooldownTimer                 = new Timer();
        // Anchors the leash at the spawn position, so the first chase and ReturnToPath have a
        // point to measure from.
        m_retreatPoint                  = this.transform.position;

        // All five states are registered before the first GotoState below.
        this.AddState(SharkAIState.Idle,     new FloatingThreatIdleAIState(SharkAIState.Idle, this.gameObject));
        this.AddState(SharkAIState.Patterned, new FloatingThreatPatternedAIState(SharkAIState.Patterned, this.gameObject));
        this.AddState(SharkAIState.Patrol,   new FloatingThreatPatrolAIState(SharkAIState.Patrol, this.gameObject));
        this.AddState(SharkAIState.Chase,    new FloatingThreatPursueAIState(SharkAIState.Chase, this.gameObject));
        this.AddState(SharkAIState.Retreat,  new FloatingThreatRetreatAIState(SharkAIState.Retreat, this.gameObject));

        // Patterned threats wait in Idle; Passive and Aggressive threats start patrolling.
        if ((m_behaviorType == FloatingThreatBehaviorType.Patterned) ||
            (m_behaviorType == FloatingThreatBehaviorType.Patterned))
        {
            this.GotoState(SharkAIState.Idle);
        }
        else
        {
            this.GotoState(SharkAIState.Patrol);
        }
    }

    protected override void Update()
    {
        base.Update();

        // The scan runs before the cooldown check, so on the frame the cooldown elapses scanning
        // is still blocked, and it resumes on the next frame.
        ScanForAttackTargets();

        // Stopping the timer once it has run m_pursuitCooldownTime makes IsTiming false, which
        // re-enables both scans.
        if(m_cooldownTimer.IsRunElapsed(m_pursuitCooldownTime))
        {
            m_cooldownTimer.StopTiming();
        }
    }

    /// <summary>
    /// The retreat point is used only by the Aggressive chase and retreat logic, so it is reported
    /// only for that type.
    /// </summary>
    public override void ReportDebugInfo(DebugInfo dbg)
    {
        base.ReportDebugInfo(dbg);

        if(FloatingThreatBehaviorType.Aggressive == m_behaviorType)
        {
            dbg.AddField("Retreat Point", m_retreatPoint, 2);
        }
    }

    /// <summary>
    /// If an override target is set, it is inspected alone. Otherwise targets are inspected in list
    /// order, stopping at the first one attacked, so at most one DoAttack happens per call.
    /// </summary>
    public void ScanForAttackTargets()
    {
        if (!this.HasValidTargets)
        {
            return;
        }

        if (m_cooldownTimer.IsTiming())
        {
            return;
        }

        if (m_overrideTarget != null)
        {
            this.InspectTarget(m_overrideTarget);
        }
        else
        {
            for (var i = 0; i < m_targetList.Count; i++)
            {
                var targetObj = m_targetList[i];

                if (this.InspectTarget(targetObj))
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Filter hook used by ScanForPersuitTargets; the base accepts every Targetable.
    /// </summary>
    protected virtual bool IsValidTarget(Targetable target)
    {
        return true;
    }

    /// <summary>
    /// Returns true only when DoAttack was called. A null object or one without a Targetable gives
    /// false, and null point entries are skipped.
    /// </summary>
    protected bool InspectTarget(GameObject targetObj) 
    {
        if (targetObj != null)
        {
            var target = targetObj.GetComponent<Targetable>();
            if (target == null)
            {
                return false;
            }

            // Capture points are checked before attack points, so a target within range of both
            // kinds is captured (flag true) rather than attacked.
            for (var captureIdx = 0; captureIdx < m_capturePoints.Count; captureIdx++)
            {
                var capturePt = m_capturePoints[captureIdx];

                if (null == capturePt)
                {
                    continue;
                }

                if (target.IsInRangeOfObject(capturePt, m_attackRange, true))
                {
                    this.DoAttack(target, true);
                    return true;
                }
            }

            for (var attackIdx = 0; attackIdx < m_attackPoints.Count; attackIdx++)
            {
                var attackPt = m_attackPoints[attackIdx];

                if (null == attackPt)
                {
                    continue;
                }

                if (target.IsInRangeOfObject(attackPt, m_attackRange, true))
                {
                    this.DoAttack(target, false);
                    return true;
                }
            }
        }

        return false;
    }

    protected abstract void DoAttack(Targetable target, bool capture = false);

    /// <summary>
    /// Starts a chase toward valid targets within m_detectionDistance of the threat. The loop does
    /// not break, so when several qualify each overwrites the current target and the last one in
    /// list order is chased.
    /// </summary>
    public void ScanForPersuitTargets()
    {
        if (!this.HasValidTargets)
        {
            return;
        }

        if (m_cooldownTimer.IsTiming())
        {
            return;
        }

        for (var i = 0; i < m_targetList.Count; i++)
        {
            GameObject targetObj = m_targetList[i];
            if (targetObj == null)
            {
                continue;
            }
            Targetable target = targetObj.GetComponent<Targetable>();

            if (target == null)
            {
                continue;
            }
            
            if (!this.IsValidTarget(target))
            {
                continue;
            }

            // While retreating, only targets within m_retreatRange of the retreat point can pull
            // the threat back into a chase.
            if (this.IsInState(SharkAIState.Retreat))
            {
                if ((target.TargetPosition - m_retreatPoint).sqrMagnitude > MathUtils.Square(m_retreatRange))
                {
                    continue;
                }
            }

            if ((target.TargetPosition - this.transform.position).sqrMagnitude < MathUtils.Square(m_detectionDistance))
            {
                m_currentTarget = targetObj;
                m_currentTgt = target;

                // A chase started during Retreat keeps the old retreat point, so the leash stays
                // anchored where the first chase began.
                if (!this.IsInState(SharkAIState.Retreat))
                {
                    this.SetAttackOrigin();
                }

                GotoState(SharkAIState.Chase);
            }
        }
    }

    /// <summary>
    /// Sets the flag for leaving the current pose (Extend when retracted, Retract when extended),
    /// then flips IsExtended and restarts the pattern timer. Example: from IsExtended false it sets
    /// Extend, IsExtended becomes true, and IsPatternChangeTime then waits m_patternExtendTime.
    /// </summary>
    public void PlayPatternedAnimation()
    {
        m_threatAnimCtrl.SetAnimFlag(this.IsExtended ? "Retract" : "Extend", true);
        this.IsExtended = !this.IsExtended;

        m_patternTimer.StartTiming();
    }

    /// <summary>
    /// Hook with no base behavior; the Chase state calls it with true on entry and the Retreat
    /// state calls it with false.
    /// </summary>
    public virtual void BecomeAggressive(bool agro)
    {
        return;
    }

    public bool IsPatternChangeTime
    {
        // The hold time follows the current pose: extended waits m_patternExtendTime, retracted
        // waits m_patternRetractTime.
        get { return m_patternTimer.IsRunElapsed(this.IsExtended ? m_patternExtendTime : m_patternRetractTime); }
    }

    protected virtual float PatrolSpeed
    {
        get { return m_patrolSpeed; }
    }

    /// <summary>
    /// Always advances along the spline. When a target list exists, the turn is skipped unless some
    /// target is within m_updatePathDistanceCutoff of the first attack point, so with no attack
    /// points it returns right after moving.
    /// </summary>
    public void UpdatePath()
    {
        if (m_pathCtrl == null)
        {
            return;
        }

        m_pathCtrl.MoveOnSpline(this.PatrolSpeed * Time.deltaTime);

        if (m_targetList != null)
        {
            var moveOn = true;
            for (var i = 0; i < m_targetList.Count; i++)
            {
                var targetObj = m_targetList[i];

                if (targetObj == null)
                {
                    continue;
                }

                var attackPt = m_attackPoints.Count > 0 ? m_attackPoints[0] : null;
                if (attackPt == null)
                {
                    continue;
                }
                Vector3 distToObj = (targetObj.transform.position - attackPt.position);
                if (distToObj.sqrMagnitude < MathUtils.Square(m_updatePathDistanceCutoff))
                {
                    moveOn = false;
                    break;
                }
            }

            if(moveOn)
            {
                return;
            }
        }

        // The heading comes from the reversed step since the last turn: its angle to +X plus 180.
        // Vector3.Angle gives 0..180, so angDir is 180..360, and it is mirrored to 0..180 when the
        // threat moved down. Example: moving straight down gives (0,1,0), angle 90, then 270, then
        // 90.
        Vector3 diffPos = m_previousPos - this.transform.position;
        diffPos.Normalize();
        float angDir = Vector3.Angle(diffPos, Vector3.right) + 180.0f;

        if (this.transform.position.y < m_previousPos.y)
        {
            angDir = 360.0f - angDir;
        }

        var desiredAngle = this.transform.localEulerAngles;
        desiredAngle.z = angDir;
        desiredAngle.z = this.FixupAngleRotation(desiredAngle.z);

        // Moves each Euler component a fraction deltaTime*m_angularTurnSpeed of the way, so turns
        // ease in; at 60 fps with the default 3 that is 5% per frame. Y is then pinned to 180.
        var newVec = Vector3.Lerp(this.transform.localEulerAngles, desiredAngle, Time.deltaTime * m_angularTurnSpeed);
        newVec.y = 180.0f;

        // The hook receives the z angle from before the new rotation is applied.
        this.SetRotationDirection(this.transform.localEulerAngles.z, desiredAngle.z);

        this.transform.localEulerAngles = newVec;

        m_previousPos = this.transform.position;

        m_finalDestination = Vector3.zero;
    }

    /// <summary>
    /// Passes straight through to the path controller; the Patrol state sets it true on entry and
    /// false on exit.
    /// </summary>
    public bool FollowPath
    {
        get { return m_pathCtrl.Following; }
        set { m_pathCtrl.Following = value;}
    }

    /// <summary>
    /// Steers at the target's transform position each frame and forces Retreat once the threat is
    /// farther than m_retreatRange from where the chase began; with the default 8, that happens
    /// once the squared distance exceeds 64.
    /// </summary>
    public void PursueTarget()
    {
        if (m_currentTgt == null)
        {
            return;
        }

        this.MoveToDestination(m_currentTgt.transform.position);

        if ((this.transform.position - m_retreatPoint).sqrMagnitude > MathUtils.Square(m_retreatRange))
        {
            this.Retreat();
        }
    }

    public void SetAttackOrigin()
    {
        m_retreatPoint = this.transform.position;
    }

    /// <summary>
    /// Records the destination, turns toward it and moves along -transform.right at m_pursuitSpeed.
    /// The angle is taken from the destination-to-threat direction against -X, then mirrored to
    /// 180..360 when the destination is higher. Example: a destination directly above gives
    /// (0,-1,0), angle 90, angDir 270.
    /// </summary>
    protected void MoveToDestination(Vector3 destination)
    {
        m_finalDestination = destination;

        Vector3 diffPos = this.transform.position - m_finalDestination;
        diffPos.Normalize();
        float angDir = Vector3.Angle(diffPos, -Vector3.right);

        if (this.transform.position.y < m_finalDestination.y)
        {
            angDir = 360.0f - angDir;
        }

        var desiredAngle = this.transform.localEulerAngles;
        desiredAngle.z = angDir;
        desiredAngle.z = this.FixupAngleRotation(desiredAngle.z);

        var newVec = Vector3.Lerp(this.transform.localEulerAngles, desiredAngle, Time.deltaTime * m_angularTurnSpeed);
        newVec.y = 180.0f;

        this.SetRotationDirection(this.transform.localEulerAngles.z, desiredAngle.z);

        this.transform.localEulerAngles = newVec;

        transform.position -= transform.right * m_pursuitSpeed * Time.deltaTime;
    }

    /// <summary>
    /// Shifts the target z by 360 when it is more than 180 degrees from the current z, so the Lerp
    /// turns the short way round. Example: current 10 and target 350 gives -10; current 350 and
    /// target 10 gives 370.
    /// </summary>
    protected float FixupAngleRotation(float newZ)
    {
        if (Mathf.Abs(transform.localEulerAngles.z - newZ) > 180)
        {
            if (newZ > 180)
            {
                return newZ - 360;
            }
            else
            {
                return newZ + 360;
            }
        }
        
        return newZ;
    }

    /// <summary>
    /// Hook with no base behavior, given the current and desired z angles on every turn.
    /// </summary>
    protected virtual void SetRotationDirection(float currentEuler, float desiredEuler)
    {
        return;
    }

    /// <summary>
    /// Clears both target references before the state change; the Retreat state's OnEnter then
    /// starts the cooldown.
    /// </summary>
    protected void Retreat()
    {
        m_currentTarget = null;
        m_currentTgt = null;
        GotoState(SharkAIState.Retreat);
    }

    /// <summary>
    /// Runs each Retreat frame: looks for targets to re-engage (blocked while the cooldown runs),
    /// heads back to m_retreatPoint, and switches to Patrol once within m_retreatDestThresh.
    /// </summary>
    public void ReturnToPath()
    {
        if (m_retreatPoint == Vector3.zero)
        {
            return;
        }

        this.ScanForPersuitTargets();

        this.MoveToDestination(m_retreatPoint);

        if ((m_retreatPoint - this.transform.position).sqrMagnitude < MathUtils.Square(m_retreatDestThresh))
        {
            this.GotoState(SharkAIState.Patrol);
        }
    }

    /// <summary>
    /// Called on entering Retreat; both scan methods return early until Update sees
    /// m_pursuitCooldownTime elapse.
    /// </summary>
    public void StartCooldown()
    {
        m_cooldownTimer.StartTiming();
    }

    /// <summary>
    /// Draws red circles for attack points and magenta circles for capture points at m_attackRange.
    /// Aggressive threats also get a blue detection circle, and while chasing or retreating, the
    /// retreat point and a green leash circle.
    /// </summary>
    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        foreach (var attackPt in m_attackPoints)
        {
            if (null == attackPt)
            {
                continue;
            }

            DebugTools.DrawCircleOnZ(attackPt.position, m_attackRange, 24, Color.red);
        }

        foreach (var capturePt in m_capturePoints)
        {
            if (null == capturePt)
            {
                continue;
            }

            DebugTools.DrawCircleOnZ(capturePt.position, m_attackRange, 24, Color.magenta);
        }

        if (this.m_behaviorType == FloatingThreatBehaviorType.Aggressive)
        {
            DebugTools.DrawCircleOnZ(this.transform.position, this.m_detectionDistance, 24, Color.blue);

            if (this.IsInState(SharkAIState.Chase) || this.IsInState(SharkAIState.Retreat))
            {
                DebugTools.DrawWireSphere(m_retreatPoint, 0.1f, 24, Color.yellow);

                DebugTools.DrawCircleOnZ(m_retreatPoint, m_retreatRange, 24, Color.green);
            }
        }
    }
}
