/*
 * Sorts each sampled frame rate into one of five bands and reports each band as a fraction of all
 * recorded frames. GameFramerateStats takes one sample per Update, as one over the frame's delta
 * time, but only while the game state reports playing, and ResetStats zeroes every counter.
 */
using UnityEngine;
using System;

namespace NeverAlone
{
	[System.Serializable]
	public class FramerateStats
	{
		public int m_nFramesTotal;
		public int m_nFrames60fps;		// over 60 fps
		public int m_nFrames30to60fps;	// 30 to 60 fps
		public int m_nFrames20to30fps;	// 20 to 30 fps
		public int m_nFrames12to20fps;	// 12 to 20 fps
		public int m_nFrames0to12fps;	// under 12 fps

		public int nFramesTotal { get { return m_nFramesTotal; } }
		public int nFrames60fps { get { return m_nFrames60fps; } }
		public int nFrames30to60fps { get { return m_nFrames30to60fps;} }
		public int nFrames20to30fps { get { return m_nFrames20to30fps; } }
		public int nFrames12to20fps { get { return m_nFrames12to20fps; } }
		public int nFrames0to12fps { get { return m_nFrames0to12fps; } }

		public float pct60 { get { return Pct( m_nFrames60fps ); } }
		public float pct30to60 { get { return Pct( m_nFrames30to60fps ); } }
		public float pct20to30 { get { return Pct( m_nFrames20to30fps ); } }
		public float pct12to20 { get { return Pct( m_nFrames12to20fps ); } }
		public float pct0to12 { get { return Pct( m_nFrames0to12fps ); } }

		public void Reset()
		{
			m_nFramesTotal = 0;
			m_nFrames60fps = 0;
			m_nFrames30to60fps = 0;
			m_nFrames20to30fps = 0;
			m_nFrames12to20fps = 0;
			m_nFrames0to12fps = 0;
		}

		/// <summary>
		/// Bands are tested from the top with &gt;=, so a boundary value goes to the higher band:
		/// exactly 30 fps counts as 30 to 60, and exactly 12 counts as 12 to 20.
		/// </summary>
		public void AddFrame( float fps )
		{
			if ( fps >= 60 ) {
				m_nFrames60fps++;
			} else if ( fps >= 30 ) {
				m_nFrames30to60fps++;
			} else if ( fps >= 20 ) {
				m_nFrames20to30fps++;
			} else if ( fps >= 12 ) {
				m_nFrames12to20fps++;
			} else {
				m_nFrames0to12fps++;
			}

			m_nFramesTotal++;
		}

		public override string ToString()
		{
			return "[nFrames=" + nFramesTotal + ", pct60=" + pct60 +
						", pct30to60=" + pct30to60 + ", pct20to30=" + pct20to30 + ", pct12-to-20=" + pct12to20 + ", pct0to12=" + pct0to12 + "]";
		}

		/// <summary>
		/// Returns a fraction from 0 to 1, not a percentage, and returns 0 when no frames are
		/// recorded instead of dividing by zero. For example, 15 of 60 frames gives 0.25.
		/// </summary>
		float Pct( float frames )
		{
			if ( nFramesTotal == 0 ) return 0;

			return ( frames / (float)nFramesTotal );
		}
	}

	public class GameFramerateStats : MonoBehaviour
	{
		public FramerateStats m_framerateStats;

		public FramerateStats framerateStats { get { return m_framerateStats; } }

		public void ResetStats()
		{
			framerateStats.Reset();
		}

		void Update() {
			if ( GameObjectSingleton<GamestateManager>.Instance.IsGamePlaying() ) {
				// A zero delta time gives infinity, which falls into the over-60 band.
				framerateStats.AddFrame( 1.0f / Time.deltaTime );
			}
		}
	}
}
