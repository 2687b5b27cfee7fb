using UnityEngine;

/// <summary>
/// Draws the MeshCollider's sharedMesh as a vertex-colored overlay so the collision shape can be
/// seen. ExecuteInEditMode makes OnEnable and OnDisable also run in the editor.
/// </summary>
[ExecuteInEditMode]
public class MeshColliderRenderer : MonoBehaviour 
{
	GameObject m_meshObject;
	/// <summary>
	/// Added to each vertex's local y before the transform applies, so the overlay sits just above
	/// the collider surface instead of exactly on it.
	/// </summary>
	public float m_offset = 0.001f;

	void OnEnable()
	{
		CreateMeshObject ();
	}

	void OnDisable()
	{
		DestroyMeshObject ();
	}

	void CreateMeshObject()
	{
		MeshCollider mCollider = gameObject.GetComponent<MeshCollider>();
		// Without a MeshCollider nothing is created and m_meshObject stays null, so
		// DestroyMeshObject does nothing.
		if( mCollider == null )
			return;

		Mesh mesh = mCollider.sharedMesh;

		// Can only render the mesh if it has two or more vertices.
		Vector3[] vertices = mesh.vertices;
		if( vertices.Length < 2 )
			return;

		m_meshObject = new GameObject( "MeshCollider_visual" );
		
		// Need to place it in the same spot, rotation, and parent as it's actual collider, else the
		// offset will be out of whack.
		m_meshObject.transform.position = transform.position;
		m_meshObject.transform.rotation = transform.rotation;
		// The parent is set after the world position and rotation, so the visual ends up with no
		// local offset or rotation from the collider.
		m_meshObject.transform.parent = transform;
		
		// Can't use the collider's lossyScale because that also inherits it's parents scale.  The mesh object is
		// parented to the collider because I don't want it deactivated if the collider is disabled, and will
		// therefore have the same question of it's parents affecting it's scale.  So I'm going to set it to
		// one, since the collider's scale is inherited.  Ideally parenting issues for the collider's scale, specifically negative scales, need
		// to be taken into account for proper wire rendering, but the below will work for a bunch of cases and
		// is a lot simpler and lower resource usage.
		m_meshObject.transform.localScale = Vector3.one;
		
		m_meshObject.AddComponent<MeshFilter>();
		// Only submesh 0 is drawn.
		int[] meshIndices = mCollider.sharedMesh.GetTriangles( 0 );

		Color[] kColors = 
		{
			Color.red,
			new Color(0.75f, 0.0f, 0.0f, 1.0f),
			new Color(0.5f, 0.0f, 0.0f, 1.0f),
			new Color(0.25f, 0.0f, 0.0f, 1.0f)
		};

		// Vertices are not shared. Each triangle gets its own three copies so it can take one flat
		// color. Triangles cycle through the four shades, so triangle 5 gets kColors[1].
		Vector3[] verts = new Vector3[meshIndices.Length];
		Color[] vertColors = new Color[meshIndices.Length];
		int[] indices = new int[meshIndices.Length];

		int colorIndex = 0;
		for( int i = 0; i < meshIndices.Length; i += 3 )
		{
			Vector3 v3A = vertices[meshIndices[i]];
			v3A.y += m_offset;

			Vector3 v3B = vertices[meshIndices[i+1]];
			v3B.y += m_offset;

			Vector3 v3C = vertices[meshIndices[i+2]];
			v3C.y += m_offset;

			verts[i] = v3A;
			verts[i+1] = v3B;
			verts[i+2] = v3C;

			indices[i] = i;
			indices[i + 1] = i + 1;
			indices[i + 2] = i + 2;

			vertColors[i] = kColors[colorIndex % kColors.Length];
			vertColors[i + 1] = kColors[colorIndex % kColors.Length];
			vertColors[i + 2] = kColors[colorIndex % kColors.Length];

			colorIndex++;
				
		}

		MeshFilter mf = m_meshObject.GetComponent<MeshFilter>();
		mf.mesh.vertices = verts;
		mf.mesh.colors = vertColors;
		mf.mesh.SetIndices( indices, MeshTopology.Triangles, 0 );
		// Because vertices are unshared, the normals come out per face.
		mf.mesh.RecalculateNormals();

		m_meshObject.AddComponent<MeshRenderer>();
		MeshRenderer mr = m_meshObject.GetComponent<MeshRenderer>();
		// Shader.Find returns null if this shader is not included in the build.
		mr.material = new Material( Shader.Find( "VertColor/VertColor" ) );
		mr.material.SetFloat( "_Multiplier", 10.0f );
		mr.castShadows = false;

	}

	void DestroyMeshObject()
	{
		if( m_meshObject == null )
			return;
		
		MeshRenderer mr = m_meshObject.GetComponent<MeshRenderer>();
		// The material was made with new Material, so destroying the GameObject alone would leave
		// it behind.
		Material mat = mr.sharedMaterial;
		if( Application.isPlaying )
		{
			Destroy( mat );
			Destroy( m_meshObject );
		}
		else
		{
			DestroyImmediate( mat );
			DestroyImmediate( m_meshObject );
		}
	}
}
