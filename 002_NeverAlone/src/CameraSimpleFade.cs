/*
 * Holds the settings for a fade: a background texture, an AnimationCurve and an optional camera to
 * swap to. doFade chooses that camera, records the curve's end time and starts the timer, which
 * Fading reports on. DrawFullscreenQuad draws the background over the whole screen only while
 * m_fadeAlpha is above epsilon.
 */
using UnityEngine;

public class CameraSimpleFade : MonoBehaviour
{
	public Texture m_background = null;
	public bool m_startFaded = false;

	private AnimationCurve m_fadeoutCurve = null;
	private float m_fadeoutTime;
	private Camera m_swapCamera = null;
	
	private float m_fadeAlpha = 0.0f;
	
	private Timer m_fadeTimer = new Timer();
	
	public bool Fading
	{
		get
		{
			return m_fadeTimer.IsTiming();
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		if (m_startFaded)
		{
			setBackground(m_background, true);
		}
	}
	
	void OnEnable()
	{
		// Resetting to zero on enable means nothing is drawn until the alpha is raised again.
		m_fadeAlpha = 0.0f;
		if (m_startFaded)
		{
			setBackground(m_background, true);
		}
	}

	void DrawFullscreenQuad ()
	{
		if (m_fadeAlpha < float.Epsilon)
		{
			return;
		}
		
		Rect viewport = new Rect(0, 0, Screen.width, Screen.height);
		
		if ((bool) m_background)
		{
			GUI.DrawTexture(viewport, m_background);
		}
	}
	
	public void doFade(AnimationCurve curve, Texture background, Camera swap, bool swapToMasterCamera)
	{
		m_fadeoutCurve = curve;
		m_background = background;
		CameraManager camManager = Game.Acquire<CameraManager>();
		
		// The master camera is chosen when it is requested and exists. A given swap camera that is
		// already active becomes null. Otherwise swap is kept as passed.
		if (null != camManager && swapToMasterCamera && camManager.HasMasterCamera)
		{
			m_swapCamera = camManager.MasterCamera.GetComponent<Camera>();
		}
		else if (null != camManager && swap != null && camManager.ActiveCameraObject == swap.gameObject)
		{
			m_swapCamera = null;
		}
		else
		{
			m_swapCamera = swap;
		}

		// The curve needs at least one key, and the fade's duration is that key's time.
		m_fadeoutTime = curve.keys[curve.keys.Length - 1].time;
		
		m_fadeTimer.StartTiming();
	}
	
	public void setBackground(Texture background, bool startFadedIn)
	{
		m_background = background;
	}
}
