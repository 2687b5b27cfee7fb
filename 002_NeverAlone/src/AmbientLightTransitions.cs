/*
 * Drives the scene's ambient light colour between two keyframe colours. SetNextObject and
 * SetPrevObject shift the pair, Blend lerps between them, and Update writes the result into
 * RenderSettings.
 */
using UnityEngine;

public class AmbientLightTransitions : MultistepKeyframeCurve<Color>, IMultistepKeyframeGameObject<Color>
{
	Color m_prevColor;
	Color m_nextColor;
	Color m_currColor;        

	public override void Start()
	{        
		m_prevColor = Color.white;
		m_nextColor = Color.white;
		base.Start();
	}	

	public override void Update()
	{
        Zone activeZone = ZoneManager.Instance.ActiveZoneObject;
        if(activeZone == null)
        {
            return;
        }
        EnvironmentManager envManager = activeZone.EnvironmentManager;
        if (envManager == null)
        {
            return;
        }

        // The early returns above also skip base.Update. While time-of-day effects are suspended,
        // the colour is not written, but base.Update still runs.
        if (!envManager.SuspendTimeOfDayEffects)
	    {
		    RenderSettings.ambientLight = m_currColor;
	    }
        base.Update();
	}

	public override void Blend(float amount)
	{
		m_currColor = Color.Lerp(m_prevColor, m_nextColor, amount);
	}

	public override void SetNextObject(Color c)
	{
		m_prevColor = m_nextColor;
		m_nextColor = c;
	}

	public override void SetPrevObject(Color c)
	{
		m_nextColor = m_prevColor;
		m_prevColor = c;
	}	
}
