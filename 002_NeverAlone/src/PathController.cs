using UnityEngine;

/// <summary>
/// Keeps an object on its path guide while Following. In Constrain mode the object moves freely
/// along X and the path sets the other axes at that X each frame; in Follow mode it is moved along
/// the path by MoveOnSpline or placed by PathPercentage. Axes marked ignoreCurve keep the object's
/// own value. With Orienting, moves along the path turn the object to face its way.
/// </summary>
public class PathController : MonoBehaviour
{
	public enum MoveMode
	{
		Constrain,
		Follow,
	}

	public PathGuide pathGuide;
	public MoveMode m_movementMode = MoveMode.Constrain;
	public bool ignoreCurveX = false;
	public bool ignoreCurveY = true;
	public bool ignoreCurveZ = false;

	private bool m_following = true;
	private bool m_orienting = false;
	private float m_pathPercentage = 0.0f;

	public MoveMode MovementMode
	{
		get { return m_movementMode; }
		set { m_movementMode = value; }
	}

	public bool Following
	{
		get { return m_following; }
		set { m_following = value; }
	}

	public bool Orienting
	{
		get { return m_orienting; }
		set { m_orienting = value; }
	}

	private BezierCurve Spline
	{
		get { return pathGuide != null ? pathGuide.GetSpline() : null; }
	}

	/// <summary>
	/// Where the object is along the path, from 0 to 1; setting it places the object there.
	/// </summary>
	public float PathPercentage
	{
		get { return m_pathPercentage; }
		set
		{
			m_pathPercentage = Mathf.Clamp01(value);
			PlaceOnPath();
		}
	}

	public void ResetPathPercentage(bool reverse)
	{
		PathPercentage = reverse ? 1.0f : 0.0f;
	}

	/// <summary>
	/// Moves the object the given distance along the path (negative goes back).
	/// </summary>
	public void MoveOnSpline(float distance)
	{
		BezierCurve spline = Spline;
		if (!m_following || spline == null)
		{
			return;
		}
		float length = spline.Length;
		if (length <= 0.0f)
		{
			return;
		}
		Vector3 before = transform.position;
		PathPercentage = m_pathPercentage + distance / length;
		Vector3 step = transform.position - before;
		if (m_orienting && step.sqrMagnitude > 0.0f)
		{
			transform.rotation = Quaternion.LookRotation(step);
		}
	}

	void LateUpdate()
	{
		BezierCurve spline = Spline;
		if (!m_following || m_movementMode != MoveMode.Constrain || spline == null)
		{
			return;
		}
		m_pathPercentage = spline.FindPercentageFromPosition(transform.position, true);
		PlaceOnPath();
	}

	private void PlaceOnPath()
	{
		BezierCurve spline = Spline;
		if (!m_following || spline == null)
		{
			return;
		}
		Vector3 p = spline.CalculateSplinePointFromPercentage(m_pathPercentage);
		Vector3 pos = transform.position;
		if (!ignoreCurveX) pos.x = p.x;
		if (!ignoreCurveY) pos.y = p.y;
		if (!ignoreCurveZ) pos.z = p.z;
		transform.position = pos;
	}
}
