/*
 * Copies the field of view from another camera, which defaults to Camera.main when none is
 * assigned. The copy happens in LateUpdate so it picks up changes made during Update.
 */
using UnityEngine;


namespace NeverAlone
{
	[RequireComponent(typeof(Camera))]
	public class SyncCameraPerspective : MonoBehaviour {

		public Camera	m_syncToCamera;

		private Camera	m_camera;

		void Start () {

			m_camera = GetComponent<Camera>();

			if( m_syncToCamera == null )
			{
				m_syncToCamera = Camera.main;
			}
		}
		
		void LateUpdate () {

			if( m_camera.fieldOfView != m_syncToCamera.fieldOfView )
			{
				m_camera.fieldOfView = m_syncToCamera.fieldOfView;
			}
		}
	}
}
