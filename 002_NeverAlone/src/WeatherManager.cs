/*
 * Keeps global wind state in statics and applies it to registered particle systems, wind audio and
 * controller rumble. Callers either set WindIntensity and AudioIntensity directly or add samples
 * through the Accumulate methods. LateUpdate then adopts the frame's averages, if any samples
 * arrived, and clears the accumulators for the next frame. Each instance maps weather-system
 * objects to float states and tilts registered particles toward the wind. It also fades in wind
 * sounds one band of audio intensity after another.
 */
using System.Collections.Generic;
using UnityEngine;

// Wind Blows in the positive X axis
public class WeatherManager : MonoBehaviour, NeverAlone.Restorable
{
    /// <summary>
    /// Minimum gap between rumble pulses, and the duration of each pulse.
    /// </summary>
    private const float s_rumblePollTime = 0.1f; // in seconds
    public static float WindIntensity
    {
        get { return s_windIntensity; }
        // Setting the intensity also replaces the running average with this value but keeps the
        // sample count.
        set
        {
            s_windIntensity = value;
            s_averageWindIntensity = value;
        }
    }

    /// <summary>
    /// Adds one sample to a running mean. The post-increment multiplies the old mean by the old
    /// count and divides by the new count. With mean 0.5 over 1 sample, adding 1.0 gives (0.5 * 1 +
    /// 1.0) / 2 = 0.75; the first sample after LateUpdate's clear gives the sample itself.
    /// </summary>
    public static void AccumulateWindIntensity(float intensityValue)
	{
        s_averageWindIntensity = ((s_averageWindIntensity * s_numWindControllers++) + intensityValue) / s_numWindControllers;
	}

    public static float AudioIntensity
    {
        get{ return s_audioIntensity; }
        set 
        { 
            s_audioIntensity = Mathf.Clamp(Mathf.Abs(value), 0f, 1f); 
            s_audioIntensityAverage = s_audioIntensity; // for accumulating
        }
    }

    /// <summary>
    /// Averages audio samples using the wind sample count, so AccumulateWindIntensity must already
    /// have counted the current caller. With count 2 and a previous average of 0.4, adding 0.8
    /// gives (0.4 * 1 + 0.8) / 2 = 0.6. Each input is first made absolute and clamped to 0..1.
    /// </summary>
    public static void AccumulateAudioIntensity(float intensity)
    {
        DebugTools.Assert(s_numWindControllers > 0, "WeatherManager.AccumulateAudioIntensity - s_numWindControllers is 0!");
        intensity = Mathf.Clamp(Mathf.Abs(intensity), 0f, 1f); 
        int count = Mathf.Max(s_numWindControllers, 1);
        s_audioIntensityAverage = ((s_audioIntensityAverage * (count - 1)) + intensity)/count;
    }

    /// <summary>
    /// Wind intensity times 10, always non-negative; WindVelocity keeps the sign along positive X.
    /// </summary>
    public static float WindSpeed
    {
        get { return Mathf.Abs(s_windIntensity * s_windIntensityToSpeedScalar); }
    }
    public static Vector3 WindVelocity
    {
        get { return Vector3.right * s_windIntensity * s_windIntensityToSpeedScalar; }
    }
    public static bool WindIsInForwardDirection
    {
        get { return s_windIntensity >= 0; }
    }
    public static bool ShowWindVelocity
    {
        get { return s_showWindVelocity; }
        set { s_showWindVelocity = value; }
    }
    public float[] WeatherStates
    {
        get { return m_weatherStates; }
        set { m_weatherStates = value; }
    }
    public GameObject[] WeatherSystems
    {
        get { return m_weatherSystems; }
    }
    /// <summary>
    /// Applies the particle cap to every registered system, raising negative values to 0.
    /// </summary>
    public int BlizzardParticleLimit
    {
        set
        {
            for (int i = 0; i < m_affectedByWeather.Count; ++i)
            {
                ParticleSystem system = m_affectedByWeather[i].ParticleSystem;
                if (system != null)
                {
                    system.maxParticles = Mathf.Clamp(value, 0, int.MaxValue);
                }
            }
        }
    }

    public const float s_windIntensityToSpeedScalar = 10;

    [SerializeField]
    [Range(0.1f, 2f)]
    private float m_maxWindIntensityMagnitudeHint = 1f;
    [SerializeField]
    private GameObject[] m_weatherSystems;
    private static float s_windIntensity = 0f;
    private static bool s_showWindVelocity = false;
    private float[] m_weatherStates;
    [SerializeField]
    [Range(0.1f, 90f)]
    private float m_maxParticleAngle = 70;
    [SerializeField]
    private AnimationCurve m_particleAngleCurve = new AnimationCurve();

    [SerializeField]
    private AnimationCurve m_rumbleCurve;
    /// <summary>
    /// Particle systems tilted by ApplyWind; filled by ParticleWindProperties.LateStart and, for
    /// Parent-type children, by Start.
    /// </summary>
    private List<ParticleWindProperties> m_affectedByWeather;

    private ParticleSystem.Particle[] m_particleBuffer;
    private static float s_averageWindIntensity = 0f;
    private static int s_numWindControllers = 0;

    private static float s_audioIntensity = 0f;
    private static float s_audioIntensityAverage = 0f;
    private Timer m_rumblePollTimer;
    
    private static readonly string[] s_audioItemIdsWind = { "SFX_GLO_Blizzard_Light", "SFX_GLO_Blizzard_Medium", "SFX_GLO_Blizzard_Heavy" };
    private List<AudioObject> m_audioObjectsWind;

    public void RegisterWindSystem(ParticleWindProperties p)
    {
        m_affectedByWeather.Add(p);
    }

    /// <summary>
    /// Returns the absolute state of the given system, reduced slightly so that 1 reads as 0.9999.
    /// States are matched to systems by index, and objects not in m_weatherSystems read 0.
    /// </summary>
    public float GetWeatherSystemValue(GameObject obj)
    {
        for (int i = 0; i < m_weatherSystems.Length; i++)
        {
            if (m_weatherSystems[i] == obj)
            {
                return Mathf.Abs(m_weatherStates[i]) - 0.0001f;
            }
        }
        return 0f;
    }

    /// <summary>
    /// Does nothing while no states exist, and for objects not listed.
    /// </summary>
    public void SetWeatherSystemValue(GameObject obj, float val)
    {
        if ((null == m_weatherStates) || (0 == m_weatherStates.Length))
        {
            return;
        }
        for (int i = 0; i < m_weatherSystems.Length; i++)
        {
            if (m_weatherSystems[i] == obj)
            {
                m_weatherStates[i] = val;
                return;
            }
        }
    }

    void Awake()
    {
        m_affectedByWeather = new List<ParticleWindProperties>();
        m_particleBuffer = new ParticleSystem.Particle[10000];
        m_rumblePollTimer = new Timer();
        m_audioObjectsWind = new List<AudioObject>(s_audioItemIdsWind.Length);
    }

    /// <summary>
    /// Registers with the active zone; with no zone active, the rest of setup, including audio, is
    /// skipped.
    /// </summary>
    void Start()
    {
        Zone zone = ZoneManager.Instance.ActiveZoneObject;
        if (zone == null)
        {
            return;
        }
        zone.RegisterWeatherManager(this);

        if (m_weatherSystems != null)
        {
            // Resizes states to match the systems, discarding existing values when the lengths
            // differ.
            if ((null == WeatherStates) || (m_weatherSystems.Length != WeatherStates.Length))
            {
                WeatherStates = new float[m_weatherSystems.Length];
            }
        }

        ParticleWindProperties[] particleWindPropertiesArray = GetComponentsInChildren<ParticleWindProperties>();
        if (particleWindPropertiesArray != null)
        {
            foreach (ParticleWindProperties particleWindProperties in particleWindPropertiesArray)
            {
                if (ParticleRegisterType.Parent == particleWindProperties.m_registerWithWeatherType)
                {
                    RegisterWindSystem(particleWindProperties);
                }
            }
        }

        for (int i = 0; i < s_audioItemIdsWind.Length; i++)
        {
            // Each wind sound starts silent; UpdateWindAudio raises its volume.
            AudioObject audioObject = AudioController.Play(s_audioItemIdsWind[i], this.gameObject.transform);
            
            if(audioObject != null)
            {
                audioObject.volume = 0f;
                m_audioObjectsWind.Add(audioObject);
            }
        }
    }

    void LateUpdate()
    {
        UpdateWindAudio();

        if (VideoAdvancedSettings.DynamicSnowParticlesEnabled)
        {
            for (int i = 0; i < m_affectedByWeather.Count; i++)
            {
                ApplyWind(m_affectedByWeather[i]);
            }
        }

        RumbleSystem rumble = Game.Acquire<RumbleSystem>();
        // Rumble runs only while wind speed exceeds 0.5, at most once per poll interval. The curve
        // input is speed as a fraction of 10. When the wind blows toward positive X, the first
        // value is full and the second halved; otherwise the reverse. Pulses under 0.2 on both
        // sides are dropped.
        if (rumble != null && m_rumbleCurve != null && WindSpeed > 0.5)
        {
            if (!m_rumblePollTimer.IsTiming()) m_rumblePollTimer.StartTiming();
            if (s_rumblePollTime < m_rumblePollTimer.GetElapsed() )
            {
                float intensity = m_rumbleCurve.Evaluate(Mathf.Clamp(WindSpeed, 0, s_windIntensityToSpeedScalar) / s_windIntensityToSpeedScalar);
                
                float left = intensity;
                if (WindVelocity.x > 0f)
                {
                    intensity = left / 2;
                }
                else
                {
                    left = intensity / 2;
                }

                if( left > 0.2f || intensity > 0.2f )
                {
                	rumble.Rumble(left, intensity, s_rumblePollTime);
                }

                m_rumblePollTimer.StartTiming();
            }
        }

        // Adopts this frame's averages only if some sample arrived, then zeroes the accumulators
        // so the next frame starts fresh.
        if (s_numWindControllers > 0)
        {
            s_windIntensity = s_averageWindIntensity;
            s_audioIntensity = s_audioIntensityAverage;
        }
        s_numWindControllers = 0;
        s_averageWindIntensity = 0f;
        s_audioIntensityAverage = 0f;
    }

    private void OnDestroy()
    {
        for (int i = 0; i < m_audioObjectsWind.Count; i++)
        {
            if (m_audioObjectsWind[i] != null)
            {
                m_audioObjectsWind[i].Stop();
            }
        }

        m_audioObjectsWind.Clear();
        m_audioObjectsWind = null;
    }

    /// <summary>
    /// Destroys the wind sound objects; OnPostCache recreates them silent, the same way Start does.
    /// </summary>
    public void OnPreCache()
    {
        for (int i = 0; i < m_audioObjectsWind.Count; i++)
        {
            GameObject.DestroyImmediate(m_audioObjectsWind[i].gameObject);
        }

        m_audioObjectsWind.Clear();
    }

    public void OnPostCache()
    {
        for (int i = 0; i < s_audioItemIdsWind.Length; i++)
        {
            AudioObject audioObject = AudioController.Play(s_audioItemIdsWind[i], this.gameObject.transform);

            if (audioObject != null)
            {
                audioObject.volume = 0f;
                m_audioObjectsWind.Add(audioObject);
            }
        }
    }

    private void ApplyWind(ParticleWindProperties particleWind)
    {
        if (particleWind == null)
        {
            return;
        }

        // Particles outside the active object region are skipped.
        if (!EnableObjectRegion.IsObjectActive(particleWind.gameObject))
        {
            return;
        }
        float strengthMultiplier = particleWind.m_forceMultiplier;
        float windForce = (WindVelocity.x * strengthMultiplier);

        ParticleSystem particleSystem = particleWind.ParticleSystem;

        if (particleSystem != null && particleSystem.gameObject.activeInHierarchy && particleSystem.isPlaying)
        {
            // Tilts the particle system's parent about Z: magnitudeBlend is shifted from -1..1 to
            // 0..1 and lerped between minus and plus the maximum angle. With m_maxParticleAngle 70
            // and a curve value of 1, intensity 1 gives 70 degrees, 0 gives 0 and -1 gives -70;
            // Lerp clamps values beyond the ends.
            float magnitudeBlend = s_windIntensity * m_particleAngleCurve.Evaluate(s_windIntensity);
            float intensity = (magnitudeBlend + 1) * 0.5f;
            float angle = Mathf.Lerp(-m_maxParticleAngle, m_maxParticleAngle, intensity);
            particleSystem.transform.parent.localEulerAngles = new Vector3(0f, 0f, angle);
            // In this way we can control the angle of the particles with the amount of wind
        }

        InteractiveCloth cloth = particleWind.InteractiveCloth;
        if (cloth != null && cloth.gameObject.activeSelf && cloth.gameObject.activeInHierarchy)
        {
            Debug.LogError("[" + Time.frameCount + "]" + GetType() + "::ApplyWind " + particleWind.name + " has interactive cloth!");
            cloth.AddForceAtPosition(new Vector3(windForce, 0, 0), Vector3.zero, 1000);
        }
    }

    /// <summary>
    /// Splits 0..m_maxWindIntensityMagnitudeHint into one band per sound; each volume follows how
    /// far audio intensity has passed through that sound's band. With hint 1, three sounds and
    /// intensity 0.5, the band levels are 1, 0.5 and 0. Each level is then multiplied by the sub
    /// item, item and category volumes and clamped to 0..1.
    /// </summary>
    private void UpdateWindAudio()
    {
        if(m_audioObjectsWind.Count > 0)
        {
            // Assume index size of 3 -> range size is 0.333... 
            float rangeSize = m_maxWindIntensityMagnitudeHint / m_audioObjectsWind.Count;

            for (int i = 0; i < m_audioObjectsWind.Count; i++)
            {
                float rangeMin = i * rangeSize;
                float rangeMax = (i + 1) * rangeSize;
                
                float clampedIntensity = Mathf.Clamp(s_audioIntensity, rangeMin, rangeMax);

                float intensity = (clampedIntensity - rangeMin)/rangeSize;
                AudioSubItem subItem = m_audioObjectsWind[i].subItem;
                if (null != subItem)
                {
                    AudioItem item = subItem.item;
                    if (null != item)
                    {
                        AudioCategory category = item.category;
                        if (null != category)
                        {
                            float computedVolume = subItem.Volume * item.Volume * category.VolumeTotal;
                            m_audioObjectsWind[i].volume = Mathf.Clamp(intensity * computedVolume, 0f, 1f);
                        }
                    }
                }
            }
        }
    }
}
