/*
 * Plays a sequence of fading splash screens while the game state is Loading, then switches the
 * state to Starting and deactivates this object. Update handles skip input and stops the overall
 * timer once the time of the last key of m_curve has passed. OnGUI draws the background with
 * m_curve's alpha, then steps through m_logoScreens, starting each entry's own timer when the
 * previous entry's curve has run out. Startup happens only after OnGUI has moved the index past
 * the last entry and Update has stopped the overall timer, because IsDone needs both.
 */
using System.Collections.Generic;
using UnityEngine;

public class LogoScreens : MonoBehaviour
{
	[SerializeField]
	private Texture m_backgroundTexture;
	public AnimationCurve m_curve;

	private int m_currentLogoScreenIndex;

	[System.Serializable]
	public class LogoScreen
	{
		public Texture m_background;
		public Texture m_logo;
		public AnimationCurve m_curve;
		public Timer m_timer = new Timer();
	}

	[SerializeField]
	private List<LogoScreen> m_logoScreens = new List<LogoScreen>();

	Timer m_timer = new Timer();

	private bool IsDone()
	{
		// The index reaches Count only after OnGUI has moved past the last logo, so an empty list
		// passes this check at once.
		if( m_currentLogoScreenIndex < m_logoScreens.Count )
			return false;

		if( m_timer.IsTiming() )
			return false;

		return true;
	}

	// Use this for initialization
	private void Start()
	{
		// The overall fade and the first logo start together. With no logo screens, only the
		// background fade on m_curve plays.
		m_timer.StartTiming();
		if( m_logoScreens.Count > 0 )
			m_logoScreens[ 0 ].m_timer.StartTiming();
	}

	private void Update()
	{
		if( !GameObjectSingleton<GamestateManager>.HasInstance() )
			return;

		if( GameObjectSingleton<GamestateManager>.Instance.GetGamestate() != GamestateManager.Gamestate.Loading )
			return;

		// Check for input to cancel other logos.
		InputDevice inputDevice = InputSystem.MasterInputDevice;
		// Allow key press to skip the first one only on Builds that are not Steam powered.
		if( ( m_currentLogoScreenIndex > 0 ) || ( MIVIRO.Build.SteamPowered == false ) )
		{
			if( InputSystem.GetButtonDown( "UI_ENTER", false ) ||
				( ( inputDevice != null ) && inputDevice.GetActionDown( InputAction.Action.Jump ) ) )
			{
				m_timer.StopTiming();
				StartGame();
				return;
			}

			// Scans each KeyCode from 0 up to Joystick4Button19, not including it, so any key or
			// listed joystick button skips.
			for( KeyCode i = 0; i < KeyCode.Joystick4Button19; ++i )
			{
				if( Input.GetKeyDown( i ) )
				{
					m_timer.StopTiming();
					StartGame();
					return;
				}
			}

		}

		// The end of the fade is the time of the curve's last key. The curve needs at least one
		// key for this index to be valid.
		var lastKey = m_curve.keys[ m_curve.keys.Length - 1 ];
		float dontClampPast = lastKey.time;

		if( m_timer.HasElapsed( dontClampPast ) )
		{
			m_timer.StopTiming();
		}

		// Reached only when not skipped. Startup still waits until OnGUI has also used up every
		// logo screen.
		if( !IsDone() )
			return;

		StartGame();
	}

	void StartGame()
	{
		GameObjectSingleton<GamestateManager>.Instance.SetGamestate( GamestateManager.Gamestate.Starting );
		gameObject.SetActive( false );
	}

	void DrawFullscreenQuad( Texture tex )
	{
		if( tex )
		{
			Rect r = new Rect( 0, 0, Screen.width, Screen.height );
			GUI.DrawTexture( r, tex );
		}
	}

	/// <summary>
	/// Example: on a 1920x1080 screen, a 1200x800 texture with maxRatio 0.5 gives ratios 0.625 and
	/// 0.741. The larger exceeds 0.5, so the scale is 0.675, the size becomes 810x540, and it is
	/// drawn at (555, 270).
	/// </summary>
	void DrawCenterScreenQuad( Texture tex, float maxRatio = 1f )
	{
		if( tex )
		{
			float ratio = 1;
			float rwidth = ( float )tex.width / ( float )Screen.width;
			float rheight = ( float )tex.height / ( float )Screen.height;
			float rbiggest = Mathf.Max( rwidth, rheight );

			// if we will be too big, then scale down.
			if( rbiggest > maxRatio )
				ratio = maxRatio / rbiggest;

			float scaledWidth = tex.width * ratio;
			float scaledHeight = tex.height * ratio;

			float leftSide = Screen.width * 0.5f - scaledWidth * 0.5f;
			float topSide = Screen.height * 0.5f - scaledHeight * 0.5f;

			Rect r = new Rect( leftSide, topSide, scaledWidth, scaledHeight );
			GUI.DrawTexture( r, tex );
		}
	}

	void OnGUI()
	{
		if( !GameObjectSingleton<GamestateManager>.HasInstance() )
			return;

		if( GameObjectSingleton<GamestateManager>.Instance.GetGamestate() != GamestateManager.Gamestate.Loading )
			return;

		if( IsDone() )
			return;

		Color finalColor = GUI.color;
		// The background alpha follows the overall curve, clamped to 0..1.
		finalColor.a = Mathf.Clamp01( m_curve.Evaluate( m_timer.GetElapsed() ) );
		GUI.color = finalColor;

		DrawFullscreenQuad( m_backgroundTexture );
		DrawFullscreenQuad( m_backgroundTexture );

		if( m_currentLogoScreenIndex >= m_logoScreens.Count )
			return;

		// Resets alpha before the per-logo alpha replaces it below.
		finalColor.a = 1.0f;
		GUI.color = finalColor;

		LogoScreen currentLogoScreen = m_logoScreens[ m_currentLogoScreenIndex ];

		var lastKey = currentLogoScreen.m_curve.keys[ currentLogoScreen.m_curve.keys.Length - 1 ];
		float dontClampPast = lastKey.time;

		// When this logo's curve is finished, the index advances and the next logo's timer starts.
		// Nothing more is drawn for this logo on this call.
		if( currentLogoScreen.m_timer.HasElapsed( dontClampPast ) )
		{
			m_currentLogoScreenIndex++;
			if( m_currentLogoScreenIndex < m_logoScreens.Count )
				m_logoScreens[ m_currentLogoScreenIndex ].m_timer.StartTiming();

			return;
		}

		finalColor = GUI.color;
		finalColor.a = Mathf.Clamp01( currentLogoScreen.m_curve.Evaluate( currentLogoScreen.m_timer.GetElapsed() ) );
		GUI.color = finalColor;

		DrawFullscreenQuad( currentLogoScreen.m_background );
		// The logo is kept within half the screen in its larger dimension.
		DrawCenterScreenQuad( currentLogoScreen.m_logo, 0.5f );
	}
}
