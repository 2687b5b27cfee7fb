/*
 * Plays a show, idle or hide effect in response to the SpiritObject's appearing and disappearing
 * events, keeping only one of them alive at a time. Each new effect replaces the previous one,
 * which is handed to FadeAway with 1.0. The new effect is spawned under the GamestateManager's
 * dynamic objects container, at the source bone or at this object when no bone is set. A
 * PseudoChildTransform then makes it follow that source, and subclasses reach the bone through
 * SourceBone.
 */
using UnityEngine;
using NeverAlone;

namespace MIVIRO
{
    [RequireComponent(typeof(SpiritObject))]
    public class SpiritEffectsController : MonoBehaviour
    {
        #region Fields (Inspector)
		[SerializeField]
		private Effect m_showEffect = null;
		[SerializeField]
		private Effect m_idleEffect = null;
		[SerializeField]
		private Effect m_hideEffect = null;
		[SerializeField]
		private Transform m_sourceBone = null;
        #endregion

        #region Fields (Private)
		private SpiritObject m_observedSpirit = null;
		private EffectController m_effectController = null;
        #endregion

		/// <summary>
		/// May be null when no bone is assigned; subclasses reading it get no fallback to this
		/// object's transform.
		/// </summary>
		protected Transform SourceBone { get { return(m_sourceBone); } }


        #region Methods
		protected virtual void Awake()
		{
			m_observedSpirit = this.gameObject.GetComponent<SpiritObject>();
			
			DebugTools.Assert(m_showEffect != null,
				"SpiritEffectsController.Awake - m_showEffect is null!");
			
			DebugTools.Assert(m_idleEffect != null,
				"SpiritEffectsController.Awake - m_idleEffect is null!");
			
			DebugTools.Assert(m_hideEffect != null,
				"SpiritEffectsController.Awake - m_hideEffect is null!");
		}

		protected virtual void OnEnable()
		{
			// The subscription lasts only while enabled, so events raised while disabled play
			// nothing.
			m_observedSpirit.SpiritPlatEventOccurred += OnSpiritEvent;
		}
		
		protected virtual void OnDisable()
		{
			m_observedSpirit.SpiritPlatEventOccurred -= OnSpiritEvent;
		}
		
		protected virtual void OnDestroy()
		{
			m_observedSpirit = null;

			StopEffect(ref m_effectController);
		}
        #endregion

		/// <summary>
		/// Adds a follower component instead of real parenting; does nothing when either argument
		/// is null.
		/// </summary>
		private static void PseudoChildToParent(GameObject childGo, Transform parent)
		{	
			if (childGo != null && parent != null)
			{
				PseudoChildTransform ptc	= childGo.AddComponent<PseudoChildTransform>();
				ptc.Parent	= parent;
			}
		}

		/// <summary>
		/// Takes the field by reference so the caller's field is cleared once the fade has started.
		/// </summary>
		private static void StopEffect(ref EffectController effect)
        {
            if (effect != null)
            {
                effect.FadeAway(1.0f);
                effect = null;
            }
        }

		private void OnSpiritEvent(SpiritObject sender, SpiritObjectEventArgs args)
        {
			// Effects are parented to the shared container, not to this object, so they only track
			// the spirit through the PseudoChildTransform added below.
			Transform sourceTransform = (m_sourceBone != null) ? m_sourceBone : this.gameObject.transform;

            switch (args.m_eventType)
            {
                case SpiritObjectEventType.StartAppearing:
                    StopEffect(ref m_effectController);
                    m_effectController = m_showEffect.Play(GameObjectSingleton<GamestateManager>.Instance.DynamicObjectsContainer.transform, sourceTransform.position, sourceTransform.rotation);
					PseudoChildToParent(m_effectController.gameObject, sourceTransform);
                    break;
                case SpiritObjectEventType.FinishAppearing:
                    StopEffect(ref m_effectController);
                    m_effectController = m_idleEffect.Play(GameObjectSingleton<GamestateManager>.Instance.DynamicObjectsContainer.transform, sourceTransform.position, sourceTransform.rotation);
					PseudoChildToParent(m_effectController.gameObject, sourceTransform);
                    break;
                case SpiritObjectEventType.StartDisappearing:
                    StopEffect(ref m_effectController);
					m_effectController = m_hideEffect.Play(GameObjectSingleton<GamestateManager>.Instance.DynamicObjectsContainer.transform, sourceTransform.position, sourceTransform.rotation);
					PseudoChildToParent(m_effectController.gameObject, sourceTransform);
                    break;
            }
        }
    }
}
