/*
 * Counts up damage while a weighted actor stays inside the trigger. Below m_minThreshold nothing
 * happens. At or above m_maxThreshold it completes at once. Otherwise the weight adds to a running
 * level, and each interval crossed sends an interval flag and message, until m_damageStates is
 * reached. Animation flags go to every actor inside and, if allowed, up to a parent
 * WeightDamageTrigger. Completion is one-shot until Start runs again.
 */
using UnityEngine;

public class WeightDamageTrigger : TriggerBase
{
	public float m_minThreshold = 0.75f;
	public float m_maxThreshold = 1.25f;
	public float m_damageInterval = 1.0f;
	public int m_damageStates = 3;
	public GameObject m_targetObject;
	public string m_actorIntervalAnimFlag;
	public string m_actorCompleteAnimFlag;
	public bool m_hasCompletionState = true;
	public bool m_propagateUpwards = true;

	/// <summary>
	/// m_currentInterval starts at 1 and is the index of the next threshold to cross.
	/// </summary>
	float m_curDamageLevel;
	int m_currentInterval = 1;
	bool m_completed;

	protected override void Start()
	{
		base.Start();
		m_completed = false;
		m_curDamageLevel = 0;
		m_currentInterval = 1;
	}

	void Reset()
	{  // default values
		m_shape = TriggerShape.Box;
		m_triggerColor = new Color(1.0f, 0.8f, 0.3f, 0.4f);
		m_trackActors = true;
	}

	protected override void OnTriggerStay(Collider other)
	{
		base.OnTriggerStay(other);

		if (m_completed)
		{
			return;
		}

		if (m_skippedActor)
		{
			return;
		}

		CharacterAnimBase charAnim = m_currentTriggeringObj.GetComponent<CharacterAnimBase>();
		if (charAnim)
		{
			if (charAnim.CurrentWeight < m_minThreshold)
			{
				return;
			}

			// In this case no interval messages are sent before completion.
			if (charAnim.CurrentWeight >= m_maxThreshold)
			{
				// skip and go straight to the Complete state
				SetActorAnimationFlag(m_actorCompleteAnimFlag);
				m_targetObject.SendMessage("OnWeightDamageComplete");

				m_completed = true;
			}
			else
			{
				// With weight 1, interval 1 and 3 states: passing 1 sends interval 0 and passing 2
				// sends interval 1. Passing 3 reaches the last state and completes, or sends
				// interval 2 when there is no completion state. At most one threshold is handled
				// per frame.
				m_curDamageLevel += charAnim.CurrentWeight * Time.deltaTime;

				// check for interval damage
				if (m_curDamageLevel > m_damageInterval * m_currentInterval)
				{
					if (m_currentInterval >= m_damageStates)
					{
						if (m_hasCompletionState)
						{
							SetActorAnimationFlag(m_actorCompleteAnimFlag);
							m_targetObject.SendMessage("OnWeightDamageComplete");
						}
						else
						{
							SetActorAnimationFlag(m_actorIntervalAnimFlag);
							m_targetObject.SendMessage("OnWeightDamageInterval", m_currentInterval - 1);
						}

						m_completed = true;
					}
					else
					{
						SetActorAnimationFlag(m_actorIntervalAnimFlag);
						m_targetObject.SendMessage("OnWeightDamageInterval", m_currentInterval - 1);
					}

					m_currentInterval++;
				}
			}
		}
	}

	public void SetActorAnimationFlag(string flag)
	{
		// With no actors inside, no flags are set and nothing is passed to the parent.
		if (this.LocalActorsInsideCount == 0)
		{
			return;
		}

		foreach (GameObject go in m_actorsInside)
		{
			CharacterAnimBase anim = go.GetComponent<CharacterAnimBase>();
			// An empty flag skips the actors but still propagates upward.
			if (anim != null && flag.Length > 0)
			{
				anim.SetAnimFlag(flag, true);
			}
		}

		// Each parent WeightDamageTrigger repeats this with its own actors and its own propagate
		// setting, walking up the chain.
		if (m_propagateUpwards && this.transform.parent != null)
		{
			WeightDamageTrigger wdt = this.transform.parent.GetComponent<WeightDamageTrigger>();
			if (wdt)
			{
				wdt.SetActorAnimationFlag(flag);
			}
		}
	}	
}
