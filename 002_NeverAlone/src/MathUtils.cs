using UnityEngine;

/// <summary>
/// Small maths helpers shared by the triggers, AI and CES tasks.
/// </summary>
public static class MathUtils
{
	public enum AxisDirection
	{
		X_Axis,
		Y_Axis,
		Z_Axis,
	}

	/// <summary>
	/// Whether a point lies inside simple volumes given in world space.
	/// </summary>
	public static class IntersectionTest
	{
		/// <summary>
		/// An axis-aligned box given by its centre and half extents.
		/// </summary>
		public static bool CheckPointInBoundingBox(Vector3 point, Vector3 center, Vector3 halfExtents)
		{
			Vector3 d = point - center;
			return Mathf.Abs(d.x) <= halfExtents.x && Mathf.Abs(d.y) <= halfExtents.y && Mathf.Abs(d.z) <= halfExtents.z;
		}

		public static bool CheckPointInBoundingSphere(Vector3 point, Vector3 center, float radius)
		{
			return (point - center).sqrMagnitude <= radius * radius;
		}

		/// <summary>
		/// A capsule given by the centres of its two end caps and its radius.
		/// </summary>
		public static bool CheckPointInBoundingCapsule(Vector3 point, Vector3 capA, Vector3 capB, float radius)
		{
			Vector3 axis = capB - capA;
			float lengthSq = axis.sqrMagnitude;
			float t = lengthSq > 0.0f ? Mathf.Clamp01(Vector3.Dot(point - capA, axis) / lengthSq) : 0.0f;
			Vector3 closest = capA + axis * t;
			return (point - closest).sqrMagnitude <= radius * radius;
		}
	}

	public static bool Approximately(float a, float b, float epsilon)
	{
		return Mathf.Abs(a - b) <= epsilon;
	}

	public static float Square(float value)
	{
		return value * value;
	}

	/// <summary>
	/// The value moved by a random amount of up to the given percent of itself, either way; for
	/// example 10 with 20 gives a value from 8 to 12.
	/// </summary>
	public static float RandomAdjustByPercentage(float value, float percent)
	{
		return value + value * Random.Range(-percent, percent) / 100.0f;
	}
}
