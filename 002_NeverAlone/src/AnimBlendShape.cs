/*
 * Marks which vertices of the mesh on this object's MeshFilter differ from a source mesh, and
 * tracks a blend weight whose changes are flagged for one frame. Optimize fills DeltaIndices,
 * while BlendMesh and BlendVertices load the shared mesh and its vertex array on first use and
 * keep them.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AnimBlendShape : MonoBehaviour 
{
	public float m_blendWeight;  
	Mesh m_blendMesh;
	Vector3[] m_blendVerts; 
	bool m_dirty;


	public const float MIN_VERT_DELTA = 0.00001f;
	[SerializeField]
	List<int> m_deltaIndices = new List<int>();

	void Start () 
	{  
	} 

	/// <summary>
	/// LateUpdate runs after every Update, so IsDirty reads true only during the frame in which
	/// Weight was set.
	/// </summary>
	void LateUpdate () 
	{
		m_dirty = false;
	}

	public float Weight
	{
		get {
			return m_blendWeight;
		}
		set {
			m_blendWeight = value;
			m_dirty = true;
		} 
	}

	public bool IsDirty {
		get {
			return m_dirty;
		}
	}

	public Mesh BlendMesh
	{
		get {
			if (m_blendMesh == null) {
				MeshFilter filter = gameObject.GetComponent<MeshFilter> ();
				if (filter) {
					m_blendMesh = filter.sharedMesh;
				}
			} 
			return m_blendMesh;
		}
	}

	public Vector3[] BlendVertices {
		get {
			if (m_blendVerts == null || m_blendVerts.Length == 0) {
				m_blendVerts = BlendMesh.vertices;
			}

			return m_blendVerts;
		}
	}

	public List<int> DeltaIndices {
		get {
			return m_deltaIndices;
		}
	}

	public void Optimize(Mesh sourceMesh) {
		m_deltaIndices.Clear ();

		// Calling BlendMesh here loads m_blendMesh, which the loop then reads directly.
		if (sourceMesh == null || BlendMesh == null) {
			return;
		}

		// Min to avoid index overflow.
		for (int vertIx = 0; vertIx < Mathf.Min(sourceMesh.vertexCount, m_blendMesh.vertexCount); vertIx++) {
			// The threshold is a squared distance, so a vertex counts as moved once it is more
			// than about 0.0032 units away, since 0.0032 squared is about 0.00001.
			if ((m_blendMesh.vertices[vertIx] - sourceMesh.vertices[vertIx]).sqrMagnitude > MIN_VERT_DELTA) {
				m_deltaIndices.Add (vertIx);
			}
		}
	}
}
