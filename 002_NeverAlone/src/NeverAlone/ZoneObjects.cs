/*
 * Finds components of a given type under a root GameObject, inactive ones included, and keeps only
 * those counted as live. A component is live when its object is active itself and is either active
 * in the hierarchy or cut off only by an inactive ZoneArea ancestor. The Visit helpers and
 * GetFirstLive borrow one cached list per component type, fill it, run the callback and then clear
 * it. The GetAnd helpers instead fill a list that the caller passes by ref.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

namespace NeverAlone
{
	public static class ZoneObjects
	{
		public const bool USING_ZONE_AREAS = true;
		
		/// <summary>
		/// Holds one reusable list per component type, so repeated visits do not allocate, and
		/// every call for that type shares it; its contents are only valid until the call that
		/// filled it returns.
		/// </summary>
		static Dictionary<Type, IList> m_worklistByType = new Dictionary<Type, IList>();

		public static void VisitLive<T>(GameObject root, Action<T> visit) where T : Component
		{
			IList lst;
			if (!m_worklistByType.TryGetValue(typeof(T), out lst))
			{
				lst = new List<T>();
				m_worklistByType[typeof(T)] = lst;
			}
			var worklist = lst as List<T>;
			
			GetAndVisitLive<T>(root, ref worklist, visit);
			worklist.Clear();
		}

		public static void VisitFirstLive<T>(GameObject root, Action<T> visit) where T : Component
		{
			IList lst;
			if (!m_worklistByType.TryGetValue(typeof(T), out lst))
			{
				lst = new List<T>();
				m_worklistByType[typeof(T)] = lst;
			}
			var worklist = lst as List<T>;
			
			GetLive<T>(root, ref worklist);
			if (worklist.Count > 0)
			{
				visit(worklist[0]);
			}
			worklist.Clear();
		}
		
		public static void GetAndVisitLive<T>(GameObject root, ref List<T> results, Action<T> visit) where T : Component
		{
			GetLive<T>(root, ref results);

			for (int i=0; i<results.Count; i++)
			{
				visit(results[i]);
			}
		}

		public static void VisitAll<T>(GameObject root, Action<T> visit) where T : Component
		{
			IList lst;
			if (!m_worklistByType.TryGetValue(typeof(T), out lst))
			{
				lst = new List<T>();
				m_worklistByType[typeof(T)] = lst;
			}
			var worklist = lst as List<T>;

			// The callback runs first for each live component and then for every component found,
			// inactive ones included, because GetAndVisitAll refills the same list.
			GetAndVisitLive<T>(root, ref worklist, visit);
			GetAndVisitAll<T>(root, ref worklist, visit);
			worklist.Clear();
		}

		public static void GetAndVisitAll<T>(GameObject root, ref List<T> results, Action<T> visit) where T : Component
		{
			if (results == null)
			{
				results = new List<T>();
			}
			else
			{
				results.Clear();
			}

			// Unlike GetLive, this keeps every match, inactive ones included, and Unity's search
			// also covers root itself.
			root.GetComponentsInChildren<T>(true, results);

			for (int i=0; i<results.Count; i++)
			{
				visit(results[i]);
			}
		}

		public static bool IsLive(Component c)
		{
			return IsLive(c.gameObject);
		}

		/// <summary>
		/// For example, an active object whose parent is an inactive ZoneArea is live, while the
		/// same object under an inactive parent without a ZoneArea is not.
		/// </summary>
		public static bool IsLive(GameObject go)
		{
			if (!go.activeSelf)
			{
				return false;
			}

			if (go.activeInHierarchy)
			{
				return true;
			}

			// There may be segments of the transform path that are not active but have ZoneAreas, and they should be ignored.
			for (Transform t=go.transform.parent; t != null; t=t.parent)
			{
				// Ancestors are checked nearest first, so the first inactive ancestor decides: an
				// inactive ZoneArea makes the object live, and any other inactive ancestor makes
				// it not live.
				ZoneArea za = t.GetComponent<ZoneArea>();
				if (za != null && !za.gameObject.activeSelf)
				{
					return true;
				}
				else if (!t.gameObject.activeSelf)
				{
					return false;
				}
			}
			
			return false;
		}
		
		public static void GetLive<T>(GameObject root, ref List<T> results) where T : Component
		{
			if (results == null)
			{
				results = new List<T>();
			}
			else
			{
				results.Clear();
			}
			
			// Inactive objects are included here so that IsLive, not Unity's own active flag,
			// decides which ones stay.
			root.GetComponentsInChildren<T>(true, results);
			
			// Walks backwards so that RemoveAt does not shift elements that are still to be
			// checked.
			for (int i=results.Count-1; i>=0; i--)
			{
				if (!IsLive(results[i].gameObject))
				{
					results.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Returns null when no live T is found; otherwise it returns the first live one in
		/// GetComponentsInChildren order.
		/// </summary>
		public static T GetFirstLive<T>(GameObject root) where T : Component
		{
			T r = null;
			IList lst;
			if (!m_worklistByType.TryGetValue(typeof(T), out lst))
			{
				lst = new List<T>();
				m_worklistByType[typeof(T)] = lst;
			}
			var worklist = lst as List<T>;
			
			GetLive<T>(root, ref worklist);
			if (worklist.Count > 0)
			{
				r = worklist[0];
			}
			worklist.Clear();
			return r;
		}
	}
}
