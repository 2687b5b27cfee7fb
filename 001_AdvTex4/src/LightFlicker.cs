/*
 * Makes a set of lights flicker by blending each light's intensity and colour from a previous
 * target towards a new random one over a randomly varied interval. ResetLights records the
 * starting intensities, sizes the per-light arrays and sets the first targets. Update blends
 * towards the targets and, when the interval ends, GetNewState picks the next ones. With
 * probability m_flickerChance the new targets are also copied into the previous ones, so the light
 * jumps straight to them instead of fading.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour {

    public Light[] m_lights;

    public float m_minLuminance = 0.5f;
    public float m_maxLuminance = 1.5f;
    public float m_updateFrequency = 0.2f;
    public float m_updateFrequencyOffset = 0.1f;
    public float m_flickerChance = 0.2f;

    public Color m_darkColour;
    public Color m_brightColour;

    private float[] m_luminances;
    private Color[] m_lastColours;
    private Color[] m_newColours;
    private float[] m_lastIntensities;
    private float[] m_newIntensities;

    private float m_lastTime;
    private float m_nextTime;

    void Start()
    {
        ResetLights();
    }

    // Update is called once per frame
    void Update() 
    {
        if (m_lights.Length == 0)
            return;

        // Rebuilds the per-light arrays if the number of lights has changed since they were sized.
        if (m_lights.Length != m_luminances.Length)
        {
            ResetLights();
        }

        float time = Time.time;
        float length = m_nextTime - m_lastTime;

        // For example, lastTime 10, nextTime 10.2 and time 10.1 give incr 0.5; clamping holds incr
        // at 1 once the interval has passed.
        float incr = Mathf.Clamp01((time - m_lastTime) / length);

        for (int i = 0; i < m_lights.Length; ++i)
        {
            m_lights[i].intensity = Mathf.Lerp(m_lastIntensities[i], m_newIntensities[i], incr);
            m_lights[i].color = Color.Lerp(m_lastColours[i], m_newColours[i], incr);
        }

        if (time >= m_nextTime)
        {
            GetNewState();
        }
	}

    private void ResetLights()
    {
        GetLuminances();

        m_lastIntensities = new float[m_lights.Length];
        m_newIntensities = new float[m_lights.Length];
        m_lastColours = new Color[m_lights.Length];
        m_newColours = new Color[m_lights.Length];

        for (int i = 0; i < m_lights.Length; ++i)
        {
            // Starting the target at the light's own intensity means the first GetNewState copies
            // it into the previous value, so the first fade begins from the original brightness.
            m_newIntensities[i] = m_luminances[i];
            GetNewColour(ref m_newColours[i]);
        }

        GetNewState();
    }

    private void GetNewState()
    {
        m_lastTime = Time.time;

        // Randomness in at overall speed and if should be off completely
        float frequency = m_updateFrequency;
        // With the defaults 0.2 ± 0.1, each interval lasts between 0.1 and 0.3 seconds.
        frequency += Random.Range(-m_updateFrequencyOffset, m_updateFrequencyOffset);
        m_nextTime = m_lastTime + frequency;

        if (Random.value < m_flickerChance)
        {
            for (int i = 0; i < m_lights.Length; ++i)
            {
                m_newIntensities[i] = Random.Range(m_minLuminance, m_maxLuminance);
                GetNewColour(ref m_newColours[i]);

                m_lastIntensities[i] = m_newIntensities[i];
                m_lastColours[i] = m_newColours[i];
            }
        }
        else
        {
            for (int i = 0; i < m_lights.Length; ++i)
            {
                m_lastIntensities[i] = m_newIntensities[i];
                m_lastColours[i] = m_newColours[i];

                m_newIntensities[i] = Random.Range(m_minLuminance, m_maxLuminance);
                GetNewColour(ref m_newColours[i]);
            }
        }
    }

    private void GetNewColour(ref Color col)
    {
        // Each channel is picked on its own, so the colour can land anywhere in the box between
        // the dark and bright colours, not only on the line joining them.
        col.r = Random.Range(m_darkColour.r, m_brightColour.r);
        col.g = Random.Range(m_darkColour.g, m_brightColour.g);
        col.b = Random.Range(m_darkColour.b, m_brightColour.b);
    }

    private void GetLuminances()
    {
        if (m_lights.Length == 0)
            return;

        m_luminances = new float[m_lights.Length];
        for (int i = 0; i < m_lights.Length; ++i)
        {
            m_luminances[i] = m_lights[i].intensity;
        }
    }
}
