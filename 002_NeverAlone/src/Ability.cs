using System.Linq;
using UnityEngine;

/// <summary>
/// This is the super class for different kind of abilities.
/// Child class/abilities can inherit from this class and implement their
/// own abilites. This is designed to be run through the Update function of
/// a MonoBehavior and should be ticking.
/// </summary>
public abstract class Ability
{
    /// <summary>
    /// If the ability is turned on. 
    /// </summary>
    private bool m_active;

    protected enum DeactivationType
    {
        Timer,
        Toggle
    }


    /// <summary>
    /// The way that this ability deactivates. Child implementations should set
    /// this.
    /// </summary>
    protected DeactivationType m_deactivationType;


    /// <summary>
    /// The abstract type of this ablity.
    /// </summary>
    public abstract AbilityType GetAbilityType();

    /// <summary>
    /// The number of seconds the character can stay in this state.
    /// After this amount is up, the character is knocked out of this state
    /// and placed in the immediate successor state.
    /// </summary>
    private float m_maxTimeActive = 5.0f;

    /// <summary>
    /// Amount of time after the ability use past which eh character can 
    /// re-enter into this ability again. Use to prevent abuse of this ability.
    /// </summary>
    private float m_useDelay = 2.0f;

    /// <summary>
    /// Whilst this ability is active i.e. the the character is in the corresponding
    /// animation / state, run this timer to find out how long its been in this state
    /// for. When duration uis reached, character is knocked automatically out of this
    /// ability.
    /// </summary>
    protected Timer m_timer = new Timer();

    /// <summary>
    /// Reset the state of this ability back to OFF
    /// </summary>
    protected virtual void OnReady()
    {
        m_timer.StopTiming();
    }



    /// <summary>
    /// Should be be called in the update of a MonoBehavoir.
    /// </summary>
    /// <param name="obj">The object using this ability.</param>
    public virtual void Update(GameObject obj)
    {
        // With Timer, one timer covers both phases: active until m_maxTimeActive (5 s), then
        // cooling until m_maxTimeActive + m_useDelay (7 s from activation), after which OnReady
        // stops it.
        if (this.m_deactivationType == DeactivationType.Timer)
        {
            if (CheckActivateConditions(obj))
            {
                Activate();
            }

            // Deactivate runs every frame past 5 s but stays harmless, since m_active is already
            // false on later frames and the else branch then waits for the 7 s mark.
            if (m_active && m_timer.IsRunElapsed(m_maxTimeActive))
            {
                Deactivate();
            }
            else if (m_timer.IsRunElapsed(m_maxTimeActive + m_useDelay))
            {
                OnReady();
            }
        }
        else if (this.m_deactivationType == DeactivationType.Toggle)
        {
            //we can't use the ability until its ready
            if (m_timer.IsRunElapsed(m_useDelay))
            {
                // With Toggle, the timer only measures the cooldown since the last activation, so
                // it is stopped once m_useDelay (2 s) passes and Activate can start again.
                m_timer.StopTiming();
            }

            // A toggle off is never blocked by the timer, but a toggle on during the cooldown is
            // dropped by Activate.
            if (CheckActivateConditions(obj))
            {
                if (m_active)
                {
                    Deactivate();
                }
                else
                {
                    Activate();
                }
            }
        }
    }

    /// <summary>
    /// Check if the ability is currently turned on.
    /// </summary>
    public bool IsActive()
    {
        return m_active;
    }

    /// <summary>
    /// Check if the character is able to use this ability.
    /// </summary>
    public virtual bool CanUse()
    {
        // Usable only while off and with the timer stopped, so it stays false through both the
        // active time and the cooldown.
        return !IsActive() && !m_timer.IsTiming();
    }

    /// <summary>
    /// deactivate this ability.
    /// </summary>
    protected void Deactivate()
    {
        m_active = false;
        OnDeactivate();
    }

    /// <summary>
    /// Turn this ability on , if it's not already on! Probably unecssasary to have this.
    /// </summary>
    protected void Activate()
    {
        // A running timer means the ability is active or still cooling down, so activation is
        // ignored until it has been stopped.
        if (m_timer.IsTiming())
        {
            return;
        }

        m_timer.StartTiming();
        m_active = true;
        OnActivate();
    }

    /// <summary>
    /// Called when an ability has been successfully activated. Should override.
    /// </summary>
    protected virtual void OnActivate()
    {

    }

    /// <summary>
    /// Called when an ability has been deactivated. Should override.
    /// </summary>
    protected virtual void OnDeactivate()
    {

    }

    /// <summary>
    /// Public function for other objects to check if this is ready to be used. Should
    /// be called to update the UI.
    /// </summary>
    /// <returns>If ready to use.</returns>
    public virtual bool CheckActivateConditions(GameObject obj)
    {
        return false;
    }
}
