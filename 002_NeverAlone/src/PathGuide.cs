using UnityEngine;

/// <summary>
/// The path that characters and cameras follow: a Bezier curve, its own unless another is set.
/// </summary>
public class PathGuide : MonoBehaviour
{
	public BezierCurve m_spline;

	public BezierCurve GetSpline()
	{
		if (m_spline == null)
		{
			m_spline = GetComponent<BezierCurve>();
		}
		return m_spline;
	}

	public void SetSpline(BezierCurve spline)
	{
		m_spline = spline;
	}
}
