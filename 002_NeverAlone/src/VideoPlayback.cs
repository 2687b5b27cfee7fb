/*
 * Controls a video overlay panel. Start gives the panel's labels a font and localizes them. Play
 * fades and scales the panel in and puts the video material on the movie texture. Close reverses
 * those tweens and restores the overlay texture, and MovieComplete fades in the close widget.
 * Update shows the controls on confirm, direction or jump input, hides them once m_controlsTime
 * has elapsed, and clears the movie texture m_delay seconds after Play.
 */
using UnityEngine;
using System;


public class VideoPlayback : MonoBehaviour
{
	public Texture m_overlay;
	public Material m_videoMaterial;
	public UITexture m_moviePlayer;
	public UIWidget m_movieClose;
	public GameObject m_movieTexture;
	public UITexture m_background;
	public TweenAlpha m_gameMask;
	public TweenAlpha m_controls;
	public UILabel	m_play;
	public UILabel	m_back;
	public UILabel	m_debug;
	public float	m_delay = 2f;
	Timer m_delayTimer = new TimerReal();
	public float	m_controlsTime = 3f;
	Timer m_controlsTimer = new TimerReal();

	public Material VideoMaterial	{ get { return m_moviePlayer.material; } }

	public void	Start()
	{
		UITexture background = GetComponent<UITexture>();
		if (background != null)
		{
			background.mainTexture = m_overlay;
			background.material = m_videoMaterial;
		}

		MIVIRO.Localization localization = Game.Acquire<MIVIRO.Localization>();
		if (m_play != null)
		{
			m_play.text = "xb1-A " + localization.GetString("UI.Play");
		}
		if (m_back != null)
		{
			m_back.text = "xb1-B " + localization.GetString("UI.Back");
		}

		// Every child label, including the play and back labels set above, gets the large UI font
		// from UIManager and platform localization.
		UILabel[] labels = GetComponentsInChildren<UILabel>();
		UIManager manager = Game.AcquireComponent<UIManager>();
		
		foreach (UILabel label in labels)
		{
			label.bitmapFont = manager.m_fontUILarge;
			PlatformUtils.PlatformLocalize(label, false);
		}
	}

	public void	Play()
	{
		// Play expects a TweenAlpha and a TweenScale on this same object.
		TweenAlpha tweener = GetComponent<TweenAlpha>();
		tweener.PlayForward();

		TweenScale tweenScale = GetComponent<TweenScale>();
		tweenScale.PlayForward();

		if (m_gameMask != null)
		{
			m_gameMask.PlayForward();
		}
		
		m_moviePlayer.material = m_videoMaterial;
		m_delayTimer.StartTiming();
	}

	public void Update()
	{
		if (m_controls != null)
		{
			InputDevice inputDevice = InputSystem.MasterInputDevice;

			if (InputSystem.GetButtonDown("UI_ENTER", false) ||
				(inputDevice != null && 
				(inputDevice.GetActionDown(InputAction.Action.Vertical) ||
				 inputDevice.GetActionDown(InputAction.Action.Horizontal) ||
				 inputDevice.GetActionDown(InputAction.Action.Jump))))
			{
				// The show tween runs only while the timer is idle, so repeated input while the
				// controls are visible does not replay it.
				if (!m_controlsTimer.IsTiming())
				{
					m_controls.PlayForward ();
				}
				
				m_controlsTimer.StartTiming();
			}

			if (m_controlsTimer.IsRunElapsed(m_controlsTime))
			{
				m_controls.PlayReverse ();
				m_controlsTimer.StopTiming ();
			}
		}

		// The texture is cleared once m_delay has elapsed after Play; Close sets it back to
		// m_overlay.
		if (m_delayTimer.IsTiming() && 
			m_delayTimer.IsRunElapsed(m_delay))
		{
			m_moviePlayer.mainTexture = null;
			m_delayTimer.StopTiming();
		}
	}

	public void Close()
	{
		TweenAlpha tweener = GetComponent<TweenAlpha>();

		if (tweener != null)
		{
			tweener.PlayReverse ();
		}

		TweenScale tweenScaler = GetComponent<TweenScale>();
		if (tweenScaler != null)
		{
			tweenScaler.PlayReverse ();
		}

		if (m_gameMask != null)
		{
			m_gameMask.PlayReverse();
		}
		
		if (m_movieClose != null)
		{
			tweener = m_movieClose.GetComponent<TweenAlpha>();
			if (tweener != null)
			{
				tweener.PlayReverse ();
			}
		}

		m_moviePlayer.mainTexture = m_overlay;
	}

	public void MovieComplete()
	{
		if (m_movieClose != null)
		{
			// The close widget is expected to carry a TweenAlpha.
			m_movieClose.GetComponent<TweenAlpha>().PlayForward();
		}
	}
}
