/*
 * Fades out a ragdoll after a delay and then destroys it. Start caches the child lights and
 * skinned renderers and starts a wait timer, and Update switches to a fade timer once m_waitTime
 * seconds have passed. During the fade each cached light and renderer is scaled linearly toward
 * zero, and at the end the optional m_reparentable object and this object are destroyed.
 */
using UnityEngine;

public class BolaRagdoll : MonoBehaviour 
{
    public float m_waitTime = 10.0f;
    public float m_fadeTime = 10.0f;

    public Light m_mainLight;
    public Renderer m_mainRenderer;

    public Rigidbody m_reparentable;

    private Timer m_waitTimer = new Timer();
    private Timer m_fadeTimer = new Timer();

    /// <summary>
    /// Baselines come from the main light and main renderer only, and every child fades from these
    /// values. For example, 5 s into a 10 s fade, fadePercentage is 0.5, so each light gets half of
    /// the main light's starting intensity.
    /// </summary>
    private float m_initIntensity;
    private float m_initAlpha;

    private Light[] m_lights;
    private SkinnedMeshRenderer[] m_renderers;

	void Start ()
    {
        m_lights = GetComponentsInChildren<Light>();
        m_renderers = GetComponentsInChildren<SkinnedMeshRenderer>();

        if( m_mainLight != null )
            m_initIntensity = m_mainLight.intensity;

        if( m_mainRenderer != null )
            m_initAlpha = m_mainRenderer.material.GetColor( "_TintColor" ).a;

        m_waitTimer.StartTiming();
	}
	
	void Update () 
    {
        if( m_waitTimer.IsTiming() && m_waitTimer.HasElapsed( m_waitTime ) )
        {
            m_waitTimer.StopTiming();

            m_fadeTimer.StartTiming();
        }
        
        // are we fading?
        if( m_fadeTimer.IsTiming() )
        {
            // calculate current fade offset
            float fadePercentage = m_fadeTimer.GetElapsed() / m_fadeTime;

            // light falls off
            for( int i = 0; i < m_lights.Length; i++ )
                m_lights[i].intensity = m_initIntensity * (1.0f - fadePercentage);

            // renderer fades out
            for( int i = 0; i < m_renderers.Length; i++ )
            {
                SkinnedMeshRenderer r = m_renderers[i];
                Color c = r.material.GetColor( "_TintColor" );
                c.a = (1.0f - fadePercentage) * m_initAlpha;
                r.material.SetColor( "_TintColor", c );
            }

            // are we done fading?
            if( m_fadeTimer.IsRunElapsed( m_fadeTime ) )
            {
                m_fadeTimer.StopTiming();

                if( m_reparentable != null )
                    Destroy( m_reparentable.gameObject );
                    
                Destroy( this.gameObject );
            }
        }
	}
}
