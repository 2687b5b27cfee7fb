/*
 * Attributes frame-rate band counts to checkpoints. On each checkpoint event it takes the counters
 * gathered by the GameFramerateStats component and adds them to a slot keyed by the loaded scene
 * name and the trigger object's name. It then resets the component, so the next checkpoint counts
 * only its own frames. Subscription starts in OnLateStart and ends in OnShutdown.
 * currentCheckpointStats reads the pending counts without storing them, completedCheckpointStats
 * copies out the filled slots, and ResetStats clears the component and every slot.
 */
using UnityEngine;

namespace NeverAlone {

	// Records FPS stats per zone+area each time a checkpoint trigger fires.
	// Frames are counted in framerate bands:
	//	 60 FPS
	//	 30 to 60 FPS
	//	 20 to 30 FPS
	//	 12 to 20 FPS
	//	 0 to 12 FPS
	public class FPSStatsService : GameSystem {

		/// <summary>
		/// This is a value type, so updates go through the array element itself, as in
		/// RecordCheckpointStats, and copies handed out do not alter the stored slots.
		/// </summary>
		public struct ZoneAreaStats {
			public string zone;
			public string area;
			public int nFramesTotal;
			public int nFrames60fps;
			public int nFrames30to60fps;
			public int nFrames20to30fps;
			public int nFrames12to20fps;
			public int nFrames0to12fps;

			/// <summary>
			/// Overwrites zone and area but sums the counters, so repeated visits to the same
			/// checkpoint accumulate.
			/// </summary>
			public void AddStats( string zone, string area, FramerateStats stats ) {

				this.zone = zone;
				this.area = area;

				nFramesTotal += stats.nFramesTotal;
				nFrames60fps += stats.nFrames60fps;
				nFrames30to60fps += stats.nFrames30to60fps;
				nFrames20to30fps += stats.nFrames20to30fps;
				nFrames12to20fps += stats.nFrames12to20fps;
				nFrames0to12fps += stats.nFrames0to12fps;
			}

			public float pct60 {
				get { return Pct( nFrames60fps ); }
			}

			public float pct30to60 {
				get { return Pct( nFrames30to60fps ); }
			}

			public float pct20to30 {
				get { return Pct( nFrames20to30fps); }
			}

			public float pct12to20 {
				get { return Pct( nFrames12to20fps ); }
			}

			public float pct0to12 {
				get { return Pct( nFrames0to12fps ); }
			}

			/// <summary>
			/// Leaves zone and area in place, and the next AddStats on the slot replaces them.
			/// </summary>
			public void Reset() {
				nFramesTotal = 0;
				nFrames60fps = 0;
				nFrames30to60fps = 0;
				nFrames20to30fps = 0;
				nFrames12to20fps = 0;
				nFrames0to12fps = 0;
			}

			public override string ToString() {
				return "[zone=" + zone + ", area=" + area +
				", nFrames=" + nFramesTotal +
				", pct60=" + pct60 +
				", pct30to60="+ pct30to60 +
				", pct20to30=" + pct20to30 +
				", pct12-to-20=" + pct12to20 +
				", pct0to12=" + pct0to12 + "]";
			}

			/// <summary>
			/// Returns a fraction, not a percentage: 45 of 60 frames gives 0.75. A zero total
			/// returns 0 instead of dividing by zero.
			/// </summary>
			private float Pct( float frames ) {
				if( nFramesTotal == 0 ) {
					return 0f;
				}

				return frames / (float)nFramesTotal;
			}
		}

		/// <summary>
		/// Number of slots in use. Slots 0 up to m_nextIx - 1 hold data and are the only ones
		/// searched or copied.
		/// </summary>
		int m_nextIx;

		ZoneAreaStats [] m_zoneAreaStats = new ZoneAreaStats [1024];

		public FPSStatsService() {}

		public override void OnLateStart() {
			GameEventManager.Instance.Subscribe( OnCheckpointTriggerFired, GameEvent.CheckpointTriggerFired );
		}

		public override void OnShutdown() {
			GameEventManager.Instance.Unsubscribe( OnCheckpointTriggerFired, GameEvent.CheckpointTriggerFired );
		}

		/// <summary>
		/// Builds a fresh struct with empty zone and area from the counts gathered since the last
		/// reset, and leaves both the component and the slots unchanged. Without the component, or
		/// with no frames, the result is all zeros.
		/// </summary>
		public ZoneAreaStats currentCheckpointStats { get {
			var currentStats = new ZoneAreaStats();

			var framerateStatsComponent = Game.AcquireComponent<GameFramerateStats>();

			if( framerateStatsComponent == null ) {

				if( Logging.logWarnings ) {
					Debug.LogWarning( "Cannot record framerate stats. GameFramerateStats component is not available" );
				}
				return currentStats;
			}

			var framerateStats = framerateStatsComponent.framerateStats;

			// Nominal case is 0
			// It happens when the Unity FPS drops below 10 Just before the
			// game is paused. That causes Time.deltaTime to take a large value
			// as is described here:
			//
			// http://answers.unity3d.com/questions/842076/timetimescale-global-pause-and-physicsset-autosimul.html
			// https://forum.unity3d.com/threads/change-in-behavior-betwwen-unity4-and-unity5.282845/
			//
			if( framerateStats.nFramesTotal == 0 ) {
				return currentStats;
			}

			currentStats.AddStats( string.Empty, string.Empty, framerateStats );

			return currentStats;
		} }

		public ZoneAreaStats[] completedCheckpointStats { get {
			var statsArray = new ZoneAreaStats[m_nextIx];
			for( var i = 0; i < statsArray.Length; i++ ) {
				statsArray[i] = m_zoneAreaStats[i];
			}

			return statsArray;
		} }

		/// <summary>
		/// If the component is missing this returns before touching the slots, so stored stats
		/// survive.
		/// </summary>
		public void ResetStats() {
			var framerateStatsComponent = Game.AcquireComponent<GameFramerateStats>();
			if( framerateStatsComponent == null ) {
				return;
			}

			framerateStatsComponent.ResetStats();

			for( var i = 0; i < m_nextIx; i++ ) {
				m_zoneAreaStats[i].Reset();
			}
			m_nextIx = 0;
		}

		void OnCheckpointTriggerFired( GameEvent gameEvent, GameObject sender, GameEventArgs args ) {
			var zone = Application.loadedLevelName;
			// Triggers with the same object name in one scene share a slot.
			var area = sender.name;

			RecordCheckpointStats( zone, area );
		}

		int IndexOfZoneArea( string zone, string area ) {

			for( var i = 0; i < m_nextIx; i++ ) {
				if( m_zoneAreaStats[i].zone == zone && m_zoneAreaStats[i].area == area ) {
					return i;
				}
			}

			return -1;
		}

		void RecordCheckpointStats( string zone, string area ) {
			var framerateStatsComponent = Game.AcquireComponent<GameFramerateStats>();

			if( framerateStatsComponent == null ) {

				if( Logging.logWarnings ) {
					Debug.LogWarning( "Cannot record framerate stats. GameFramerateStats component is not available" );
				}
				return;
			}

			var framerateStats = framerateStatsComponent.framerateStats;

			// Nominal case is 0
			// It happens when the Unity FPS drops below 10 Just before the
			// game is paused. That causes Time.deltaTime to take a large value
			// as is described here:
			//
			// http://answers.unity3d.com/questions/842076/timetimescale-global-pause-and-physicsset-autosimul.html
			// https://forum.unity3d.com/threads/change-in-behavior-betwwen-unity4-and-unity5.282845/
			//
			if( framerateStats.nFramesTotal == 0 ) {

				return;
			}

			var statsIx = IndexOfZoneArea( zone, area );
			if( statsIx == -1 ) {
				// A new zone and area pair takes the next free slot.
				statsIx = m_nextIx;
				m_nextIx++;

				if( m_nextIx >= m_zoneAreaStats.Length ) {
					m_nextIx = 0;
				}
			}

			m_zoneAreaStats[statsIx].AddStats( zone, area, framerateStats );

			// Resetting after recording keeps each checkpoint's counts from being added again at
			// the next one.
			framerateStatsComponent.ResetStats();
		}

	}  // FPSStatsService declaration

} // namespace NeverAlone
