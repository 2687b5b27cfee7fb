/*
 * Animates two bars, one at the top and one at the bottom, in front of an orthographic camera.
 * Show starts a timer, and each frame Update evaluates the fade and shrink curves to set the bars'
 * alpha and height until m_runTime has passed. m_runTime is the later of the two curves' last key
 * times. Reset computes it, so Reset must run before any animation, and Start calls it. Showing
 * turns cinematic mode on and pushes VSync; hiding pops VSync, and cinematic mode is cleared only
 * when the hide animation finishes.
 */
using UnityEngine;

public class Letterbox : MonoBehaviour
{
	public Texture m_texture;
	public AnimationCurve m_fadeCurve;
	public AnimationCurve m_shrinkCurve;
	/// <summary>
	/// Used when the camera aspect is 1.5 or more, for example 16:9 (1.78). Narrower screens such
	/// as 4:3 (1.33) use m_heightPercentageSD instead.
	/// </summary>
	public float m_heightPercentage = 0.2f;
	public float m_heightPercentageSD = 0.4f;
	
	public Camera m_orthoCamera;
	public GameObject m_top;
	public GameObject m_bottom;
	public bool m_defaultOn;
	public bool m_showDebugButtons;
	
	Timer m_showTimer = new Timer();
	bool m_showing = true;
	float m_runTime;
	
	ConsoleVariable m_hideLetterbox;
	private void Awake()
	{
		m_hideLetterbox = new ConsoleVariable("hideLetterbox");
	}
	
	private void Start()
	{
		Reset();
		
		if(!m_defaultOn)
		{
			if(m_fadeCurve != null && m_fadeCurve.keys.Length > 0)
			{
				SetAlpha(m_top, 0f);
				SetAlpha(m_bottom, 0f);
			}
			
			if(m_shrinkCurve != null && m_shrinkCurve.keys.Length > 0)
			{
				SetHeight(0f);
			}
			
			m_showing = false;
		}
	}
	
	private void Update()
	{
		if(!m_showTimer.IsTiming())
			return;
		
		if(m_showTimer.IsRunElapsed(m_runTime))
		{
			m_showTimer.StopTiming();
			
			if(!m_showing)
				GameObjectSingleton<GamestateManager>.Instance.CinematicMode = false;
		}
		
		// The curves run from shown at time 0 to hidden at m_runTime, so showing evaluates them
		// backwards. With m_runTime 1 and 0.25 s elapsed, showing samples time 0.75.
		float fadeTime = m_showTimer.GetElapsed();
		if(m_showing)
			fadeTime = m_runTime - fadeTime;
        
		if(m_fadeCurve != null && m_fadeCurve.keys.Length > 0)
		{
			float alpha = m_fadeCurve.Evaluate(fadeTime);
			SetAlpha(m_top, alpha);
			SetAlpha(m_bottom, alpha);
		}
		
		if(m_shrinkCurve != null && m_shrinkCurve.keys.Length > 0)
		{
			float size = m_shrinkCurve.Evaluate(fadeTime);
			SetHeight(size);
		}
	}
	
	void SetAlpha(GameObject g, float a)
	{
		if(m_hideLetterbox.Integer > 0)
			a = 0.0f;
		
		Material material = g.GetComponent<Renderer>().material;
		if(material.HasProperty("_Color"))
		{
			Color color = material.color;
			material.color = new Color(color.r, color.g, color.b, a);
		}
		else if(material.HasProperty("_TintColor"))
		{
			Color color = material.GetColor("_TintColor");
			material.SetColor("_TintColor", new Color(color.r, color.g, color.b, a));
		}

		// A bar whose alpha is exactly zero is deactivated, and this includes the case where
		// hideLetterbox forces the alpha to zero.
		bool show = a != 0f;
		if(g.activeSelf != show)
			g.SetActive(show);
	}
	
	float HeightPercentage { get { return (m_orthoCamera.aspect < 1.5f) ? m_heightPercentageSD : m_heightPercentage; } }
	
	/// <summary>
	/// Both bars span the full camera width, and each is orthoSize × HeightPercentage × percentage
	/// tall. With size 5, HeightPercentage 0.2 and a full show, each bar is 1 unit tall and the
	/// bottom bar sits at y -4.
	/// </summary>
	void SetHeight(float percentage)
	{
		float o = m_orthoCamera.orthographicSize;
		float w = m_orthoCamera.aspect * o;
		
		m_top.transform.localPosition = new Vector3(-w, o, 20f);
		m_top.transform.localScale = new Vector3(w * 2f, o * HeightPercentage * percentage, 1f);
		
		m_bottom.transform.localPosition = new Vector3(-w, -o + (o * HeightPercentage * percentage), 20f);
		m_bottom.transform.localScale = new Vector3(w * 2f, o * HeightPercentage * percentage, 1f);
	}
	
	public void Show(bool on)
	{
		if(on)
		{
			GameObjectSingleton<GamestateManager>.Instance.CinematicMode = true;	
			RenderManager.Instance.PushVSync();
		}
		else
		{
			RenderManager.Instance.PopVSync();
		}
	
		if(Application.isEditor && !Application.isPlaying)
		{
			// If in editor, just turn it on right away.
			SetHeight(on ? 1 : 0);
		}
		else
		{
			// This will start the fade in/out process so long as any fade or shrink curves have been defined.
			
			// If we're already showing (off), bail.
			if(m_showing && on)
				return;
			if(!m_showing && !on)
				return;
			
			// Set current position.
			m_showing = on;
			
			// If we're already timing animation, switch to opposite direction.
			if(m_showTimer.IsTiming() && !m_showTimer.IsRunElapsed(m_runTime))
			{
				// Reversing mid-animation mirrors the elapsed time so the bars continue from their
				// current state. For example, 0.3 s into a 1 s show becomes 0.7 s into the hide.
				m_showTimer.SetElapsed(m_runTime - m_showTimer.GetElapsed());
			}

			if(!m_showTimer.IsTiming() || m_showTimer.IsRunElapsed(m_runTime))
			{
				// If timer not running, just start out.
				m_showTimer.StartTiming();
			}
		}
	}

	public void Reset()
	{
		if(m_orthoCamera == null)
		{
			Debug.LogError("Ortho camera is null. Letterbox will not work.");
			return;
		}

		float o = m_orthoCamera.orthographicSize;
		float w = m_orthoCamera.aspect * o;

		//////////////////////////////////////////////////////////////////////////
		// HACK!!
		// For now, hard code the aspect ratio to 16:9 so that the letterbox
		// is the same size no matter what kind of monitor we're running.
		//////////////////////////////////////////////////////////////////////////
		float desiredAspect = 0.5625f;
		// The sizes here assume 16:9: h is w × 9/16, and o becomes orthoSize × 16/9. A size-5
		// camera at 16:9 therefore gives h 5 and o about 8.89.
		float h = w * desiredAspect;
		o = o * (1.0f / desiredAspect);

		m_top.transform.localPosition = new Vector3(-o, h, 20f);
		m_top.transform.localScale = new Vector3(o * 2f, h * HeightPercentage, 1f);
		
		m_bottom.transform.localPosition = new Vector3(-o, -h + (h * HeightPercentage), 20f);
		m_bottom.transform.localScale = new Vector3(o * 2f, h * HeightPercentage, 1f);
		
		float fadeKeyTime = (m_fadeCurve == null || m_fadeCurve.keys.Length == 0) ? 0f : m_fadeCurve.keys[m_fadeCurve.keys.Length - 1].time;
		float shrinkKeyTime = (m_shrinkCurve == null || m_shrinkCurve.keys.Length == 0) ? 0f : m_shrinkCurve.keys[m_shrinkCurve.keys.Length - 1].time;
		
		m_runTime = (fadeKeyTime > shrinkKeyTime) ? fadeKeyTime : shrinkKeyTime;
	}
}
