// Stand-in for Unity's Renderer, MeshRenderer, MeshFilter and Mesh: a renderer keeps its
// materials (reading `material` gives the renderer its own copy, as Unity does) and its bounds.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_sharedMaterials = new Material[0];
        bool m_ownsMaterials;

        public bool enabled { get; set; } = true;
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Material sharedMaterial
        {
            get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
            set { m_sharedMaterials = new[] { value }; m_ownsMaterials = false; }
        }
        public Material[] sharedMaterials { get { return (Material[])m_sharedMaterials.Clone(); } set { m_sharedMaterials = value ?? new Material[0]; m_ownsMaterials = false; } }
        public Material material
        {
            get { return materials.Length > 0 ? m_sharedMaterials[0] : null; }
            set { m_sharedMaterials = new[] { value }; m_ownsMaterials = true; }
        }
        public Material[] materials
        {
            get
            {
                if (!m_ownsMaterials)
                {
                    for (int i = 0; i < m_sharedMaterials.Length; ++i)
                        if (m_sharedMaterials[i] != null)
                            m_sharedMaterials[i] = new Material(m_sharedMaterials[i]) { name = m_sharedMaterials[i].name + " (Instance)" };
                    m_ownsMaterials = true;
                }
                return (Material[])m_sharedMaterials.Clone();
            }
            set { m_sharedMaterials = value ?? new Material[0]; m_ownsMaterials = true; }
        }
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
    }
}
