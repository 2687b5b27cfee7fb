using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Raycast layer masks by the game's layer names, and a sort of hits by distance.
/// </summary>
public static class PhysicsUtils
{
	/// <summary>
	/// Everything but triggers and what ignores raycasts.
	/// </summary>
	public static int IgnoreTriggersMask
	{
		get { return ~LayerMask.GetMask("Triggers", "Ignore Raycast"); }
	}

	/// <summary>
	/// Everything but characters (players and enemies), triggers and what ignores raycasts.
	/// </summary>
	public static int IgnoreCharactersMask
	{
		get { return ~LayerMask.GetMask("Characters", "Enemies", "Triggers", "Ignore Raycast"); }
	}

	/// <summary>
	/// Everything but enemies, triggers and what ignores raycasts, so players can be hit.
	/// </summary>
	public static int IgnoreEnemiesMask
	{
		get { return ~LayerMask.GetMask("Enemies", "Triggers", "Ignore Raycast"); }
	}

	/// <summary>
	/// The surfaces that give surface effects: the ground and water.
	/// </summary>
	public static int SurfaceEffectMask
	{
		get { return LayerMask.GetMask("Default", "Water"); }
	}

	public class RaycastHitDistanceComparer : IComparer<RaycastHit>
	{
		public int Compare(RaycastHit a, RaycastHit b)
		{
			return a.distance.CompareTo(b.distance);
		}
	}
}
