/*
 * A toggled SpiritReveal ability gated by m_timer: activating and deactivating both start the
 * timer, and CanUse reports true only while it is not running.
 */
using UnityEngine;

public class SpiritRevealAbility : Ability
{
    public SpiritRevealAbility() 
    {
        this.m_deactivationType = Ability.DeactivationType.Toggle;
    }

    public override void Update(GameObject obj)
    {
        base.Update(obj);
    }

    public override bool CheckActivateConditions(GameObject obj)
    {
        if (!CanUse())
        {
            return false;
        }
        return false;
    }

    protected override void OnActivate()
    {
        this.m_timer.StartTiming();
    }

    protected override void OnDeactivate()
    {
        this.m_timer.StartTiming();
    }

    protected override void OnReady()
    {
        base.OnReady();
    }

    public override AbilityType GetAbilityType()
    {
        return AbilityType.SpiritReveal;
    }

    public override bool CanUse()
    {
        // Because OnDeactivate also restarts the timer, switching the ability off keeps CanUse
        // false until that timer stops.
        if (!this.m_timer.IsTiming())
        {
            return true;
        }
        return false;
    }
}
