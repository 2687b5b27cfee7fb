/*
 * Stretches the object's X scale to the camera's aspect ratio, once, at Start.
 */
using UnityEngine;

namespace NeverAlone
{
	public class SyncScaleToCameraAspect : MonoBehaviour {

		public Camera		m_camera;

		void Start()
		{
			Sync();
		}

		void Sync()
		{
			transform.localScale =  new Vector3( m_camera.aspect, 1, 1);
		}
	}
}
