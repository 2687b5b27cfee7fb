using UnityEngine;

namespace MIVIRO
{
	/// <summary>
	/// One camera setup that the transition controller blends from or to: dynamic, locked to a
	/// position (m_transform) or locked to a target (m_lookat with offsets and a lerp speed), with
	/// its field of view and depth of field (zero means unset). A class, because the transition
	/// controller keeps the reference and writes the smoothing state and defaults through it.
	/// </summary>
	public class CameraInfo
	{
		public CameraState m_state = CameraState.Dynamic;

		public Transform m_transform;
		public Transform m_lookat;
		public Vector3 m_offsetLookat;
		public Vector3 m_offsetPosition;
		public float m_lerpSpeed;

		public Vector3 m_prevPositionLock;
		public Vector3 m_prevLookatLock;
		public Vector3 m_initPosition;
		public Quaternion m_initRotation = Quaternion.identity;

		public float m_fov;
		public float m_focalSize;
		public float m_focalLength;
		public float m_aperture;
		public Transform m_focusTarget;
	}
}
