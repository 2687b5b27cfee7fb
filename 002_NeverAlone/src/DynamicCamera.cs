using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The gameplay camera. It looks at the middle of its bounded objects (the players whose bound
/// flags are set, and the objects kept on screen) plus the look-at offset, sits at the position
/// offset from there, pulled back far enough to keep them all in view with m_screenPadding to
/// spare, and eases toward that pose at m_lerpSpeed. The CES lock offsets are added to the offsets;
/// with OverrideDynamicOffsets only they apply. With CalculateValuesOnly it only computes the pose
/// (for a transition), and with Follow off it holds still. While extents are enforced, a player
/// reaching the screen edge on such an axis, or coming back, raises CameraExtentsReached.
/// </summary>
public class DynamicCamera : MonoBehaviour
{
	[System.Serializable]
	public class Offsets
	{
		public Vector3 m_offsetPosition = new Vector3(0.0f, 2.0f, -12.0f);
		/// <summary>
		/// Euler angles added to the look rotation.
		/// </summary>
		public Vector3 m_offsetRotation;
		public Vector3 m_offsetLookat = new Vector3(0.0f, 1.0f, 0.0f);
		public Vector3 m_offsetPositionLock;
		public Vector3 m_offsetRotationLock;
		public Vector3 m_offsetLookatLock;
	}

	public Offsets m_offset = new Offsets();
	public float m_lerpSpeed = 3.0f;
	/// <summary>
	/// Vertical field of view for a 16:9 screen; AspectRatio converts it for the device.
	/// </summary>
	public float m_fov = 40.0f;
	public float m_focalSize = 0.5f;
	public float m_aperture = 0.5f;
	public float m_screenPadding = 2.0f;

	public bool m_boundGirlPlayer = true;
	public bool m_boundCompanionPlayer = true;
	public List<GameObject> m_keepOnScreen = new List<GameObject>();

	public bool m_enforceXExtents = false;
	public bool m_enforceYExtents = false;

	public Vector3 m_shakePositionOffset = Vector3.zero;
	public Vector3 m_shakeRotationOffset = Vector3.zero;

	private bool m_follow = true;
	private bool m_hasPose = false;
	private Vector3 m_lookat;
	private Vector3 m_position;
	private Quaternion m_rotation = Quaternion.identity;
	private bool[] m_offscreenX = new bool[2];
	private bool[] m_offscreenY = new bool[2];

	public bool CalculateValuesOnly { get; set; }

	public bool OverrideDynamicOffsets { get; set; }

	public bool Follow
	{
		get { return m_follow; }
		set { m_follow = value; }
	}

	public bool EnforceXExtents
	{
		get { return m_enforceXExtents; }
		set { m_enforceXExtents = value; }
	}

	public bool EnforceYExtents
	{
		get { return m_enforceYExtents; }
		set { m_enforceYExtents = value; }
	}

	public Vector3 LookatDynamic
	{
		get { return m_lookat; }
	}

	public Vector3 PositionDynamic
	{
		get { return m_position; }
	}

	public Quaternion RotationDynamic
	{
		get { return m_rotation; }
	}

	public float DynamicFov
	{
		get { return m_fov; }
	}

	public float FocalSizeDynamic
	{
		get { return m_focalSize; }
	}

	/// <summary>
	/// The distance from the camera to what it looks at.
	/// </summary>
	public float FocalLengthDynamic
	{
		get { return Vector3.Distance(m_position, m_lookat); }
	}

	public float ApertureDynamic
	{
		get { return m_aperture; }
	}

	/// <summary>
	/// A player sets its bound flag; any other object is kept on screen.
	/// </summary>
	public void AddBoundedObject(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		if (obj == PlayerManager.GetPlayer(ActorType.Girl))
		{
			m_boundGirlPlayer = true;
		}
		else if (obj == PlayerManager.GetPlayer(ActorType.Companion))
		{
			m_boundCompanionPlayer = true;
		}
		else if (!m_keepOnScreen.Contains(obj))
		{
			m_keepOnScreen.Add(obj);
		}
	}

	public void RemoveBoundedObject(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		if (obj == PlayerManager.GetPlayer(ActorType.Girl))
		{
			m_boundGirlPlayer = false;
		}
		else if (obj == PlayerManager.GetPlayer(ActorType.Companion))
		{
			m_boundCompanionPlayer = false;
		}
		else
		{
			m_keepOnScreen.Remove(obj);
		}
	}

	/// <summary>
	/// After a load: forgets lost objects and starts again at the players' pose.
	/// </summary>
	public void DynamicSetup()
	{
		m_keepOnScreen.RemoveAll(o => o == null);
		m_follow = true;
		MoveToPlayer();
	}

	/// <summary>
	/// Jumps straight to the pose for the bounded objects, without easing.
	/// </summary>
	public void MoveToPlayer()
	{
		m_hasPose = false;
		Calculate(1.0f);
		if (!CalculateValuesOnly)
		{
			Apply();
		}
	}

	void LateUpdate()
	{
		if (!m_follow)
		{
			return;
		}
		Calculate(Time.deltaTime * m_lerpSpeed);
		if (!CalculateValuesOnly)
		{
			Apply();
		}
		CheckExtents(0, ActorType.Girl);
		CheckExtents(1, ActorType.Companion);
	}

	private void Calculate(float lerp)
	{
		List<Vector3> points = new List<Vector3>();
		GameObject girl = PlayerManager.GetPlayer(ActorType.Girl);
		GameObject companion = PlayerManager.GetPlayer(ActorType.Companion);
		if (m_boundGirlPlayer && girl != null)
		{
			points.Add(girl.transform.position);
		}
		if (m_boundCompanionPlayer && companion != null)
		{
			points.Add(companion.transform.position);
		}
		foreach (GameObject obj in m_keepOnScreen)
		{
			if (obj != null)
			{
				points.Add(obj.transform.position);
			}
		}
		if (points.Count == 0)
		{
			return;
		}

		Bounds bounds = new Bounds(points[0], Vector3.zero);
		foreach (Vector3 p in points)
		{
			bounds.Encapsulate(p);
		}

		bool useBase = !OverrideDynamicOffsets;
		Vector3 lookatOffset = (useBase ? m_offset.m_offsetLookat : Vector3.zero) + m_offset.m_offsetLookatLock;
		Vector3 positionOffset = (useBase ? m_offset.m_offsetPosition : Vector3.zero) + m_offset.m_offsetPositionLock;
		Vector3 rotationOffset = (useBase ? m_offset.m_offsetRotation : Vector3.zero) + m_offset.m_offsetRotationLock;

		// Pulled back along the offset until the spread of the bounded objects fits the view.
		Camera cam = GetComponent<Camera>();
		float aspect = cam != null ? cam.aspect : 16.0f / 9.0f;
		float halfHeight = Mathf.Max(bounds.extents.y, bounds.extents.x / aspect) + m_screenPadding;
		float needed = halfHeight / Mathf.Tan(m_fov * 0.5f * Mathf.Deg2Rad);
		if (positionOffset.sqrMagnitude > 0.0f && positionOffset.magnitude < needed)
		{
			positionOffset = positionOffset.normalized * needed;
		}

		Vector3 idealLookat = bounds.center + lookatOffset;
		Vector3 idealPosition = idealLookat + positionOffset;
		if (!m_hasPose)
		{
			lerp = 1.0f;
			m_hasPose = true;
		}
		m_lookat = Vector3.Lerp(m_lookat, idealLookat, lerp);
		m_position = Vector3.Lerp(m_position, idealPosition, lerp);

		Vector3 dir = m_lookat - m_position;
		Quaternion look = dir.sqrMagnitude > 0.0f ? Quaternion.LookRotation(dir) : Quaternion.identity;
		m_rotation = look * Quaternion.Euler(rotationOffset);
	}

	private void Apply()
	{
		transform.position = m_position + m_shakePositionOffset;
		transform.rotation = m_rotation * Quaternion.Euler(m_shakeRotationOffset);
	}

	private void CheckExtents(int index, ActorType type)
	{
		Camera cam = GetComponent<Camera>();
		GameObject player = PlayerManager.GetPlayer(type);
		if (cam == null || player == null)
		{
			return;
		}

		Vector3 viewport = cam.WorldToViewportPoint(player.transform.position);
		bool offX = m_enforceXExtents && (viewport.x <= 0.0f || viewport.x >= 1.0f);
		bool offY = m_enforceYExtents && (viewport.y <= 0.0f || viewport.y >= 1.0f);
		if (offX == m_offscreenX[index] && offY == m_offscreenY[index])
		{
			return;
		}
		m_offscreenX[index] = offX;
		m_offscreenY[index] = offY;

		Vector3 pixels = cam.WorldToScreenPoint(player.transform.position);
		GameEventManager.Instance.FireEvent(GameEvent.CameraExtentsReached, gameObject,
			new PlayerExtentsArgs(player, new Vector2(pixels.x, pixels.y), new Vector2(player.transform.position.x, player.transform.position.y), offX, offY));
	}
}
