using UnityEngine;

namespace NeverAlone
{
	[RequireComponent(typeof(Camera))]
	public class CameraFrustumAtDepth : MonoBehaviour 
	{
		[SerializeField]
		public Transform m_focalObject;
		
		public Transform focalObject
		{
			get { return m_focalObject; }
			set { m_focalObject = value; }
		}
		
		/// <summary>
		/// Frustum bounds are recalculated when requested. alternatively, you can
		/// call EnsureUpdatedForCurrentFrame before checking intersections on CameraFrustumAtDepth
		/// objects inside your update loop to ensure 
		/// </summary>
		public bool Intersects(Bounds b)
		{
			return b.Intersects(bounds);
		}
		
		public Bounds bounds
		{
			get; private set;
		}
		
		private Camera m_camera;
		
		[SerializeField]
		public float m_depthOfBounds = 1.0f;
		
		[SerializeField]
		public bool m_drawGizmos = true;
		
		[SerializeField]
		public Color m_gizmoColor = Color.yellow;
		
		/// <summary>
		/// This member is used to prevent multiple costly calls to UpdateFrustumBounds
		/// by keeping track of the frame we last recalculated on.
		/// </summary>
		int m_lastUpdateFrame = -1;
		
		public void EnsureUpdatedForCurrentFrame()
		{
			// Time.frameCount only increases, so this recalculates at most once per frame, whether
			// Update or another script asks first.
			if (m_lastUpdateFrame < Time.frameCount)
			{
				UpdateFrustumBounds();
				m_lastUpdateFrame = Time.frameCount;	
			}
		}
		
		void Awake()
		{
			m_camera = GetComponent<Camera>();
		}
		
		void Update()
		{
			EnsureUpdatedForCurrentFrame();
		}
		
		void UpdateFrustumBounds()
		{
			bounds = FrustumBoundsAtDepthOfFocalObject(m_camera, focalObject, m_depthOfBounds);
		}
		
		/// <summary>
		/// This static method provides a way to simply calculate the frustum bounds of a camera.
		/// </summary>
		/// <returns>
		/// A <see cref="Bounds"/>
		/// </returns>
		/// <param name='c'>
		/// A <see cref="Camera"/>
		/// </param>
		/// <param name='focalObj'>
		/// The projection bounds are projected forward a distance of ObjectSpace(focalObj.position).z, 
		/// where c.nearClipPlane is used when focalObj is null.
		/// </param>
		public static Bounds FrustumBoundsAtDepthOfFocalObject(Camera c, Transform focalObj, float depthOfBounds = 1.0f)
		{
			Transform camTransform = c.transform;

			float depth;
			if (focalObj == null)
			{
				depth = c.nearClipPlane;
			}
			else
			{
				// Depth is the focal object's distance along the camera's forward axis in camera
				// space, not its straight-line distance.
				Vector3 objLocalPos = camTransform.InverseTransformPoint( focalObj.position );
				depth = objLocalPos.z;
			}
			
			// Example: fieldOfView 60 at depth 10 gives height 2 * 10 * tan(30°) ≈ 11.55. With
			// aspect 16/9 the width is about 20.53.
			float height = 2f * depth * Mathf.Tan( c.fieldOfView * 0.5f * Mathf.Deg2Rad );
			float width = height * c.aspect;
			
			// The box is axis-aligned and centred depth units ahead of the camera, so camera
			// rotation is not reflected in its extents. Its z size is depthOfBounds, not any
			// frustum depth.
			return new Bounds(camTransform.position + camTransform.forward * depth, new Vector3(width, height, depthOfBounds));
		}
		
		void OnDrawGizmos()
		{
			if (!m_drawGizmos)
				return;
			
			Gizmos.color = m_gizmoColor;
			// Gizmos.DrawWireCube doesn't seem to care about rotation, but that's okay for
			// all of our current purposes.
			Gizmos.DrawWireCube(bounds.center, bounds.size);
		}
	}
}
