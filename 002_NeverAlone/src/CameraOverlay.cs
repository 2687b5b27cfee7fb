/*
 * Sizes a textured quad to fill an orthographic camera's view and fades it by writing an alpha
 * into its material's _Color and _TintColor. The Alpha setter activates or deactivates the
 * GameObject around zero. Fade starts a timer that Update follows along an AnimationCurve, and it
 * can hand player input back when the curve ends.
 */
using UnityEngine;

public class CameraOverlay : MonoBehaviour
{
	public Camera m_orthoCamera = null;
	public Texture m_overlay = null;
	public float m_alpha = 0.0f;
	
	/// <summary>
	/// Lets Update touch the material only on frames where the alpha actually changed.
	/// </summary>
	private float m_prevAlpha = 0.0f;
	/// <summary>
	/// Captured in ResetDimensions so that Reset can put the starting texture back after Overlay
	/// swaps it.
	/// </summary>
	private Texture m_originalTexture = null;

	private Timer m_fadeTimer = new Timer();
	private AnimationCurve m_fadeCurve = null;
	
	private bool m_restoreInput = false;
	
	// Use this for initialization
	void Start ()
	{
		ResetDimensions();
	}
	
	public void Reset()
	{
		GetComponent<Renderer>().material.SetTexture("_MainTex", m_originalTexture);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Because setting Alpha near zero deactivates the object, Update stops running until
		// something reactivates it, even if the fade timer is still going.
		if (m_fadeTimer.IsTiming())
		{
			float alpha = m_fadeCurve.Evaluate(m_fadeTimer.GetElapsed());
			
			Alpha = alpha;
				
			// - grab last keyframe time
			float time = m_fadeCurve.keys[m_fadeCurve.keys.Length-1].time;

			// The fade ends once the elapsed time passes the time of the curve's last key.
			if (m_fadeTimer.IsRunElapsed(time))
			{
				m_fadeTimer.StopTiming();
                if (m_restoreInput)
                {
                    InputSystem.SetPlayerInputIgnored(false);
                }
			}
		}
		
		// Both properties are checked, so the alpha reaches whichever colour property the shader
		// exposes.
		if (m_alpha != m_prevAlpha)
		{
			if (GetComponent<Renderer>().material.HasProperty("_Color"))
			{
				Color color = GetComponent<Renderer>().material.GetColor("_Color");
				GetComponent<Renderer>().material.SetColor("_Color", new Color(color.r, color.g, color.b, m_alpha));
			}
			if (GetComponent<Renderer>().material.HasProperty("_TintColor"))
			{
				Color color = GetComponent<Renderer>().material.GetColor("_TintColor");
				GetComponent<Renderer>().material.SetColor("_TintColor", new Color(color.r, color.g, color.b, m_alpha));
			}
		}
			
		m_prevAlpha = m_alpha;
	}
	
	/// <summary>
	/// An alpha above float.Epsilon activates the object and one below deactivates it; a value of
	/// exactly float.Epsilon leaves its active state unchanged.
	/// </summary>
	public float Alpha
	{
		set
		{
			m_alpha = value;
				
			if (m_alpha > float.Epsilon && !gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
			
			if (m_alpha < float.Epsilon && gameObject.activeSelf)
			{
				gameObject.SetActive(false);
			}
				
		}
	}
	
	public Texture Overlay
	{
		set
		{
			m_overlay = value;
				
			if (m_overlay != null)
			{
				GetComponent<Renderer>().material.SetTexture("_MainTex", m_overlay);
				gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// The curve needs at least one key, since Update reads the last one. restoreInput only
	/// re-enables input at the end; this method does not ignore input itself.
	/// </summary>
	public void Fade(AnimationCurve curve, bool restoreInput)
	{
		m_restoreInput = restoreInput;
		m_fadeCurve = curve;
		m_fadeTimer.StartTiming();
	}
	
	/// <summary>
	/// With orthographicSize 5 and aspect 16/9, height is 5 and width is 8.89. That gives a local
	/// position of (-8.89, 5, 20.1) and a scale of (17.78, 10, 1), which is twice the half-extents.
	/// The object is then hidden if the alpha is about zero or no overlay is set.
	/// </summary>
	public void ResetDimensions()
	{
		if (m_orthoCamera == null)
			return;
		
		float height = m_orthoCamera.orthographicSize;
		float width = m_orthoCamera.aspect * height;
		
		transform.localPosition = new Vector3(-width, height, 20.1f);
		transform.localScale = new Vector3(width * 2, height * 2, 1);
			
		if (GetComponent<Renderer>().material.HasProperty("_TintColor"))
		{
			Color color = GetComponent<Renderer>().material.GetColor("_TintColor");
			GetComponent<Renderer>().material.SetColor("_TintColor", new Color(color.r, color.g, color.b, m_alpha));
		}
		
		if (GetComponent<Renderer>().material.HasProperty("_Color"))
		{
			Color color = GetComponent<Renderer>().material.GetColor("_Color");
			GetComponent<Renderer>().material.SetColor("_Color", new Color(color.r, color.g, color.b, m_alpha));
		}
		
		if (m_overlay != null)
		{
			m_originalTexture = m_overlay;
			GetComponent<Renderer>().material.SetTexture("_MainTex", m_overlay);
		}

		if (m_alpha < float.Epsilon || m_overlay == null)
		{
			gameObject.SetActive(false);
		}
	}
}
