/*
 * Copies the fog and ambient light fields into the global RenderSettings whenever the component is
 * enabled, in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class RenderSettingsSetup : MonoBehaviour
{
    public bool m_fog;
    public Color m_fogColor;
    public FogMode m_fogMode;
    public float m_fogDensity;
    public float m_linearFogStart;
    public float m_linearFogEnd;
    public Color m_ambientLight;

    public void OnEnable()
    {
        RenderSettings.fog = m_fog;
        RenderSettings.fogColor = m_fogColor;
        RenderSettings.fogMode = m_fogMode;
        RenderSettings.fogDensity = m_fogDensity;
        // Unity uses the start and end distances only in linear fog mode.
        RenderSettings.fogStartDistance = m_linearFogStart;
        RenderSettings.fogEndDistance = m_linearFogEnd;
        RenderSettings.ambientLight = m_ambientLight;
    }
}
