/*
 * Tracks player endurance between 0 and m_enduranceMax. ApplyDamage lowers it, Update regenerates
 * it after a delay, and the frost screen effect is driven from the missing fraction. Death takes
 * two frames: ApplyDamage or Kill sets m_dieOnNextUpdate, and the next Update soft-resets the
 * game, fires Death and requests a refill on the following Update. While the god console variable
 * is positive, endurance is held at max and nothing else runs.
 */
using UnityEngine;

public class EnduranceManager : GameObjectUniqueSingleton<EnduranceManager>
{
    public int m_enduranceMax = 100;
    public CameraDeathEffect m_deathEffect;
    public bool m_useEnduranceMeter = true;
    public float m_hideAfterSeconds = 3.0f;
    public AnimationCurve m_frostCurve = null;

    public Texture m_enduranceMeterBackground = null;
    public Texture m_enduranceMeterForeground = null;

    /// <summary>
    /// Starts at 0 but is set to max in Start.
    /// </summary>
    float m_enduranceCurrent = 0;
    /// <summary>
    /// Restarted on every damage or recovery.
    /// </summary>
    Timer m_screenTimer = new Timer();

    // Information re:enemy attacks and recovery
    FrostEffect m_frostEffect = null;
    public float m_recoveryDelay = 2.0f;
    /// <summary>
    /// Measures time since recovery was allowed to start. Damage stops it, which restarts the wait.
    /// </summary>
    Timer m_recoveryWaitTimer = new Timer();
    public float m_recoveryPerSecond = 2.0f;

    public bool m_debugEndurance = false;

    bool m_recoveryMode = false;
    bool m_cancelDrainMode = false;
    /// <summary>
    /// Set when damage arrives in cancel-drain mode. It blocks recovery for the current Update and
    /// is cleared at the end of Update.
    /// </summary>
    bool m_enduranceDrainCanceled = false;
    bool m_resetOnNextUpdate;
    bool m_dieOnNextUpdate = false;
    ConsoleVariable m_godMode = null;

    public bool CancelDrainMode
    {
        get
        {
            return m_cancelDrainMode;
        }
        set
        {
            m_cancelDrainMode = value;
        }
    }

    public bool RecoveryMode
    {
        get
        {
            return m_recoveryMode;
        }
        set
        {
            m_recoveryMode = value;
        }
    }

    void Awake()
    {
        // Only the instance that becomes the singleton creates the god console variable, which
        // Update reads.
        if (SetInstance(this))
        {
            m_godMode = new ConsoleVariable("god");
        }
    }

    void Start()
    {
        ResetEndurance();

        GameObject o = CameraManager.Instance.MasterCameraObject;
        if (o != null)
        {
            m_frostEffect = o.GetComponentInChildren<FrostEffect>();
        }
    }
    
    void Update()
    {
        if (m_godMode.Integer > 0)
        {
            ResetEndurance();
            return;
        }

        if (m_resetOnNextUpdate)
        {
            ResetEndurance();
            m_resetOnNextUpdate = false;
        }

        // Returns early so no recovery or frost change happens on the death frame.
        if (m_dieOnNextUpdate)
        {
            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();

            if (slm != null)
            {
                slm.SoftReset(PlayerResetType.DeathGirl, CameraDeathMode.Nothing, m_deathEffect, true);
            }

            GameEventManager.Instance.FireEvent(GameEvent.Death, gameObject, GameEventManager.DefaultGameEventArgs);

            m_resetOnNextUpdate = true;
            m_dieOnNextUpdate = false;
            return;
        }

        // Don't allow recovery until we've waited long enough for recovery delay
        if (m_enduranceCurrent < m_enduranceMax && !m_enduranceDrainCanceled)
        {
            // Start the wait timer
            if (!m_recoveryWaitTimer.IsTiming())
            {
                m_recoveryWaitTimer.StartTiming();
            }

            // Example: with a delay of 2 s and 2 per second, recovery starts 2 s after the last
            // damage and adds about 0.033 per frame at 60 fps.
            if (!m_recoveryWaitTimer.IsTiming() || (m_recoveryWaitTimer.GetElapsed() > m_recoveryDelay))
            {
                Recover(Time.deltaTime * m_recoveryPerSecond);
            }
        }

        // Customize Frost Effect
        if (m_deathEffect == CameraDeathEffect.Frost && m_frostCurve != null && m_enduranceMax != m_enduranceCurrent)
        {
            GameObject cameraObject = CameraManager.Instance.MasterCameraObject;
            FrostEffect frost = null;
            if (cameraObject != null)
            {
                frost = cameraObject.GetComponentInChildren<FrostEffect>();
            }
            if (frost)
            {
                float alpha = m_frostCurve.Evaluate(1.0f - m_enduranceCurrent / m_enduranceMax);
                frost.FrostAmount = alpha;
            }
        }

        m_enduranceDrainCanceled = false;
    }

    public void Kill()
    {
        m_dieOnNextUpdate = true;
    }

    public float CurrentEndurance
    {
        get
        {
            return m_enduranceCurrent;
        }
        set
        {
            // Only this setter clamps. ApplyDamage and Recover change the field directly.
            m_enduranceCurrent = Mathf.Clamp(value, 0, m_enduranceMax);
        }
    }

    public void ResetEndurance()
    {
        m_enduranceCurrent = m_enduranceMax;
    }

    public bool IsDead
    {
        get
        {
            return m_enduranceCurrent <= 0;
        }
    }

    // Called when the player takes damage, reduces endurance
    public float ApplyDamage(float dmg)
    {
        // Damage is ignored entirely in recovery mode, and zero damage changes nothing.
        if (RecoveryMode || dmg == 0f)
        {
            return m_enduranceCurrent;
        }

        // Cancel mode absorbs the damage but also stops this frame's regeneration.
        if (CancelDrainMode)
        {
            m_enduranceDrainCanceled = true;
            return m_enduranceCurrent;
        }

        if (m_enduranceCurrent <= 0f)
        {
            return 0f;
        }

        // Endurance can drop below zero: 5 minus 20 gives -15, and IsDead still reports true.
        m_enduranceCurrent -= dmg;

        // Reset the recovery wait time if damage is incurred
        if (dmg > 0f)
        {
            m_recoveryWaitTimer.StopTiming();
        }
        //call to offset frost scaling when endurance reaches 0.
        if (m_enduranceCurrent <= 0)
        {
            FrostEffect fe = FindObjectOfType(typeof(FrostEffect)) as FrostEffect;
            if (fe)
            {
                fe.SaveOffset(saveOffset: false);
            }
        }

        m_screenTimer.StartTiming();

        // Death is only flagged here; Update performs it on the next frame.
        if(m_enduranceCurrent <= 0)
        {
            m_dieOnNextUpdate = true;
        }

        return m_enduranceCurrent;
    }

    // Called when the player recovers, increases endurance
    public void Recover(float dmg)
    {
        // Recovery is capped at max, so 95 plus 10 with max 100 gives 100.
        m_enduranceCurrent += dmg;
        if (m_enduranceCurrent > m_enduranceMax)
        {
            m_enduranceCurrent = m_enduranceMax;
        }

        m_screenTimer.StartTiming();
    }

    // Called from gui event Draw()
    public void DrawEnduranceMeter(Rect rect)
    {
        // Make sure we've got the textures
        if (m_enduranceMeterBackground == null)
        {
            return;
        }
        if (m_enduranceMeterForeground == null)
        {
            return;
        }

        GUI.DrawTexture(rect, m_enduranceMeterBackground);

        // The foreground is inset by 2 px on each side and filled proportionally. At 40 of 100, it
        // covers 40% of the inner width.
        float fillPercentage = Mathf.Clamp01(m_enduranceCurrent / m_enduranceMax);
        GUI.DrawTexture(new Rect(rect.x+2, rect.y+2, (rect.width-4) * fillPercentage, rect.height-4), m_enduranceMeterForeground);
    }
};
