/*
 * Runs a humanoid's bola throw: entering starts the throw, each update ends the state if the
 * character begins falling, and the "BolaFire" animation event leaves aim mode and fires the bola.
 */
using UnityEngine;

public class HumanoidBolaThrowState : HumanoidAnimState
{
    public HumanoidBolaThrowState(GameObject obj)
        : base(obj)
    {
    }

    public override void OnEnterTransition()
    {
        base.OnEnterTransition();
        
        m_humanCtrl.ValidBolaAnimState = false;
        m_humanCtrl.SetAnimFlag("BolaThrow", false);
        
        // The throw starts only when a bola attack component is assigned.
        if (m_humanCtrl.BolaAttackComponent)
        {
            m_humanCtrl.BolaAttackComponent.StartThrow();
        }
    }

    public override bool OnUpdate()
    {
        base.OnUpdate();

        // Falling is checked only after the entry transition finishes; returning false ends this
        // state.
        if (!m_inTransition && m_animCtrl.CheckForFalling())
        {
            m_humanCtrl.BolaAimMode = false;
            return false;
        }
        
        return true;
    }

    public override void OnAnimationEventFired(string paramName)
    {
        switch (paramName)
        {
            case "BolaFire":
                {
                    m_humanCtrl.BolaAimMode = false;

                    BolaAttack bolaAttack = m_humanCtrl.GetComponent<BolaAttack>();
                    if (bolaAttack)
                    {
                        bolaAttack.Fire();
                    }
                }
                break;

            // Any other animation event is ignored.
            default:
                break;
        }
    }
}
