/*
 * Plays an Effect at this GameObject's transform and keeps at most one live EffectController for
 * it, starting on enable and stopping on disable when those flags are set. It also tears the
 * effect down before a cache pass and replays it afterwards through the Restorable hooks.
 */
using UnityEngine;
using NeverAlone;

namespace MIVIRO
{
	[ExecuteInEditMode]
	public class EffectSource: MonoBehaviour, Restorable
	{
		#region Fields (Inspector)
		[SerializeField]
		private Effect	m_effect		= null;
		[SerializeField]
		private bool	m_playOnEnable	= true;
		[SerializeField]
		private bool	m_stopOnDisable	= true;
		#endregion

		#region Fields (Private)
		private Transform		m_observedTransform	= null;
		private EffectController		m_effectController	= null;
		private bool			m_hasStarted		= false;
		private bool			m_wasPlaying		= false;
		#endregion

		public bool IsPlaying { get { return(m_effectController != null); } }

		public void Play()
		{
			if(m_effect == null) { throw new System.ArgumentNullException("m_effect"); }
			Stop();
			// Relies on m_observedTransform, which is set only while the component is enabled.
			m_effectController = m_effect.Play(m_observedTransform, m_observedTransform.position, m_observedTransform.rotation);
		}
		
		public void Stop()
		{
			if(IsPlaying)
			{
				ObjectPoolController.Destroy(m_effectController.gameObject);
				m_effectController = null;
			}
		}

		#region Methods (Unity)
		private void OnEnable()
		{		
			m_observedTransform = this.gameObject.GetComponent<Transform>();

			// m_hasStarted stays false until Start, so the OnEnable that precedes Start does not
			// play; Start then calls this method to play once.
			if(m_playOnEnable && m_hasStarted)
			{
				Play();
			}
		}
		
		private void Start()
		{
			if(m_playOnEnable)
			{
				m_hasStarted = true;
				OnEnable();
			}
		}
		
		private void OnDisable()
		{
			if(m_stopOnDisable) { Stop(); }
            m_observedTransform = null;
		}
		#endregion

		public void OnPreCache()
		{
			if (IsPlaying)
			{
				GameObject.DestroyImmediate(m_effectController.gameObject);
                m_effectController = null;
				// Remembered so that OnPostCache replays only an effect that was actually playing.
				m_wasPlaying = true;
			}
		}

		public void OnPostCache()
		{
			if (m_wasPlaying)
			{
				Play();
				m_wasPlaying = false;
			}
		}
	}
}
