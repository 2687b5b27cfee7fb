using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FramerateMonitor : GameSystem {
	/// <summary>
	/// Compared against Time.deltaTime in seconds, so 0.35 s is roughly a 3 fps frame; loading
	/// scenes are excluded from the count.
	/// </summary>
	private const float MAX_FRAME_LENGTH = 0.35f;		// If a frame is this long, it is considered a hitch
	private const float MIN_ACCEPTABLE_GAME_FPS = 25f;	// Mininum FPS before a warning
	public static float MIN_ACCEPTABLE_TITLE_FPS_1 = 70f;
	public static float MIN_ACCEPTABLE_TITLE_FPS_2 = 50f;
	private const float SPIKE_RATIO = 0.4f;   // A frame whose rate falls below this fraction of the average counts as a spike.
	private const float MIN_FPS_DURATION = 10f; // Minimum duration of low framerate in game before a warning.
	private const float MIN_TITLE_FPS_DURATION = 3f; // Minimum duration of low framerate on the title screen before a warning.
	private const float SPIKE_DURATION = 10f;	// How long can a framerate issue last before it's counted as plausibly a problem?
	private const int MAX_SPIKES = 100;			// How many spikes?

	private const int MAX_LONG_HITCHES = 5;

	/// <summary>
	/// Ten most recent per-frame rates; their plain mean is the average used for warnings and the
	/// offset scale, so one slow frame moves it by a tenth.
	/// </summary>
	private CircleBuffer<float> m_framerateHistory;
	private float m_currentOffsetScale;
	private Timer m_minFramerateTimer;			// Tracks how long the framerate has been below minFramerateThreshold
	private Timer m_minFramerateTitleTimer;			// Tracks how long the framerate has been below minFramerateThreshold
	private Queue<float> m_spikeHistory;		// List of time of frames spikes
	private int m_longHitches;
	private bool m_warnedFramerate = false;
	private static bool s_warnedTitleFramerate = false;
	private bool m_warnedOther = false;

	public static bool PerformanceTested {
		get { return s_warnedTitleFramerate; }
		set { s_warnedTitleFramerate = value; }
	}

	public static string PERFORMANCE_TESTED = "PERFORMANCE_TESTED";

	public float OffsetScale { get { return m_currentOffsetScale; } }

	public override void OnStart() {
		m_framerateHistory = new CircleBuffer<float>(10);
		// Prefilling keeps the first average at 60 rather than dragging it toward zero while the
		// buffer is still empty.
		m_framerateHistory.Fill(60f);	// Starting assumption, 60fps
		m_spikeHistory = new Queue<float>();
		m_minFramerateTitleTimer = new Timer();
		m_minFramerateTimer = new Timer();
		m_minFramerateTitleTimer.StartTiming();
		m_minFramerateTimer.StartTiming();
		m_longHitches = 0;
		m_warnedFramerate = false;
		m_warnedOther = false;
	}

	public override void OnShutdown() {
		base.OnShutdown();
	}

	public override void OnUpdate() {
		// Skip if the timedelta is really small. This step was added to resolve a crash-bug when the game is launched
		// on an arbitrary Hi-Z device that tries to do the math.
		if (MathUtils.Approximately(Time.deltaTime, 0f, 0.00001f)) {
			// Restarting both timers here means a run of near-zero deltas never counts toward a
			// low-framerate duration.
			m_minFramerateTimer.StartTiming();
			m_minFramerateTitleTimer.StartTiming();
			return;
		}

		// The average is taken before this frame's rate is added, so a spike is measured against
		// the preceding frames only.
		float[] framerates = m_framerateHistory.Buffer;
		float avgFrameRate = 0f;

		for (int i = 0; i < framerates.Length; ++i) {
			avgFrameRate += framerates[i];
		}
		avgFrameRate /= framerates.Length;

		// Different performance checks on title screen than in-game.
		if (ZoneManager.Instance.InDefaultZone) {
			if (GameObjectSingleton<GamestateManager>.HasInstance()) {
				// The title check runs only with vsync off, because a capped rate would never
				// clear the 70 fps bar.
				if (GameObjectSingleton<GamestateManager>.Instance.GetGamestate() >= GamestateManager.Gamestate.Playing && InputSystem.MasterInputDevice != null && MenuPanel.IsInMainMenu() && QualitySettings.vSyncCount == 0) {
					if (avgFrameRate > MIN_ACCEPTABLE_TITLE_FPS_1) {
						// Any frame above the bar restarts the timer, so a warning needs
						// MIN_TITLE_FPS_DURATION of unbroken low average.
						m_minFramerateTitleTimer.StartTiming();
					}
					else if (!ZoneManager.Instance.IsLoadingScene && !s_warnedTitleFramerate && m_minFramerateTitleTimer.IsRunElapsed(MIN_TITLE_FPS_DURATION)) {
						m_minFramerateTitleTimer.StopTiming();
						// Static, so the title warning is raised at most once per run even if this
						// system is restarted; PerformanceTested reads and writes this flag.
						s_warnedTitleFramerate = true;
						SystemNotifier.Instance.Notify((uint)SystemNotification.FRAMERATE, 0u, new InadequateFramerateArgs(true, avgFrameRate));
					}
				}
			}
		}
		else {
			// Framerate checking
			if (avgFrameRate > MIN_ACCEPTABLE_GAME_FPS) {
				m_minFramerateTimer.StartTiming();
			}
			else if( !m_warnedFramerate && m_minFramerateTimer.IsRunElapsed( MIN_FPS_DURATION ) ) {
				// Disable warning if at loading or main menu
				UIManager uiManager = Game.AcquireComponent<UIManager>();
				if( !ZoneManager.Instance.IsLoadingScene && !GameObjectSingleton<GamestateManager>.Instance.IsGamePaused() && uiManager != null && !uiManager.LoadScreenDisplayed && !MenuPanel.IsShowingAnyPanel() ) {
					m_minFramerateTimer.StopTiming();
					m_warnedFramerate = true;
					SystemNotifier.Instance.Notify((uint)SystemNotification.FRAMERATE, 0u, new InadequateFramerateArgs(false, avgFrameRate));
				} else {
					// Low framerate while paused, loading or in a menu restarts the timer, so only
					// play time counts toward the 10 s.
					m_minFramerateTimer.StartTiming();
				}
			}
		}

		// Framerate spike checking
		float frameDuration = 1.0f / Time.deltaTime;

		if( !ZoneManager.Instance.IsLoadingScene && Time.deltaTime > MAX_FRAME_LENGTH ) {
			// Long hitches are counted for the whole session and never reset, so five of them
			// anywhere trip the warning.
			if( (++ m_longHitches) >= MAX_LONG_HITCHES && !m_warnedOther ) {
				m_warnedOther = true;
				SystemNotifier.Instance.Notify((uint)SystemNotification.INADEQUATE_PERFORMANCE);
			}
		}

		// Ratio of this frame's rate to the recent average, capped at 1; e.g. 20 fps against an
		// average of 60 gives 0.33, which is below SPIKE_RATIO and counts as a spike.
		m_currentOffsetScale = Mathf.Clamp01( frameDuration / avgFrameRate );
		if( !ZoneManager.Instance.IsLoadingScene && m_currentOffsetScale < SPIKE_RATIO ) {
			// Spike at this frame
			m_spikeHistory.Enqueue( Time.time );

			// The queue holds the newest 100 spike times; if the oldest is under 10 s old, more
			// than 100 spikes fell within 10 s.
			if( m_spikeHistory.Count > MAX_SPIKES ) {
				float firstSpike = m_spikeHistory.Dequeue();

				if( (Time.time - firstSpike) < SPIKE_DURATION && !m_warnedOther ) {
					m_warnedOther = true;
					SystemNotifier.Instance.Notify((uint)SystemNotification.INADEQUATE_PERFORMANCE);
				}
			}
		}

		m_framerateHistory.Add(frameDuration);
	}
}
