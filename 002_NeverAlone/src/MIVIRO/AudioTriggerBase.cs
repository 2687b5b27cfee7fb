using UnityEngine;

namespace MIVIRO
{
	/// <summary>
	/// Base of the audio triggers: it keeps the trigger's collider and the scene's audio listener,
	/// and offers the box arithmetic that places a sound relative to the listener.
	/// </summary>
	public class AudioTriggerBase : MonoBehaviour
	{
		private Collider m_collider;
		private AudioListener m_listener;

		protected virtual void Awake()
		{
			m_collider = GetComponent<Collider>();
		}

		protected virtual void OnDestroy()
		{
			m_collider = null;
			m_listener = null;
		}

		protected Collider Collider { get { return m_collider; } }

		/// <summary>
		/// The scene's audio listener, looked up again once the last one is gone.
		/// </summary>
		protected AudioListener Listener
		{
			get
			{
				if (m_listener == null)
					m_listener = (AudioListener)FindObjectOfType(typeof(AudioListener));
				return m_listener;
			}
		}

		/// <summary>
		/// The box with its extents changed by delta on each axis, never below zero: (-15,-15,-15)
		/// shrinks a box by 15 on every side.
		/// </summary>
		protected static Bounds AdjustBounds(Bounds bounds, Vector3 delta)
		{
			Vector3 extents = Vector3.Max(bounds.extents + delta, Vector3.zero);
			return new Bounds(bounds.center, extents * 2.0f);
		}

		/// <summary>
		/// The point of the box nearest point; point itself when it lies inside.
		/// </summary>
		protected static Vector3 ClosestPointOnAabb(Vector3 point, Bounds bounds)
		{
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			return new Vector3(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y), Mathf.Clamp(point.z, min.z, max.z));
		}
	}
}
