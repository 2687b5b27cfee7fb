using UnityEngine;
using AdvTex4;

/// <summary>
/// The terrain's material script: listens to the QualityManager and applies each quality level's
/// attributes to the renderer's material.
/// </summary>
public class TextureBlending : MonoBehaviour {
    public enum Displacement { None, Parallax, Relief, POM, Tessellation }

    // Parallax occlusion mapping needs shader model 3.0.
    private const int POM_SHADER_LEVEL = 30;

    public Displacement m_displacement = Displacement.POM;
    public float m_displacementCutoff;
    public bool m_depthBlending;
    public bool m_selfShadowing;

    void Start()
    {
        QualityManager.AddListener(OnQualityChanged);
    }

    public bool POMAvailable()
    {
        return SystemInfo.graphicsShaderLevel >= POM_SHADER_LEVEL;
    }

    private void OnQualityChanged(object obj, QualityManager.QualityArgs args)
    {
        m_displacement = args.m_attributes.m_displacement;
        // The fallback shader does plain parallax in place of the heavier displacement types.
        if ((args.m_forceFallback || !POMAvailable()) && m_displacement > Displacement.Parallax)
        {
            m_displacement = Displacement.Parallax;
        }
        m_displacementCutoff = args.m_attributes.m_displacementCutoff;
        m_depthBlending = args.m_attributes.m_depthBlending;
        m_selfShadowing = args.m_attributes.m_selfShadowing;

        Material material = GetComponent<Renderer>().material;
        foreach (Displacement d in System.Enum.GetValues(typeof(Displacement)))
        {
            material.DisableKeyword("DISPLACEMENT_" + d.ToString().ToUpper());
        }
        material.EnableKeyword("DISPLACEMENT_" + m_displacement.ToString().ToUpper());
        material.SetFloat("_DisplacementCutoff", m_displacementCutoff);
        SetKeyword(material, "DEPTH_BLENDING", m_depthBlending);
        SetKeyword(material, "SELF_SHADOWING", m_selfShadowing);
    }

    private static void SetKeyword(Material material, string keyword, bool on)
    {
        if (on)
            material.EnableKeyword(keyword);
        else
            material.DisableKeyword(keyword);
    }
}
