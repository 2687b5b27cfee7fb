using UnityEngine;

/// <summary>
/// The deck of a boat: riders are parented to it, and a centre section of m_centerSectionWidth
/// world units around the trigger's centre is where characters are soft-locked.
/// </summary>
public class BoatTrigger : AutoparentCharacter
{
	public float m_centerSectionWidth = 1.0f;

	public bool IsObjectInCenterSection(Transform obj)
	{
		return IsObjectInCenterSection(obj.position);
	}

	public bool IsObjectInCenterSection(Vector3 pos)
	{
		float centerX = (GetMinBound().x + GetMaxBound().x) * 0.5f;
		return Mathf.Abs(pos.x - centerX) <= m_centerSectionWidth * 0.5f;
	}

	/// <summary>
	/// -1 at the rear edge, 0 at the centre, 1 at the front edge (along X).
	/// </summary>
	public float GetCenterProximity(Transform obj)
	{
		float halfWidth = (GetMaxBound().x - GetMinBound().x) * 0.5f;
		if (halfWidth <= 0.0f)
		{
			return 0.0f;
		}
		float centerX = GetMinBound().x + halfWidth;
		return Mathf.Clamp((obj.position.x - centerX) / halfWidth, -1.0f, 1.0f);
	}
}
