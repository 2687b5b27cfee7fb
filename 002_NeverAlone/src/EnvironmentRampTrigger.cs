/*
 * Blends the environment between two configured end states as SetRamp receives a ramp value, which
 * each Lerp clamps to 0..1. It blends fog density and colour, optional ambient light, one light's
 * intensity, colour and rotation, and the transparency of two object sets that fade in opposite
 * directions. It can also apply a curve-driven health change each frame to the current triggering
 * actor. Start captures the two light rotations from reference transforms so that SetRamp can
 * interpolate between them.
 */
using UnityEngine;
using System.Collections.Generic;


public class EnvironmentRampTrigger : RampTrigger
{
    public Light m_light;
    public Transform m_lightTransform1;
    public Transform m_lightTransform2;

    public Color m_lightColor1;
    public Color m_lightColor2;

    public float m_lightIntensity1;
    public float m_lightIntensity2;

    public Color m_fogColor1;
    public float m_fogDensity1;

    public Color m_fogColor2;
    public float m_fogDensity2;

    [SerializeField]
    private List<GameObject> m_initialObjects = new List<GameObject>();

    [SerializeField]
    private List<GameObject> m_finalObjects = new List<GameObject>();

    public AnimationCurve m_frostCurve;

    public AnimationCurve m_enduranceEffect;

    public bool m_affectEndurance = false;
    private Quaternion m_initialLightRotation;
    private Quaternion m_finalLightRotation;

    public bool m_useAmbientLight;
    public Color m_ambientLightColor1;
    public Color m_ambientLightColor2;

    protected override void Start()
    {
        base.Start();

        if (m_lightTransform1 != null)
        {
            // Only the first transform is checked, so once it is assigned the second one must be
            // assigned too.
            m_initialLightRotation = m_lightTransform1.transform.rotation;
            m_finalLightRotation = m_lightTransform2.transform.rotation;
        }
    }

    public override void SetRamp(float lerp)
    {
        RenderSettings.fogDensity = Mathf.Lerp(m_fogDensity1, m_fogDensity2, lerp);
        RenderSettings.fogColor = Color.Lerp(m_fogColor1, m_fogColor2, lerp);

        if (m_useAmbientLight)
        {
            RenderSettings.ambientLight = Color.Lerp(m_ambientLightColor1, m_ambientLightColor2, lerp);
        }

        if (m_light != null)
        {
            m_light.intensity = Mathf.Lerp(m_lightIntensity1, m_lightIntensity2, lerp);
            m_light.color = Color.Lerp(m_lightColor1, m_lightColor2, lerp);
            // Rotation is overwritten on every call, using the two rotations captured in Start.
            m_light.transform.rotation = Quaternion.Lerp(m_initialLightRotation, m_finalLightRotation, lerp);
        }

        foreach (GameObject go in m_initialObjects)
        {
            if(go == null)
            {
                continue;
            }
            // low and high come from the object's AlphaLimiter curve at 0 and 1, and default to 0
            // and 1 when there is none.
            float low = 0.0f;
            float high = 1.0f;

            if (go.GetComponent<AlphaLimiter>() != null)
                low = go.GetComponent<AlphaLimiter>().m_strengthToAlphaCurve.Evaluate(0.0f);
            if (go.GetComponent<AlphaLimiter>() != null)
                high = go.GetComponent<AlphaLimiter>().m_strengthToAlphaCurve.Evaluate(1.0f);

            // Alpha is the curve span scaled, not offset by low. With low 0.2, high 0.8 and lerp
            // 0.25, the result is (1 - 0.25) * 0.6 = 0.45.
            SetAlpha(go, (1 - lerp) * (high - low));
        }
        foreach (GameObject go in m_finalObjects)
        {
            if(go != null)
            {

                float low = 0.0f;
                float high = 1.0f;

                if (go.GetComponent<AlphaLimiter>() != null)
                    low = go.GetComponent<AlphaLimiter>().m_strengthToAlphaCurve.Evaluate(0.0f);
                if (go.GetComponent<AlphaLimiter>() != null)
                    high = go.GetComponent<AlphaLimiter>().m_strengthToAlphaCurve.Evaluate(1.0f);

                // Final objects fade in as initial ones fade out. At lerp 0.25 with no limiter
                // they get alpha 0.25.
                SetAlpha(go, (lerp) * (high - low));
            }
        }

        if(m_affectEndurance && m_enduranceEffect != null )
        { 
            // The curve gives a per-second amount, which is scaled by frame time below.
            float effect = m_enduranceEffect.Evaluate(lerp);

            // Drain endurance points this way. If the player dies they probably froze to death :)
            Health health = m_currentTriggeringObj.GetComponent<Health>();
            if (health)
            {
                DamageDef damageInfo = new DamageDef("Regen");
                damageInfo.Damagetype = DamageType.Water;
                damageInfo.DamagePerSecond = effect;

                health.GiveDamage(this.gameObject, damageInfo, effect * Time.deltaTime );
            }
        }
    }

    private void SetAlpha(GameObject obj, float f)
    {
        if (obj == null)
            return;

        // Inactive objects are switched on once their alpha exceeds 0.01, but nothing here
        // deactivates them again.
        if (!obj.activeSelf && f > 0.01f)
            obj.SetActive(true);

        Renderer[] renderers = obj.transform.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            // Renderer.materials returns per-renderer material instances, so fading one object
            // leaves others that share the material unchanged.
            foreach (Material m in r.materials)
            {
                if (m.HasProperty("_Color"))
                {
                    Color color = m.color;

                    color.a = f;

                    m.color = color;
                }

                // Both _Color and _TintColor are handled, since shaders may expose their colour
                // under either name.
                if (m.HasProperty("_TintColor"))
                {
                    Color tint = m.GetColor("_TintColor");

                    tint.a = f;

                    m.SetColor("_TintColor", tint);
                }
            }
        }
    }
}
