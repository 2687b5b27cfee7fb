/*
 * Keeps the last awakened targeting camera in a static field, with Camera.main as the fallback,
 * and projects screen points onto the depth plane of a given object.
 */
using UnityEngine;

namespace NeverAlone
{
	[RequireComponent(typeof(Camera))]
	public class TargettingCamera : MonoBehaviour {

		private static Camera m_targetingCamera;

		private static Camera get {

			get{

				if( m_targetingCamera == null )
				{
					return Camera.main;
				}
				return m_targetingCamera;
			}
		}

		public static Vector3 ScreenToWorldPointAtDepthOf( Vector2 screen, Transform obj )
		{
			Camera camera = get;

			Vector3 screenposWithZ = screen;

			// The depth is measured along the camera's view axis.
			screenposWithZ.z = camera.transform.InverseTransformPoint( obj.position ).z;

			return camera.ScreenToWorldPoint( screenposWithZ );
		}

		void Awake()
		{
			m_targetingCamera = GetComponent<Camera>();
		}

		void OnDestroy()
		{
			m_targetingCamera = null;
		}
	}
}
