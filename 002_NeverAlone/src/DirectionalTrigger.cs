/*
 * Base for triggers that react only to actors moving in a required direction. Derived classes call
 * CheckDirection once the base trigger has set the current triggering object.
 */
using UnityEngine;

public abstract class DirectionalTrigger : TriggerBase
{
    public GameDirection m_requiredDirection;

    protected bool CheckDirection()
    {
        // Requires m_currentTriggeringObj to be set.
        CharacterAnimBase animCtrl = m_currentTriggeringObj.GetComponent<CharacterAnimBase>();

        return CheckDirection(animCtrl);
    }

    /// <summary>
    /// Both passes even with no animation controller. Otherwise, forward matches LeftToRight and
    /// not-forward matches RightToLeft. A missing controller fails.
    /// </summary>
    public bool CheckDirection(CharacterAnimBase animCtrl)
    {
        if (m_requiredDirection == GameDirection.Both)
        {
            return true; //Valid for both forward + right
        }
        else if (animCtrl != null)
        {
            if (animCtrl.IsForwardDirection && (m_requiredDirection == GameDirection.LeftToRight))
            {
                return true;
            }
            else if (!animCtrl.IsForwardDirection && (m_requiredDirection == GameDirection.RightToLeft))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }
}
