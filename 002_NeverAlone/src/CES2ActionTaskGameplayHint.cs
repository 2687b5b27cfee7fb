/*
 * Counts progress toward a gameplay hint and completes the parent action once a threshold is met:
 * elapsed play time, player deaths, bola throws or presses of one button. The running count is
 * stored under m_varKey in the VariableDatabase and committed on every change, so it persists
 * across activations rather than living in this object. Death and bola counts arrive through game
 * events subscribed in Init and released in Term; time and button presses are sampled in DoUpdate.
 * With m_useSubsequent, once the first threshold is passed the task switches to a second threshold
 * counted on top of the first, and ProgressBarPct reports progress against whichever threshold
 * applies.
 */
using UnityEngine;

public class CES2ActionTaskGameplayHint : CESActionTask
{
    public enum HintType
    {
        Time,
        Deaths,
        Bolas,
        ButtonPresses
    }

    public enum ButtonType
    {
        Jump,
        Brace,
        Switch,
        Interact
    }

    public HintType m_hintType;

    // Used to dynamically adjust (up) time or trigger counts if/when player goes through definable paths such as...
    // - time until hint triggers
    // - player death counter until hint triggers
    // - times thrown a bola until hint triggers
    // - times pressed a named button until hint triggers
    public bool m_useSubsequent;

    public int m_countToTrigger = 5;
    public int m_subsequentCountToTrigger = 5;

    public float m_duration = 30.0f;
    public float m_subsequentDuration = 30.0f;

    public ButtonType m_buttonType;

    public string m_varKey;

    private bool m_isSubsequent;

    private int m_useCount;

    /// <summary>
    /// Acquired in DoWork; every read and write of the stored count goes through this reference.
    /// </summary>
    VariableDatabase m_varDB;

    private Timer m_timeSinceLastUpdate;
    /// <summary>
    /// Measures the window, starting at the first counted press, within which m_countToTrigger
    /// presses must land.
    /// </summary>
    private Timer m_buttonTimer;

    /// <summary>
    /// Set when DoWork finds the threshold already reached; for Deaths it puts later activations
    /// into the subsequent phase.
    /// </summary>
    private bool m_hasFired;

    private CharacterAnimBase m_girl;
    private CharacterAnimBase m_fox;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.GameplayHint;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_hint.png";
    }

    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.GameplayHint);
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);

        m_useCount = 0;

        // Set bola and deaths state up front
        GameEventManager.Instance.Subscribe(OnBolaGameEvent, GameEvent.BolaAttack);
        GameEventManager.Instance.Subscribe(OnDeathEvent, GameEvent.Death);

        CachePlayersIfNeeded();

        m_timeSinceLastUpdate = new Timer();
        m_buttonTimer = new Timer();
    }

    /// <summary>
    /// The body is empty and does not call the base, so m_hasFired, m_isSubsequent and the stored
    /// count all survive a reset.
    /// </summary>
    public override void Reset()
    {
    }

    public override void Term()
    {
        // Pairs with the subscriptions in Init so the handlers stop receiving events after
        // termination.
        GameEventManager.Instance.Unsubscribe(OnBolaGameEvent, GameEvent.BolaAttack);
        GameEventManager.Instance.Unsubscribe(OnDeathEvent, GameEvent.Death);

        base.Term();
    }

    /// <summary>
    /// Caches the girl and companion animation controllers if they are not cached yet.
    /// </summary>
    private void CachePlayersIfNeeded()
    {
        // The girl acts as the cache marker: once she is found, the companion lookup is not
        // retried.
        if(m_girl != null)
            return;

        GameObject girl = PlayerManager.GetPlayer(ActorType.Girl);
        if (girl)
        {
            m_girl = girl.GetComponent<CharacterAnimBase>();
        }

        GameObject fox = PlayerManager.GetPlayer(ActorType.Companion);
        if (fox)
        {
            m_fox = fox.GetComponent<CharacterAnimBase>();
        }
    }

    private void OnBolaGameEvent(GameEvent evt, GameObject instigator, GameEventArgs args)
    {
        BolaEventArgs bevt = args as BolaEventArgs;

        // Only launched attacks count, and only while this action is activated, not disabled, and
        // set to Bolas.
        if (m_parent.IsActivated && !m_parent.m_disabled && m_hintType == HintType.Bolas && bevt.m_type == BolaEventArgs.BolaEventTypes.ATTACK_LAUNCHED)
        {
            int numThrows = m_varDB.GetIntValue(m_varKey);
            numThrows++;

            if (m_isSubsequent)
            {
                // Example with both counts at 5: the first phase completes on the fifth throw, and
                // the subsequent phase completes when the total reaches 10, after which the total
                // is set back to 5 for the next round.
                if (numThrows - m_countToTrigger >= m_subsequentCountToTrigger)
                {
                    m_parent.ActionCompleted = true;
                    numThrows = m_countToTrigger; // cap it off to keep UI in tact
                }
                
                m_varDB.SetInt(m_varKey, numThrows, false);
            }
            else
            {
                if (numThrows >= m_countToTrigger)
                {
                    m_parent.ActionCompleted = true;
                }
                
                m_varDB.SetInt(m_varKey, numThrows, false);
            }

            m_varDB.Commit(m_varKey);
        }
    }

    private void OnDeathEvent(GameEvent evt, GameObject instigator, GameEventArgs args)
    {
        // Deaths reported without an instigator are not counted.
        if (instigator == null)
            return;

        // This handler only counts; for Deaths, completion comes from the progress check in DoWork
        // the next time the action runs.
        if (m_parent.IsActivated && !m_parent.m_disabled && m_hintType == HintType.Deaths)
        {
            // Keep track of play-leveled deaths
            int numDeaths = m_varDB.GetIntValue(m_varKey);
            numDeaths++;

            m_varDB.SetInt(m_varKey, numDeaths, false);
            m_varDB.Commit(m_varKey);
        }
    }

    private void SetSubsequentState()
    {
        // Decides the phase from the stored total at the start of each activation; only the
        // ButtonPresses case ever sets m_isSubsequent back to false.
        switch (m_hintType)
        {
            case HintType.Time:
                if (m_useSubsequent)
                {
                    // Keeping track of time
                    float t = m_varDB.GetFloatValue(m_varKey);

                    if (t >= m_duration)
                    {
                        m_isSubsequent = true;
                    }
                }
                break;

            case HintType.Deaths:
                int numDeaths = m_varDB.GetIntValue(m_varKey);
                // Deaths enter the subsequent phase once the total exceeds the first threshold
                // with m_useSubsequent set, or once this hint has fired, even without
                // m_useSubsequent.
                if((m_useSubsequent && numDeaths > m_countToTrigger) || m_hasFired)
                {
                    m_isSubsequent = true;
                }

                break;

            case HintType.Bolas:
                // Keeping track of total throws (different qualifier - not throws since last hint was fired)
                int t2 = m_varDB.GetIntValue(m_varKey);

                if(m_useSubsequent && t2 >= m_countToTrigger)
                {
                    m_isSubsequent = true;
                }

                break;

            case HintType.ButtonPresses:
                m_isSubsequent = false;
                break;
            
            default:
                break;
        }
    }

    public override void DoWork()
    {
        m_useCount++;

        m_varDB = Game.Acquire<VariableDatabase>();

        m_timeSinceLastUpdate.StartTiming();
        
        // Must run before the ProgressBarPct check below, which picks its formula from
        // m_isSubsequent.
        SetSubsequentState();

        // A threshold already reached during earlier activations completes the action immediately.
        if (ProgressBarPct >= 1)
        {
            m_parent.ActionCompleted = true;
            m_hasFired = true;

            if (m_isSubsequent)
            {
                // Writes the stored total back to the first threshold, so the next subsequent
                // round starts from zero progress.
                m_varDB.SetInt(m_varKey, m_countToTrigger, false);
                m_varDB.Commit(m_varKey);
            }
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        if (m_hintType == HintType.Time)
        {
            // Keep track of play-leveled total time
            float timeSinceLastCheck = m_varDB.GetFloatValue(m_varKey);
            // Adds only the time since the previous frame's restart, so the stored total
            // accumulates across frames and across activations.
            timeSinceLastCheck += m_timeSinceLastUpdate.GetElapsed();
            m_timeSinceLastUpdate.StartTiming();

            if (m_isSubsequent)
            {
                // Example with both durations at 30: the first phase completes at 30 s of
                // accumulated time and the subsequent one at 60 s, after which the total is set
                // back to 30.
                if (timeSinceLastCheck - m_duration >= m_subsequentDuration)
                {
                    m_parent.ActionCompleted = true;
                    timeSinceLastCheck = m_duration; // cap it off to keep UI in tact
                }

                m_varDB.SetFloat(m_varKey, timeSinceLastCheck, false);
            }
            else
            {
                if (timeSinceLastCheck >= m_duration)
                {
                    m_parent.ActionCompleted = true;
                }

                m_varDB.SetFloat(m_varKey, timeSinceLastCheck, false);
            }

            m_varDB.Commit(m_varKey);
        }
        else if (m_hintType == HintType.ButtonPresses)
        {
            DetectButtonPresses();
        }
    }

    private void DetectButtonPresses()
    {
        GameObject player = GameObjectSingleton<GamestateManager>.Instance.GetActivePlayer();
        if (player == null)
            return;

        // The window expired before enough presses: the count returns to 0 and the timer stops, so
        // the next press opens a fresh window.
        if (m_buttonTimer.IsRunElapsed(m_duration))
        {
            m_buttonTimer.StopTiming();
            m_varDB.SetInt(m_varKey, 0, false);
            m_varDB.Commit(m_varKey);

            return;
        }

        CachePlayersIfNeeded();
        // The active player is matched against the girl's object; any other active player is
        // treated as the companion.
        CharacterAnimBase playerCharAnim = (player == m_girl.gameObject) ? m_girl : m_fox;
        if (playerCharAnim != null)
        {
            int presses = m_varDB.GetIntValue(m_varKey);

            int origNum = presses;

            switch (m_buttonType)
            {
                case ButtonType.Jump:
                    // At most one increment per frame, and only for the configured button.
                    if (playerCharAnim.InputProxy.IsJumpRequested())
                        presses++;
                    break;

                case ButtonType.Brace:
                    if (playerCharAnim.InputProxy.IsSpecialRequested())
                        presses++;
                    break;

                case ButtonType.Interact:
                    if (playerCharAnim.InputProxy.IsInteractRequested())
                        presses++;
                    break;

                case ButtonType.Switch:
                    if (playerCharAnim.InputProxy.IsToggleRequested())
                        presses++;
                    break;
            }

            if (presses > origNum)
            {
                // The first press of a sequence starts the window; later presses leave it running.
                if(presses == 1)
                {
                    m_buttonTimer.StartTiming();
                }

                m_varDB.SetInt(m_varKey, presses, false);

                // Example: a count of 5 and a duration of 30 complete the hint when the fifth
                // press lands within 30 s of the first; the counter is then cleared.
                if (m_buttonTimer.IsRunNotElapsed(m_duration) && presses >= m_countToTrigger)
                {
                    m_buttonTimer.StopTiming();
                    m_varDB.SetInt(m_varKey, 0, false);
                    m_parent.ActionCompleted = true;
                }

                m_varDB.Commit(m_varKey);
            }
        }
    }

    public override bool UsesProgressBar()
    {
        return m_parent.IsActivated && !m_parent.ActionCompleted;
    }

    public override float ProgressBarPct
    {
        get
        {
            // Each case divides the stored total by its threshold, so 1 or more means reached. In
            // the subsequent phase the first threshold is subtracted first: a time total of 45
            // with both durations at 30 gives 0.5. A threshold of 0 or less reports 1.
            switch(m_hintType)
            {
                case HintType.Time:
                    float t = m_varDB.GetFloatValue(m_varKey);
                    if (m_isSubsequent)
                    {
                        return m_subsequentDuration > 0 ? (t - m_duration) / m_subsequentDuration : 1;
                    }
                    else
                    {
                        return m_duration > 0 ? t / m_duration : 1;
                    }

                case HintType.Deaths:
                    int c = m_varDB.GetIntValue(m_varKey);
                    if (m_isSubsequent)
                    {
                        return m_subsequentCountToTrigger > 0 ? (float)(c - m_countToTrigger) / (float) m_subsequentCountToTrigger : 1;
                    }
                    else
                    {
                        return m_countToTrigger > 0 ? (float)c / (float)m_countToTrigger : 1;
                    }

                case HintType.Bolas:
                    int k = m_varDB.GetIntValue(m_varKey);
                    if (m_isSubsequent)
                    {
                        return m_subsequentCountToTrigger > 0 ? (float)(k - m_countToTrigger) / (float)m_subsequentCountToTrigger : 1;
                    }
                    else
                    {
                        return m_countToTrigger > 0 ? (float)k / (float)m_countToTrigger : 1;
                    }

                case HintType.ButtonPresses:
                    int v = m_varDB.GetIntValue(m_varKey);

                    // If all subsequent stuff was initialized right, we shouldn't hit this, but just in case...
                    if (m_isSubsequent)
                    {
                        return m_subsequentCountToTrigger > 0 ? (float)(v - m_countToTrigger) / (float)m_subsequentCountToTrigger : 1;
                    }
                    else
                    {
                        return m_countToTrigger > 0 ? (float)v / (float)m_countToTrigger : 1;
                    }

                default:
                    return 0;
            }
        }
    }
}
