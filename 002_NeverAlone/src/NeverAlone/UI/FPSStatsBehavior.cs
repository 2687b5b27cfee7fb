/*
 * Builds a grid of FPS stats panels from the stats service. The completed checkpoint stats come
 * first, sorted by zone and then area, and a panel for the current checkpoint is placed last. Each
 * panel is created from a prefab, initialised, parented to the grid and tracked in a list.
 * ClearStats destroys the tracked panels and clears the populated flag, so the next enable
 * rebuilds the grid.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace NeverAlone.UI
{
	/// <summary>
	/// Populates a grid with FPS Stats displays
	/// </summary>
	public class FPSStatsBehavior : MonoBehaviour
	{
		[SerializeField]
		private FPSStatsPanelBehavior m_statsPrefab;

		[SerializeField]
		private Transform m_grid;

		/// <summary>
		/// Created in Awake, so ClearStats and PopulateGrid can rely on it existing.
		/// </summary>
		private List<FPSStatsPanelBehavior> m_statsList;

		private bool m_populated = false;

		/// <summary>
		/// Destroys all items
		/// </summary>
		public void ClearStats()
		{
			for(int i=0; i<m_statsList.Count; i++)
			{
				Destroy(m_statsList[i].gameObject);
			}

			m_statsList.Clear();
			m_populated = false;
		}

		private void Awake()
		{
			m_statsList = new List<FPSStatsPanelBehavior>();
		}

		private void OnEnable()
		{
			if(!m_populated)
			{
				PopulateGrid();
			}
		}

		private void PopulateGrid()
		{
			// Get the stats service and populate the grid
			FPSStatsService service = Game.Acquire<FPSStatsService>();
			// When the service is missing, nothing is added and m_populated stays false, so a
			// later enable tries again.
			if(service == null)
			{
				if(Logging.logWarnings)
				{
					Debug.LogWarning("FPSStatsService not available");
				}
				return;
			}

			// Add all zone/area pairs in alphebetical order
			FPSStatsService.ZoneAreaStats[] stats = service.completedCheckpointStats;
			// Sorts the service's array in place by zone and then area. Pairs that compare equal
			// return 0, and Array.Sort is not stable, so their relative order is not fixed.
			Array.Sort(stats, (FPSStatsService.ZoneAreaStats x, FPSStatsService.ZoneAreaStats y) =>
			{
				// Sort by zone then area
				int zoneResult = x.zone.CompareTo(y.zone);
				if(zoneResult != 0)
				{
					return zoneResult;
				}

				int areaResult = x.area.CompareTo(y.area);
				if(areaResult != 0)
				{
					return areaResult;
				}

				return 0;
			});

			for(int i = 0; i < stats.Length; i++)
			{
				// Object names carry a four-digit index prefix. For example, index 3 with zone A
				// and area B gives "0003_A--B", which keeps hierarchy names in sorted order.
				AddItem(stats[i], i.ToString("D4") + "_" + stats[i].zone + "--" + stats[i].area);
			}

			// Add current checkpoint
			AddItem(service.currentCheckpointStats, "9999Z_CURRENT_CHECKPOINT", "Current Checkpoint");

			m_populated = true;
		}

		/// <summary>
		/// A null display name lets the panel build its own label from the zone and area.
		/// </summary>
		private FPSStatsPanelBehavior AddItem(FPSStatsService.ZoneAreaStats stats, string itemName, string itemDisplayName = null)
		{
			FPSStatsPanelBehavior newItem = Instantiate(m_statsPrefab) as FPSStatsPanelBehavior;
			newItem.name = itemName;
			newItem.Init(stats, itemDisplayName);
			newItem.transform.SetParent(m_grid.transform, false);
			m_statsList.Add(newItem);
			return newItem;
		}
	}
}
