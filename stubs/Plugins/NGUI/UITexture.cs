// Stand-in for NGUI's UITexture: a widget that shows a texture, or the main texture of its
// material when it has none of its own. Nothing is drawn.
using UnityEngine;

public class UITexture : UIWidget
{
    [SerializeField] Texture m_texture;
    [SerializeField] Material m_material;

    public Texture mainTexture
    {
        get { return m_texture != null ? m_texture : (m_material != null ? m_material.mainTexture : null); }
        set { m_texture = value; }
    }

    public Material material
    {
        get { return m_material; }
        set { m_material = value; }
    }
}
