/*
 * Base for gates whose collision is removed while unlocked. Derived classes decide in CheckGate
 * whether Unlocked is set, and it is evaluated on each stay callback. When the gate goes from
 * locked to unlocked, a timer starts and checks pause while it runs. After m_relockWaitTime, the
 * gate relocks.
 */
using UnityEngine;

public abstract class GateTrigger : TriggerBase
{
    [SerializeField]
    private Collider m_gateCollision;
    
    [SerializeField]
    private bool m_startUnlocked = false;

    [SerializeField]
    private float m_relockWaitTime = 0.0f;
    
    private Timer m_relockTimer = null;
    
    protected Color LOCKED_COLOR = new Color(0.9f, 0.2f, 0.0f, 0.6f);
    protected Color UNLOCKED_COLOR = new Color(0.0f, 0.8f, 0.2f, 0.6f);

    protected override void Start()
    {
        base.Start();
        Unlocked = m_startUnlocked;
        m_relockTimer = new Timer();
    }

    protected override void Update()
    {
        base.Update();
        // Relocking only clears the flag. The collider comes back on the next stay callback, which
        // is where collision is synced.
        if (m_relockTimer.IsRunElapsed(m_relockWaitTime))
        {
            Unlocked = false;
            m_relockTimer.StopTiming();
        }
    }
    
    protected bool Unlocked
    {
        get;
        set;
    }

    override protected void OnTriggerStay(Collider other)
    {
        base.OnTriggerStay(other);

        if (m_skippedActor)
        {
            return;
        }

        if (m_relockTimer.IsTiming())
        {
            return;
        }

        bool wasUnlocked = Unlocked;
        
        CheckGate();

        if (!wasUnlocked && Unlocked)
        {
            m_relockTimer.StartTiming();
        }

        // An inactive gate collider lets actors through, and the gizmo colour follows the same
        // state.
        m_gateCollision.gameObject.SetActive(!Unlocked);
        m_triggerColor = Unlocked ? UNLOCKED_COLOR : LOCKED_COLOR;
    }

    protected abstract void CheckGate();
}
