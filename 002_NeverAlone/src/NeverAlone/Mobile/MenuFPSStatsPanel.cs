/*
 * Debug panel listing frame-rate statistics per zone and area. Build asks FPSStatsService for the
 * completed checkpoints' stats, sorts them by zone then area, and adds one FPSStatsMenuItem per
 * entry plus one for the current checkpoint. A frame later it centers the list on that last row.
 * ResetStats clears the service's data and leaves the grid empty until the panel is set up again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MIVIRO;
using NeverAlone.Mobile;
using System;

namespace NeverAlone.Mobile
{
	[RequireComponent( typeof( UIButton ) )]
	public class FPSStatsMenuItem : MonoBehaviour
	{
		public UILabel m_label;

		public UILabel m_frames;
        public UILabel m_pct30Plus;
		public UILabel m_pct20To30;
		public UILabel m_pct12To20;
		public UILabel m_pct0To12;

		public void InitWith( FPSStatsService.ZoneAreaStats s, string name=null )
		{
			// Without a display name the label reads the zone, two dashes, then the area.
			m_label.text = string.IsNullOrEmpty(name) ? s.zone+"--"+s.area : name;
			m_frames.text = "Total Frames: " +s.nFramesTotal.ToString();
            // The 30+ row adds the 60-and-above and 30-to-60 shares; it turns green only when they
            // reach 0.99, while each slower band turns yellow or red once it holds at least 0.0001
            // of the frames.
            m_pct30Plus.text = "30+: " + ToPct(s.pct60 + s.pct30to60);
            m_pct20To30.text = "20-30: " + ToPct(s.pct20to30);
			m_pct12To20.text = "12-20: " + ToPct(s.pct12to20);
			m_pct0To12.text  = "0-12: " + ToPct(s.pct0to12);

            m_pct30Plus.color = s.pct60 + s.pct30to60 >= 0.99 ? Color.green : Color.white;
			m_pct20To30.color = s.pct20to30 >= 0.0001 ? Color.yellow : Color.white;
			m_pct12To20.color = s.pct12to20 >= 0.0001 ? Color.red : Color.white;
			m_pct0To12.color  = s.pct0to12 >= 0.0001 ? Color.red : Color.white;
		}

		string ToPct( float p )
		{
			// "P2" shows a fraction as a percentage with two decimals, so 0.1234 becomes 12.34
			// with a percent sign.
			return p.ToString("P2");
		}
	}

	public class FPSStatsMenuMobile : MenuPanel
	{
		public FPSStatsMenuItem		m_itemPrefab;
		public UIGrid				m_grid;

		public override void SetupMenu( bool top )
		{
			Build();
		}

		void DestroyAllItems()
		{
			for( int i=m_grid.transform.childCount-1; i >= 0; i-- )
			{
				Transform child = m_grid.transform.GetChild(i);
				child.parent = null;
				UnityEngine.Object.Destroy( child.gameObject );
			}
			m_grid.Reposition();
		}

		void Build()
		{
			DestroyAllItems();

			FPSStatsService fpsService = Game.Acquire<FPSStatsService>();
			if( fpsService == null )
			{
				if( Logging.logWarnings )
				{
					Debug.LogWarning( "FPSStatsService not available" );
				}
				return;
			}

			// Sort By Zone then Area
            var soreted = fpsService.completedCheckpointStats;
			// Area is compared only when zones are equal; fully equal pairs return 0, and
			// Array.Sort is not stable, so their order may vary.
			Array.Sort( soreted, (FPSStatsService.ZoneAreaStats x, FPSStatsService.ZoneAreaStats y)=> {
				int zoneCompare = x.zone.CompareTo( y.zone );
				if( zoneCompare != 0 )
				{
					return zoneCompare;
				}
				
				int areaCompare = x.area.CompareTo( y.area );
				if( areaCompare != 0 )
				{
					return areaCompare;
				}

				return 0;
			});


			for( int i=0;i<soreted.Length;++i )
            {
				// The zero-padded index, e.g. 7 giving "0007_", keeps the item names in sorted
				// order when compared as text; the "9999Z_" name of the current checkpoint sorts
				// after them.
				AddItem( soreted[i], i.ToString("D4")+"_"+ soreted[i].zone+"--"+ soreted[i].area);
			}

			var stats = fpsService.currentCheckpointStats;
			var item = AddItem( stats, "9999Z_CURRENT_CHECKPOINT", "Current Checkpoint" );

			m_grid.gameObject.SetActive( true );
			m_grid.Reposition();

			// do this on the next frame or the bounds may not be correct
			StartCoroutine( CenterOnItemNextFrame( item.gameObject ) );
		}

		IEnumerator CenterOnItemNextFrame( GameObject go )
		{
			UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
			if( center == null )
			{
				yield break;
			}
			yield return null;
			center.CenterOn(go.transform);
		}

		FPSStatsMenuItem AddItem( FPSStatsService.ZoneAreaStats stats, string itemName, string itemDisplayName=null )
		{
			FPSStatsMenuItem newItem = UnityEngine.Object.Instantiate( m_itemPrefab ) as FPSStatsMenuItem;

			newItem.name = itemName;
			newItem.InitWith( stats, itemDisplayName );

			newItem.transform.SetParent( m_grid.transform );
			newItem.transform.localScale = Vector3.one;
			newItem.transform.localPosition = Vector3.zero;
			newItem.transform.localRotation = Quaternion.identity;
			newItem.gameObject.layer = m_grid.gameObject.layer;

			return newItem;
		}

		protected override void SetFonts() {
		}

		public void ResetStats()
		{
			FPSStatsService fpsService = Game.Acquire<FPSStatsService>();
			if( fpsService == null )
			{
				if( Logging.logWarnings )
				{
					Debug.LogWarning( "FPSStatsService not available" );
				}
				return;
			}

			fpsService.ResetStats();
			// Rows are destroyed but not rebuilt, so the grid stays empty until SetupMenu runs
			// again.
			DestroyAllItems();
		}
	}
}
