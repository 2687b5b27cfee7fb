/*
 * Adds a creak effect to the show, idle and hide effects inherited from SpiritEffectsController,
 * with the creak's intensity following how fast the source bone moves. The creak is started in
 * Start and faded on destroy. It is destroyed before a cache pass and recreated after it.
 */
using UnityEngine;
using NeverAlone;

namespace MIVIRO
{
	public class SpiritBranchEffectsController : SpiritEffectsController, Restorable
	{
        #region Fields (Inspector)
        [SerializeField]
		private Effect m_creakEffect = null;
        #endregion

        #region Fields (Inspector)
        [SerializeField]
        [Range(0.1f, 5.0f)]
        private float m_creakMaxSpeedHint = 3.0f;
        #endregion


        private Vector3 m_prevPosition = Vector3.zero;
        private EffectController m_creakEffectController = null;


        #region Methods (Restorable)
        public void OnPreCache()
        {
            if (m_creakEffectController != null)
            {
                GameObject.DestroyImmediate(m_creakEffectController.gameObject);
                m_creakEffectController = null;
            }
        }

		public void OnPostCache()
		{
			PlayCreakEffect();
		}
        #endregion


        #region Methods (Unity)
        protected override void Awake()
		{
			base.Awake();

            DebugTools.Assert(m_creakEffect != null,
                "SpiritBranchEffectsController - m_creakEffect is null!");
        }

		protected override void OnDestroy()
		{
            base.OnDestroy();

			StopCreakEffect();
		}

		private void Start()
		{
            m_prevPosition = SourceBone.position;

			PlayCreakEffect();
		}

		private void Update()
		{
			// Skipping frames with zero delta time avoids dividing by zero, for example while time
			// is stopped.
			if (Time.deltaTime != 0.0f)
			{
				Vector3 posDiff		= SourceBone.position - m_prevPosition;
				float   speed		= Vector3.Magnitude(posDiff) / Time.deltaTime;
				// Not clamped: a bone speed of 6 units/s with the default hint of 3 gives
				// intensity 2.
				m_creakEffectController.Intensity = speed / m_creakMaxSpeedHint;
				// Equivalent to storing the current bone position.
				m_prevPosition += posDiff;
			}
		}
        #endregion


        private void PlayCreakEffect()
        {
            // Does nothing if a creak is already running, so OnPostCache cannot start a second
            // one.
            if (m_creakEffectController == null)
            {
                m_creakEffectController = m_creakEffect.Play(SourceBone, SourceBone.position, SourceBone.rotation);
                m_creakEffectController.Intensity = 0.0f;
            }
        }

        private void StopCreakEffect()
        {
            if (m_creakEffectController != null)
            {
                m_creakEffectController.FadeAway(0.0f);
                m_creakEffectController = null;
            }
        }
    }
}
