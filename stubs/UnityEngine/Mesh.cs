// Stand-in for Unity's Mesh: its vertex channels, bone data and index lists per sub-mesh (reading
// an array gives a copy, as Unity does), its bounds, and the normals and bounds it recalculates.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        Vector3[] m_normals = new Vector3[0];
        Vector4[] m_tangents = new Vector4[0];
        Vector2[] m_uv = new Vector2[0];
        Vector2[] m_uv2 = new Vector2[0];
        Color[] m_colors = new Color[0];
        Matrix4x4[] m_bindposes = new Matrix4x4[0];
        BoneWeight[] m_boneWeights = new BoneWeight[0];
        List<int[]> m_subMeshes = new List<int[]> { new int[0] };
        Bounds m_bounds;

        internal bool m_dynamic;

        public int vertexCount { get { return m_vertices.Length; } }
        public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = Copy(value); } }
        public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = Copy(value); } }
        public Vector4[] tangents { get { return (Vector4[])m_tangents.Clone(); } set { m_tangents = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = Copy(value); } }
        public Vector2[] uv2 { get { return (Vector2[])m_uv2.Clone(); } set { m_uv2 = Copy(value); } }
        public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = Copy(value); } }
        public Color32[] colors32
        {
            get
            {
                var c = new Color32[m_colors.Length];
                for (int i = 0; i < c.Length; ++i)
                    c[i] = m_colors[i];
                return c;
            }
            set
            {
                m_colors = new Color[value == null ? 0 : value.Length];
                for (int i = 0; i < m_colors.Length; ++i)
                    m_colors[i] = value[i];
            }
        }
        public Matrix4x4[] bindposes { get { return (Matrix4x4[])m_bindposes.Clone(); } set { m_bindposes = Copy(value); } }
        public BoneWeight[] boneWeights { get { return (BoneWeight[])m_boneWeights.Clone(); } set { m_boneWeights = Copy(value); } }
        public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }

        // Every sub-mesh's triangles in one list; setting makes a single sub-mesh (and recalculates
        // the bounds, as Unity does).
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (int[] s in m_subMeshes)
                    all.AddRange(s);
                return all.ToArray();
            }
            set
            {
                m_subMeshes = new List<int[]> { Indices(value) };
                RecalculateBounds();
            }
        }

        public int[] GetTriangles(int submesh) { return (int[])m_subMeshes[submesh].Clone(); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            while (m_subMeshes.Count <= submesh)
                m_subMeshes.Add(new int[0]);
            m_subMeshes[submesh] = Indices(indices);
            RecalculateBounds();
        }

        // A hint to the graphics driver that the mesh changes often.
        public void MarkDynamic() { m_dynamic = true; }
        // Reorders the data for the graphics card's vertex cache; nothing is drawn here, so the
        // order is kept.
        public void Optimize() { }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0)
            {
                m_bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_vertices[0], Vector3.zero);
            foreach (Vector3 v in m_vertices)
                b.Encapsulate(v);
            m_bounds = b;
        }

        // Each vertex's normal is the sum of its triangles' area-weighted normals, normalized.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_vertices.Length];
            foreach (int[] s in m_subMeshes)
                for (int i = 0; i + 2 < s.Length; i += 3)
                {
                    Vector3 face = Vector3.Cross(m_vertices[s[i + 1]] - m_vertices[s[i]], m_vertices[s[i + 2]] - m_vertices[s[i]]);
                    n[s[i]] += face;
                    n[s[i + 1]] += face;
                    n[s[i + 2]] += face;
                }
            for (int i = 0; i < n.Length; ++i)
                n[i] = n[i].normalized;
            m_normals = n;
        }

        int[] Indices(int[] indices)
        {
            indices = indices ?? new int[0];
            foreach (int i in indices)
                if (i < 0 || i >= m_vertices.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + indices.Length + ", VertexCount: " + m_vertices.Length);
                    return new int[0];
                }
            return (int[])indices.Clone();
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        // A copy with every channel, for MeshFilter.mesh and Instantiate.
        internal Mesh Copy(string newName)
        {
            Mesh m = (Mesh)CloneAsset();
            m.name = newName;
            return m;
        }

        internal override Object CloneAsset()
        {
            Mesh copy = (Mesh)base.CloneAsset();
            copy.m_subMeshes = new List<int[]>(m_subMeshes);
            return copy;
        }
    }

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    // The bones that move a vertex and their weights; the game only copies them between meshes.
    public struct BoneWeight { }
}
