/*
 * Extension methods that let GameObjects and Components call the ZoneObjects live-object queries
 * directly. Each one forwards its arguments unchanged, and the Component overloads pass the
 * component's GameObject, so the search covers that object and its children.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NeverAlone;

public static class ZoneObjectsExtensions
{
	public static bool IsLive(this GameObject go)
	{
		return NeverAlone.ZoneObjects.IsLive(go);
	}

	public static bool IsLive(this Component c)
	{
		return NeverAlone.ZoneObjects.IsLive(c);
	}

	/// <summary>
	/// Uses the ZoneObjects cached per-type list, so the caller supplies only the callback.
	/// </summary>
	public static void VisitLive<T>(this GameObject root, Action<T> visit) where T : Component
	{
		ZoneObjects.VisitLive<T>(root, visit);
	}
	
	public static void VisitLive<T>(this Component root, Action<T> visit) where T : Component
	{
		ZoneObjects.VisitLive<T>(root.gameObject, visit);
	}

	/// <summary>
	/// Only the first live match, in GetComponentsInChildren order, reaches the callback, and
	/// nothing is called when none is live.
	/// </summary>
	public static void VisitFirstLive<T>(this GameObject root, Action<T> visit) where T : Component
	{
		ZoneObjects.VisitFirstLive<T>(root, visit);
	}
	
	public static void VisitFirstLive<T>(this Component root, Action<T> visit) where T : Component
	{
		ZoneObjects.VisitFirstLive<T>(root.gameObject, visit);
	}

	/// <summary>
	/// Visits the live components first and then every component, inactive ones included.
	/// </summary>
	public static void VisitAll<T>(this GameObject root, Action<T> visit) where T : Component
	{
		ZoneObjects.VisitAll<T>(root, visit);
	}
	
	public static void VisitAll<T>(this Component root, Action<T> visit) where T : Component
	{
		ZoneObjects.VisitAll<T>(root.gameObject, visit);
	}

	/// <summary>
	/// A null worklist is replaced by a new list, and a non-null one is cleared before filling, so
	/// its earlier contents are lost.
	/// </summary>
	public static void GetLive<T>(this GameObject root, ref List<T> worklist) where T : Component
	{
		ZoneObjects.GetLive<T>(root, ref worklist);
	}
	
	public static void GetLive<T>(this Component root, ref List<T> worklist) where T : Component
	{
		ZoneObjects.GetLive<T>(root.gameObject, ref worklist);
	}

	/// <summary>
	/// Returns null when nothing under root is live.
	/// </summary>
	public static T GetFirstLive<T>(this GameObject root) where T : Component
	{
		return ZoneObjects.GetFirstLive<T>(root);
	}

	public static T GetFirstLive<T>(this Component root) where T : Component
	{
		return ZoneObjects.GetFirstLive<T>(root.gameObject);
	}

	public static void GetAndVisitLive<T>(this GameObject root, ref List<T> worklist, Action<T> visit) where T : Component
	{
		ZoneObjects.GetAndVisitLive<T>(root, ref worklist, visit);
	}
	
	public static void GetAndVisitLive<T>(this Component root, ref List<T> worklist, Action<T> visit) where T : Component
	{
		ZoneObjects.GetAndVisitLive<T>(root.gameObject, ref worklist, visit);
	}

	public static void GetAndVisitAll<T>(this GameObject root, ref List<T> worklist, Action<T> visit) where T : Component
	{
		ZoneObjects.GetAndVisitAll<T>(root, ref worklist, visit);
	}
	
	public static void GetAndVisitAll<T>(this Component root, ref List<T> worklist, Action<T> visit) where T : Component
	{
		ZoneObjects.GetAndVisitAll<T>(root.gameObject, ref worklist, visit);
	}
}
