/*
 * Gives a rolling head three effects tied to its SpiritObject. The awake effect plays when it
 * finishes appearing and the sleep effect when it starts disappearing. The roll effect starts in
 * Start, and its intensity follows the head's speed. The roll controller is kept for the object's
 * lifetime and faded in OnDestroy, while the event-triggered effects are fired and not tracked.
 */
using UnityEngine;
using NeverAlone;

namespace MIVIRO
{
	public class RollingHeadEffectsController : EventEffectsController
	{
		[SerializeField]
		private Effect m_awakeEffect = null;
		[SerializeField]
		private Effect m_rollEffect = null;
		[SerializeField]
		private Effect m_sleepEffect = null;
		[SerializeField]
		[Range(0.1f, 50.0f)]
		private float m_rollMaxSpeedHint = 1.0f;
		
		private Transform m_observedTransform = null;
		private SpiritObject m_observedSpirit = null;

		private EffectController m_rollEffectController = null;
		private Vector3 m_prevPosition = Vector3.zero;

		protected void OnEnable()
		{
			m_observedTransform = this.gameObject.GetComponent<Transform>();
			m_observedSpirit = this.gameObject.GetComponent<SpiritObject>();
			m_observedSpirit.SpiritPlatEventOccurred += OnSpiritEvent;
			// Seeds the speed measurement so the first FixedUpdate measures from the current
			// position rather than the origin.
			m_prevPosition = m_observedTransform.position;
		}

		protected void Start()
		{
			m_rollEffectController = m_rollEffect.Play(this.gameObject.transform, this.gameObject.transform.position, this.gameObject.transform.rotation);
		}

		protected void FixedUpdate()
		{
			if (m_observedTransform.hasChanged)
			{
                Vector3 prevPos   = m_prevPosition;
                Vector3 currPos   = m_observedTransform.position;
                Vector3 deltaPos  = currPos - prevPos;
                float   deltaDist = Vector3.Magnitude(deltaPos);
                float   deltaTime = Time.fixedDeltaTime;
                // Speed per fixed step, normalised by the hint and clamped: 0.02 units in a 0.02 s
                // step is 1 unit/s, giving intensity 1 with the default hint of 1.0, or 0.5 with a
                // hint of 2.
                float   speed     = deltaDist / deltaTime;
                float   scalar    = Mathf.Clamp(speed / m_rollMaxSpeedHint, 0.0f, 1.0f);

                m_rollEffectController.Intensity = scalar;

                m_prevPosition = currPos;
			}
		}

		protected void OnDisable()
		{
			m_prevPosition = Vector3.zero;

			m_observedSpirit.SpiritPlatEventOccurred -= OnSpiritEvent;
			m_observedSpirit = null;
			m_observedTransform = null;
		}

		protected void OnDestroy()
		{
            m_rollEffectController.FadeAway(0.0f);
		}

		private void OnSpiritEvent(SpiritObject spiritObj, SpiritObjectEventArgs args)
		{
			switch (args.m_eventType)
			{
				case SpiritObjectEventType.FinishAppearing:
					m_awakeEffect.Play(this.gameObject.transform, this.gameObject.transform.position, this.gameObject.transform.rotation);
					break;
				case SpiritObjectEventType.StartDisappearing:
					m_sleepEffect.Play(this.gameObject.transform, this.gameObject.transform.position, this.gameObject.transform.rotation);
					break;
			}
		}
	}
}
