/*
 * Spawns a one-shot visual and audio effect at a position and returns the EffectController that
 * manages it. When a controller prefab is assigned, Play hands off to PlayExperimental, which
 * takes an instance from the object pool. Otherwise Play builds a fresh GameObject and
 * instantiates under it one particle system and one decal chosen from the banks. It then starts
 * the audio item on that object and adds an EffectController.
 */
using UnityEngine;
using NeverAlone;

namespace MIVIRO
{
	public class Effect : ScriptableObject
	{
		[SerializeField]
		private string					m_audioItemId		= null;
		[SerializeField]
		private ParticleSystemBank		m_particleSystemBank= null;
		[SerializeField]
		private DecalBank				m_decalBank			= null;
		[SerializeField]
		private EffectController		m_effectControllerPf= null;


		public EffectController Play()
		{
			// No parent, world origin, identity rotation.
			return(Play(null, Vector3.zero, Quaternion.identity));
		}

		public EffectController Play(Transform parent, Vector3 position, Quaternion rotation)
		{
			if (m_effectControllerPf != null)
			{
				return(PlayExperimental(parent, position, rotation));
			}
            
            EffectController effectController = null;
            
            // Position and rotation are set before parenting, and assigning transform.parent keeps
            // the world pose, so the effect appears exactly where requested.
            GameObject effectGO = new GameObject("Effect (" + this.name + ")");
            effectGO.transform.position = position;
            effectGO.transform.rotation = rotation;
            effectGO.transform.parent   = parent;

            ParticleSystem particles    = (m_particleSystemBank != null) ? m_particleSystemBank.SelectNext() : null;
            GameObject     decal        = (m_decalBank          != null) ? m_decalBank.SelectNext()          : null;

			if (particles != null)
			{
				GameObject instance = ((ParticleSystem)GameObject.Instantiate(particles)).gameObject;
				// The instance has no parent yet, so these values are its prefab pose; reapplying
				// them after reparenting turns that pose into an offset from the effect object.
				Vector3  pos  = instance.transform.localPosition;
				Quaternion rot = instance.transform.localRotation;
				instance.transform.parent 		= effectGO.transform;
				instance.transform.localPosition	= pos;
				instance.transform.localRotation	= rot;
			}

			if (decal != null)
			{
                GameObject instance = (GameObject)GameObject.Instantiate(decal);
				Vector3		pos		= instance.transform.localPosition;
				Quaternion	rot		= instance.transform.localRotation;
				instance.transform.parent          	= effectGO.transform;
				instance.transform.localPosition	= pos;
				instance.transform.localRotation	= rot;
			}
            
            if (!string.IsNullOrEmpty(m_audioItemId))
            {
                AudioController.Play(m_audioItemId, effectGO.transform);
            }

            effectController = effectGO.AddComponent<EffectController>();

            return(effectController);
		}

		/*
		 * 
		 * EXPERIMENTAL!!!!!!
		 * 
		 */
		public EffectController PlayExperimental(Transform parent, Vector3 position, Quaternion rotation)
		{
			EffectController effectController = null;

			// The banks are not used on this path; only the prefab instance and the audio item are
			// played.
			GameObject effectGO = ObjectPoolController.Instantiate(m_effectControllerPf.gameObject, position, rotation);
			effectGO.transform.parent   = parent;

			if (!string.IsNullOrEmpty(m_audioItemId))
			{
				AudioController.Play(m_audioItemId, effectGO.transform);
			}

			effectController = effectGO.GetComponent<EffectController>();

			return(effectController);
		}
	}
}
