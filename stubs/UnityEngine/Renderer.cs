// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer and MeshFilter: a renderer
// keeps its materials (reading `material` gives the renderer its own copy, as Unity does), its
// bounds and its settings; a filter's `mesh` is its own copy of the shared mesh, made on first read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_sharedMaterials = new Material[0];
        bool m_ownsMaterials;

        internal bool m_enabled = true;
        internal bool m_castShadows = true;
        internal bool m_useLightProbes;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool castShadows { get { return m_castShadows; } set { m_castShadows = value; } }
        public bool useLightProbes { get { return m_useLightProbes; } set { m_useLightProbes = value; } }
        /// <summary>
        /// Unity counts a renderer as visible when some camera sees it; this stub only checks that
        /// it is enabled and its object is active.
        /// </summary>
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
        /// <summary>
        /// Unity gives the world box around the rendered mesh; this stub gives a box at the
        /// transform's position sized by its lossy scale, whatever the mesh.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    // A renderer of a mesh deformed by bones: keeps its mesh, bones and root bone.
    public class SkinnedMeshRenderer : Renderer
    {
        internal Mesh m_sharedMesh;
        internal Transform[] m_bones = new Transform[0];
        internal Transform m_rootBone;

        public Mesh sharedMesh { get { return m_sharedMesh; } set { m_sharedMesh = value; } }
        public Transform[] bones { get { return (Transform[])m_bones.Clone(); } set { m_bones = value ?? new Transform[0]; } }
        public Transform rootBone { get { return m_rootBone; } set { m_rootBone = value; } }
    }

    public class MeshFilter : Component
    {
        internal Mesh m_sharedMesh;
        internal bool m_ownsMesh;

        public Mesh sharedMesh { get { return m_sharedMesh; } set { m_sharedMesh = value; m_ownsMesh = false; } }
        public Mesh mesh
        {
            get
            {
                if (!m_ownsMesh)
                {
                    m_sharedMesh = m_sharedMesh == null ? new Mesh() : m_sharedMesh.Copy(m_sharedMesh.name + " Instance");
                    m_ownsMesh = true;
                }
                return m_sharedMesh;
            }
            set { m_sharedMesh = value; m_ownsMesh = true; }
        }
    }
}
