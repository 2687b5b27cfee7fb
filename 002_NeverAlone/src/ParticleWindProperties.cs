/*
 * Makes a particle system respond to weather. Once a zone with a weather manager is active, it
 * registers with one or more WeatherManager instances, which then tilt its parent to match the
 * wind. Each frame it scales the emission rate captured at registration by a curve of time of day,
 * weather system state or wind strength. Start caches components, and registration waits for the
 * first Update that finds the zone ready.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
[RequireComponent(typeof(Transform))]
public class ParticleWindProperties : MonoBehaviour
{
    public float m_forceMultiplier = 1;
    /// <summary>
    /// Chooses which weather managers receive this component: every one in the scene, the active
    /// zone's, or the enclosing WeatherManager, which registers Parent-type children itself in its
    /// Start.
    /// </summary>
    public ParticleRegisterType m_registerWithWeatherType = ParticleRegisterType.Zone;
    public AnimationCurve m_strengthToEmissionRateCurve;
    public TransitionSource m_transitionSource;
    /// <summary>
    /// When set, the emission rate follows the size of the scale transform, multiplied by
    /// m_densityMultiplier.
    /// </summary>
    public bool m_maintainDensity;
    public float m_densityMultiplier = 1f;
    public Transform m_scaleTransform;
    private bool m_initialized;
    private float m_baseEmissionRate;
    /// <summary>
    /// Reference size for density scaling; its magnitude is the square root of 3.
    /// </summary>
    private Vector3 m_initialSize = new Vector3(1, 1, 1);

    private ParticleSystem m_particleSystem;
    private InteractiveCloth m_interactiveCloth;

    public ParticleSystem ParticleSystem
    {
        get
        {
            return m_particleSystem;
        }

        private set
        {
            m_particleSystem = value;
        }
    }
    public InteractiveCloth InteractiveCloth
    {
        get
        {
            return m_interactiveCloth;
        }

        private set
        {
            m_interactiveCloth = value;
        }
    }

    void Start()
    {
        m_scaleTransform = m_scaleTransform != null ? m_scaleTransform : gameObject.GetComponent<Transform>();
        m_particleSystem = gameObject.GetComponent<ParticleSystem>();
        m_interactiveCloth = gameObject.GetComponent<InteractiveCloth>();
        
        if (m_interactiveCloth != null)
        {
            Debug.LogError("[" + Time.frameCount + "]" + GetType() + "[" + gameObject.name + "]::Start found InteractiveCloth component");
        }
    }

    /// <summary>
    /// Called from Update each frame until the active zone and its weather manager exist;
    /// m_initialized stays false, so registration is retried until then.
    /// </summary>
    private void LateStart()
    {
        Zone zone = ZoneManager.Instance.ActiveZoneObject;
        if (zone == null)
        {
            return;
        }

        if (zone.WeatherManager == null)
        {
            return;
        }

        switch (m_registerWithWeatherType)
        {
            case ParticleRegisterType.All:
                {
                    WeatherManager[] managers = FindObjectsOfType(typeof(WeatherManager)) as WeatherManager[];
                    foreach (WeatherManager manager in managers)
                    {
                        manager.RegisterWindSystem(this);
                    }
                    break;
                }
            case ParticleRegisterType.Zone:
                {
                    WeatherManager manager = zone.WeatherManager;
                    if (manager == null)
                    {
                        return;
                    }

                    manager.RegisterWindSystem(this);
                    break;
                }
            case ParticleRegisterType.Parent:
                {
                    // Registration is handled by the weatherManager since it is the only object which can access its self
                    break;
                }
        }

        // The emission rate present at registration becomes the base that Update multiplies, so
        // Update's own writes never compound.
        m_baseEmissionRate = m_particleSystem.emissionRate;
        m_initialized = true;
    }


    void Update()
    {
        if (!m_initialized)
        {
            LateStart();
            return;
        }

        // With no curve, or a curve with no keys, the emission rate is left unchanged.
        if ((null == m_strengthToEmissionRateCurve) || (0 == m_strengthToEmissionRateCurve.length))
        {
            return;
        }

        float strength = 0f;
        Zone zone = ZoneManager.Instance.ActiveZoneObject;
        if (zone == null)
        {
            return;
        }

        // Sources not listed here leave strength at 0.
        switch (m_transitionSource)
        {
            case TransitionSource.EnvironmentTime:
                EnvironmentManager environmentManager = zone.EnvironmentManager;
                if (environmentManager == null)
                {
                    return;
                }

                strength = environmentManager.GetTimeOfDay();
                break;

            case TransitionSource.WeatherSystem:
                if (zone.WeatherManager == null)
                {
                    return;
                }

                strength = zone.WeatherManager.GetWeatherSystemValue(gameObject);
                break;

            case TransitionSource.WindStrength:
                strength = Mathf.Abs(WeatherManager.WindIntensity);
                break;
        }

        float EmissionRate = m_strengthToEmissionRateCurve.Evaluate(strength);
        // Density example: localScale (2, 2, 2) has magnitude about 3.46; divided by about 1.73
        // that gives 2, so with multiplier 1 the emission doubles.
        float scale = m_maintainDensity ? m_scaleTransform.localScale.magnitude / m_initialSize.magnitude * m_densityMultiplier : 1f;
        m_particleSystem.emissionRate = EmissionRate * scale * m_baseEmissionRate;
    }
}
