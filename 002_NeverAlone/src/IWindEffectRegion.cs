using UnityEngine;

/// <summary>
/// A region that blows wind along X: its direction, its velocity at an X position, and its top
/// speed.
/// </summary>
public interface IWindEffectRegion
{
	bool WindIsForwardDirection();
	Vector3 GetCurrentWindVelocity(float pos);
	float GetMaxSpeed();
}
