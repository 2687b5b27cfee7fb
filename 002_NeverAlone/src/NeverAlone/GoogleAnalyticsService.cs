using UnityEngine;

namespace NeverAlone {
	/// <summary>
	/// Sends one analytics event per checkpoint trigger, with the frame counts in each framerate
	/// band since the last reset.
	/// </summary>
	public class GoogleAnalyticsService : GameSystem {

		public const int DIM_IX_ZONE = 1;
		public const int DIM_IX_ZONE_AREA = 2;
		public const int DIM_IX_DEVICE_PERFORMANCE_GROUP = 3;

		/// <summary>
		/// These custom metric slots must match the indices configured in the analytics property.
		/// The 60fps band uses slot 5, not 0.
		/// </summary>
		public const int METRIC_IX_FRAMES_60_FPS = 5;
		public const int METRIC_IX_FRAMES_30_TO_60_FPS = 1;
		public const int METRIC_IX_FRAMES_20_TO_30_FPS = 2;
		public const int METRIC_IX_FRAMES_12_TO_20_FPS = 3;
		public const int METRIC_IX_FRAMES_0_TO_12_FPS = 4;

		public GoogleAnalyticsService() {}

		public override void OnLateStart() {
			// Every report is tagged with this fixed group.
			devicePerformanceGroup = "android";
			GameEventManager.Instance.Subscribe( OnCheckpointTriggerFired, GameEvent.CheckpointTriggerFired );
		}

		public override void OnShutdown() {
			GameEventManager.Instance.Unsubscribe( OnCheckpointTriggerFired, GameEvent.CheckpointTriggerFired );
		}

		void OnCheckpointTriggerFired( GameEvent gameEvent, GameObject sender, GameEventArgs args ) {

			// No stats are read or reset when analytics is missing, so the frames keep
			// accumulating until a later report.
			if( Analytics.gua == null ) {
				if( Logging.logWarnings ) {
					Debug.LogWarning( "No GoogleAnalytics service found." );
				}
				return;
			}

			var zone = Application.loadedLevelName;
			var area = sender.name;

			ReportFramerateStats( zone, area );
		}

		//----------------------------------------
		// Remember, we need to reset the counters
		//----------------------------------------
		bool ReportFramerateStats( string zone, string area ) {
			var framerateStatsComponent = Game.AcquireComponent<GameFramerateStats>();

			if( framerateStatsComponent == null ) {

				if( Logging.logWarnings ) {
					Debug.LogWarning( "Cannot report framerate stats to analytics. GameFramerateStats component is not available" );
				}
				return false;
			}

			var framerateStats = framerateStatsComponent.framerateStats;

			// Nominal case is 0
			// It happens when the Unity FPS drops below 10 Just before the 
			// game is paused. That causes Time.deltaTime to take a large value
			// as is described here:
			//
			// http://answers.unity3d.com/questions/842076/timetimescale-global-pause-and-physicsset-autosimul.html
			//
			// There's a soft bug in (at least) Unity 5.1.3. If the FPS goes below
			// 10, then pausing the game causes Time.deltaTime to have the value
			// that it would have had at 10fps as described in the link. It looks like
			// physics simulation stops and/or Unity actually PAUSES GAME LOGIC AND RENDERING,
			// not just the timescale as advertised.
			// https://forum.unity3d.com/threads/change-in-behavior-betwwen-unity4-and-unity5.282845/
			//
			// That is not visible if you pause and unpause the game, but it is visible if you use analytic stats
			// after you pause - you'll get a framerate distribution with almost all values less than 10FPS,
			// because the deltaTime was capped at 10FPS.
			//
			if( framerateStats.nFramesTotal == 0 ) {
				return false;
			}

			var analytics = Analytics.gua;

			// The add calls only attach to a hit between beginHit and sendHit, so this order must
			// be kept.
			analytics.beginHit( GoogleUniversalAnalytics.HitType.Event );

			analytics.addEventCategory( zone );
			analytics.addEventAction( area );
			analytics.addEventLabel( zone );
			// The event value is the total frame count for the segment.
			analytics.addEventValue( framerateStats.nFramesTotal );

			analytics.addCustomDimension( DIM_IX_DEVICE_PERFORMANCE_GROUP, devicePerformanceGroup );
			analytics.addCustomDimension( DIM_IX_ZONE, zone );
			analytics.addCustomDimension( DIM_IX_ZONE_AREA, area );

			analytics.addCustomMetric( 
			  METRIC_IX_FRAMES_60_FPS,
			  framerateStats.nFrames60fps );

			analytics.addCustomMetric(
			  METRIC_IX_FRAMES_30_TO_60_FPS,
			  framerateStats.nFrames30to60fps );

			analytics.addCustomMetric( 
			  METRIC_IX_FRAMES_20_TO_30_FPS,
			  framerateStats.nFrames20to30fps );

			analytics.addCustomMetric( 
			  METRIC_IX_FRAMES_12_TO_20_FPS,
			  framerateStats.nFrames12to20fps );

			analytics.addCustomMetric( 
			  METRIC_IX_FRAMES_0_TO_12_FPS,
			  framerateStats.nFrames0to12fps );

			analytics.sendHit();

			// The reset happens only after a send. The early returns leave the counters untouched.
			framerateStatsComponent.ResetStats();

			return true;
		}

		string devicePerformanceGroup { get; set; }
	}

} // namespace NeverAlone
