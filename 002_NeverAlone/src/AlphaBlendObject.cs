/*
 * Fades the alpha of every material on this GameObject's own renderers along an animation curve.
 * Awake caches each renderer with its material array and applies the curve's value at zero. Each
 * Update picks one input: the active zone's time of day, its weather system value for this object,
 * or the absolute wind intensity. It evaluates the curve on that input and writes the result
 * through SetAlpha. Only the alpha of the _Color and _TintColor properties changes; RGB is kept.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlphaBlendObject : MonoBehaviour
{
	public AnimationCurve m_strengthToAlphaCurve;
	public TransitionSource m_transitionSource;
	private float m_prevAlpha;
	/// <summary>
	/// Filled only in Awake, so renderers added to the object later are not faded.
	/// </summary>
	private List<CachedRenderer> m_rendererList = new List<CachedRenderer>();
	public bool m_debug = false;

	struct CachedRenderer
	{
		public Renderer m_renderer;
		public Material[] m_materials;
		public CachedRenderer(Renderer renderer, Material[] mats)
		{
			m_renderer = renderer;
			m_materials = mats;
		}
	}

    void Awake()
    {
		m_rendererList.Clear();
		Renderer[] rendererArray = GetComponents<Renderer>();
		foreach (var entry in rendererArray)
		{
			// entry.materials gives this renderer's own material instances, so changing alpha here
			// does not alter materials shared with other objects.
			m_rendererList.Add(new CachedRenderer(entry, entry.materials));
		}

		//set to zero right away
		if (m_strengthToAlphaCurve != null)
		{
			float alpha = m_strengthToAlphaCurve.Evaluate(0.0f);

			SetAlpha( alpha );
		}        
    }

    void SetAlpha( float val )
    {
		for (int i = 0; i < m_rendererList.Count; i++)
		{
			for (int j = 0; j < m_rendererList[i].m_materials.Length; j++)
			{
				// A material exposing both _Color and _TintColor gets both alphas set to the same
				// value; one with neither is skipped.
				if (m_rendererList[i].m_materials[j].HasProperty("_Color"))
				{
					//grab color and only modulate the alpha
					Color color = m_rendererList[i].m_materials[j].color;
					color.a = val;
					//set it
					m_rendererList[i].m_materials[j].color = color;
				}

				//also check for the _TintColor property on the main shader
				if (m_rendererList[i].m_materials[j].HasProperty("_TintColor"))
				{
					//grab color and only modulate the alpha
					Color color = m_rendererList[i].m_materials[j].GetColor("_TintColor");
					color.a = val;
					//set it
					m_rendererList[i].m_materials[j].SetColor("_TintColor", color);
				}
			}
		}
    }

    public void Update()
    {    
        if(m_strengthToAlphaCurve == null)
        {
            // Without a curve, or when any lookup below fails, the alpha keeps its last value for
            // this frame.
            return;
        }

        float time = 0.0f;
        Zone activeZone = ZoneManager.Instance.ActiveZoneObject;
        if(activeZone == null)
        {
            return;
        }
        switch(m_transitionSource)
        {
            case TransitionSource.EnvironmentTime:
                EnvironmentManager envManager = activeZone.EnvironmentManager;
                if(envManager == null)
                {
                    return;
                }
                time = envManager.GetTimeOfDay();
                break;
            case TransitionSource.WeatherSystem:
                if(activeZone.WeatherManager == null)
                {
                    return;
                }
                time = activeZone.WeatherManager.GetWeatherSystemValue(this.gameObject);
                break;
            case TransitionSource.WindStrength:
                // Absolute value, so wind intensities of -0.5 and 0.5 produce the same alpha.
                time = Mathf.Abs(WeatherManager.WindIntensity);
                break;
            // Any other source leaves time at 0, giving the same alpha Awake applied.
            default:
                break;
        }
        float alpha = m_strengthToAlphaCurve.Evaluate(time);

        m_prevAlpha = alpha;
        
        SetAlpha( alpha );        
    }
}
