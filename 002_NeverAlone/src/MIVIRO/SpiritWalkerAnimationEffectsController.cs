/*
 * Blends two looping movement effects for a spirit walker, one above water and one below, by its
 * smoothed speed and its water depth. Start spawns both under this transform at zero intensity.
 * Each Update sets their intensities from the VelocityAggregate and WaterDetectionController found
 * in Awake. Before a cache pass both effects are destroyed immediately; after it they are
 * recreated at zero; OnDestroy fades them out.
 */
using UnityEngine;
using NeverAlone;

namespace MIVIRO
{
	[RequireComponent(typeof(WaterDetectionController))]
	[RequireComponent(typeof(VelocityAggregate))]
	public class SpiritWalkerAnimationEffectsController : AnimationEffectsController, Restorable
	{
		#region Fields (Inspector)
		[SerializeField]
		private Effect m_aboveWaterMovementEffect = null;
		[SerializeField]
		private Effect m_belowWaterMovementEffect = null;
		[SerializeField]
		[Range(0.1f, 10.0f)]
		private float m_maxSpeedHint = 1.5f;
		[SerializeField]
		[Range(0.1f, 10.0f)]
		private float m_maxDepthHint = 5.0f;
		#endregion
		
		#region Fields (Private)
		private WaterDetectionController	m_waterDetector						= null;
		private VelocityAggregate			m_velocityDetector					= null;
		private EffectController			m_aboveWaterMovementEffectController	= null;
		private EffectController			m_belowWaterMovementEffectController	= null;
		#endregion

		#region Methods (Unity)
		override protected void Awake()
		{
			DebugTools.Assert(m_aboveWaterMovementEffect != null,
			                  "SpiritWalkerAnimationEffectsController - m_aboveWaterMovementEffect is null!");

			DebugTools.Assert(m_belowWaterMovementEffect != null,
			                  "SpiritWalkerAnimationEffectsController - m_belowWaterMovementEffect is null!");

			base.Awake();

			m_velocityDetector 	= this.gameObject.GetComponent<VelocityAggregate>();
			m_waterDetector		= this.gameObject.GetComponent<WaterDetectionController>();
		}

		protected virtual void Start()
		{		
			Transform parent = this.gameObject.GetComponent<Transform>();
            
			// Both effects are created even if one stays at zero; the intensities set in Update
			// decide what shows.
			m_aboveWaterMovementEffectController = m_aboveWaterMovementEffect.Play(parent, parent.position, parent.rotation);
			m_belowWaterMovementEffectController = m_belowWaterMovementEffect.Play(parent, parent.position, parent.rotation);

			m_aboveWaterMovementEffectController.Intensity	= 0.0f;
			m_belowWaterMovementEffectController.Intensity	= 0.0f;
		}

		override protected void OnDestroy()
		{			
			base.OnDestroy();

			if (m_aboveWaterMovementEffectController != null)
			{
				m_aboveWaterMovementEffectController.FadeAway(0.0f);
				m_aboveWaterMovementEffectController = null;
			}

			if (m_belowWaterMovementEffectController != null)
			{
				m_belowWaterMovementEffectController.FadeAway(0.0f);
				m_belowWaterMovementEffectController = null;
			}
		}
		
		protected override void Update()
		{
			base.Update();
            
			float speed = Vector3.Magnitude(m_velocityDetector.GetSmoothedVelocity());
			float depth = m_waterDetector.Depth;
			// Each hint is the value that maps to full scale; larger speeds or depths are clamped
			// to 1.
			float speedScalar = Mathf.Clamp(speed / m_maxSpeedHint, 0.0f, 1.0f);
            float depthScalar = Mathf.Clamp(depth / m_maxDepthHint, 0.0f, 1.0f);
			
			// The two intensities always sum to speedScalar, crossfading by depth. Speed 0.75 with
			// hint 1.5 gives 0.5, and depth 2.5 with hint 5 gives 0.5, so each effect gets 0.25.
			// At depth 5 or more the above-water effect is 0.
			m_aboveWaterMovementEffectController.Intensity = speedScalar * (1.0f - depthScalar);
			m_belowWaterMovementEffectController.Intensity = speedScalar * (0.0f + depthScalar);
		}
		#endregion

		public void OnPreCache()
		{
			if (m_aboveWaterMovementEffectController != null)
			{
				// DestroyImmediate removes the effect object at once instead of fading it as
				// OnDestroy does.
				GameObject.DestroyImmediate(m_aboveWaterMovementEffectController.gameObject);
				m_aboveWaterMovementEffectController = null;
			}

			if (m_belowWaterMovementEffectController != null)
			{
				GameObject.DestroyImmediate(m_belowWaterMovementEffectController.gameObject);
				m_belowWaterMovementEffectController = null;
			}
		}

		public void OnPostCache()
        {
            Transform transform = this.gameObject.GetComponent<Transform>();

            // Each effect is recreated only if OnPreCache cleared it, so calling this twice does
            // not duplicate effects.
            if (m_aboveWaterMovementEffectController == null)
            {
                m_aboveWaterMovementEffectController        = m_aboveWaterMovementEffect.Play(transform, transform.position, transform.rotation);
                m_aboveWaterMovementEffectController.Intensity = 0.0f;
            }

            if (m_belowWaterMovementEffectController == null)
            {
                m_belowWaterMovementEffectController        = m_belowWaterMovementEffect.Play(transform, transform.position, transform.rotation);
                m_belowWaterMovementEffectController.Intensity = 0.0f;
            }
        }
    }
}
