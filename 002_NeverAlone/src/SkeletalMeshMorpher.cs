using UnityEngine;
using System.Collections.Generic;


[RequireComponent( typeof( MeshFilter ) )]
public class SkeletalMeshMorpher : MeshMorpher
{
    private enum MorphType
    {
        Realtime,
        Precalculated
    }

    /// <summary>
    /// An array of key meshes to morph between.
    /// </summary>
    public Mesh[]       m_Meshes;

    /// <summary>
    /// The running mesh instance that is being modified in realtime.
    /// </summary>
    private Mesh        m_Mesh;

    /// <summary>
    /// The initial source mesh asset.
    /// </summary>
    private Mesh        m_MeshOriginal;

    /// <summary>
    /// The morph type to use.
    /// </summary>
    private MorphType   m_morphTypeLocked;

    /// <summary>
    /// True if we want to morph the position of vertices.
    /// </summary>
    private bool        m_morphVertexPositionLocked = true;

    /// <summary>
    /// True if we want to morph vertex color data.
    /// </summary>
    private bool        m_morphVertexColorsLocked;

    /// <summary>
    /// The morph type we want to use.
    /// </summary>
    [SerializeField]
    private MorphType   m_morphType;

    /// <summary>
    /// True if we want to morph the position of vertices.
    /// </summary>
    [SerializeField]
    private bool        m_morphVertexPosition = true;

    /// <summary>
    /// True if we want to morph vertex color data.
    /// </summary>
    [SerializeField]
    private bool        m_morphVertexColors;

    /// <summary>
    /// A custom curve to evaluate morph percent to distribute it more appropriately between controls.
    /// If lacking, a default 1-1 curve is used.
    /// </summary>
    public AnimationCurve m_morphCurve;

    /// <summary>
    /// The morph percentage to apply to the mesh.
    /// </summary>
    public float         m_Percentage;

    /// <summary>
    /// Scale bones if we morph bone scale data.
    /// </summary>
    public bool m_ScaleBones;

    /// <summary>
    /// A custom curve to evaluate morph percent to distribute it more appropriately between bone scaling.
    /// </summary>
    public AnimationCurve m_geoScaleCurve;

    /// <summary>
    /// A custom curve to evaluate morph percent to distribute it more appropriately between bone scaling.
    /// </summary>
    public AnimationCurve m_boneScaleCurve;

    /// <summary>
    /// A transform of the bones that should be compensated for between morph frames.
    /// </summary>
    public Transform    m_bonesScaleTransform;

    /// <summary>
    /// A copy of the mesh's original unmodified bone assets.
    /// We adjust these bones as part of the morphing process.
    /// </summary>
    Transform[]         m_bones;
    
    /// <summary>
    /// A pointer to the skinned mesh renderer we attach to.
    /// </summary>
    private SkinnedMeshRenderer   filter;
    public Animator             m_animator;

    /// <summary>
    /// A list of perecalculated vertex data.
    /// One element for every one of our key meshes.
    /// </summary>
    private Vector3[]           m_destinationVertices;
    private List<Vector3[]>     m_vertexLists;

    /// <summary>
    /// A list of perecalculated vertex color data.
    /// One element for every one of our key meshes.
    /// </summary>
    private Color32[]           m_destinationColors;
    private List<Color32[]>     m_colorLists;

    
    /// <summary>
    /// Serialized settings are copied into the locked fields here, so later inspector edits don't
    /// change how play mode morphs. Any early return below leaves m_Mesh null, and GetStats then
    /// reports nothing.
    /// </summary>
    void Awake()
    {
        //  The mesh might have been edited in the editor, because we allow modification at any time.
        //  We want to remember what we started off as, because it's the only one that's going to work in play mode.
        m_morphTypeLocked = m_morphType;

        m_morphVertexPositionLocked = m_morphVertexPosition;
        m_morphVertexColorsLocked   = m_morphVertexColors;

        filter = GetComponent( typeof( SkinnedMeshRenderer ) ) as SkinnedMeshRenderer;

        //  We can't do anything without at least two meshes to morph between.
        foreach ( Mesh mesh in m_Meshes )
        {
            // All key meshes are checked for null before the length test, and any null entry stops
            // setup.
            if ( mesh == null )
                return;
        }
        if ( m_Meshes.Length < 2 )
            return;


        //  Create an clone of the initial source mesh that will be our morph target.
        //  We do this because we are modifying the mesh directly and need to put it back how we found it if it is edited in the editor again.
        m_MeshOriginal      = filter.sharedMesh;
        // The clone replaces the shared mesh, so per-frame writes land on it and the source asset
        // keeps its data.
        m_Mesh              = CloneMesh( m_MeshOriginal );
        filter.sharedMesh   = m_Mesh;

        if ( m_ScaleBones && m_bonesScaleTransform != null )
        {
            // A separate copy of the bone array is built and assigned back to the renderer.
            m_bones = new Transform[filter.bones.Length];
            for ( int i = 0; i < filter.bones.Length; ++i )
            {
                m_bones[i] = filter.bones[i];
            }
            filter.bones = m_bones;
        }


        //  If we vertex data to morph we don't want it to be broken.
        int vertexCount = m_Mesh.vertexCount;
        foreach ( Mesh mesh in m_Meshes )
        {
            // Every key mesh must match the clone's vertex count, because index i is read from
            // each key array in the same loop.
            if ( mesh.vertexCount != vertexCount )
                return;
        }
        
        //  Make our destination vertex array and place all the other vertex arrays in a list for cleaner filtering access.
        if ( m_morphVertexPositionLocked )
        {
            m_destinationVertices   = new Vector3[vertexCount];
            m_vertexLists           = new List<Vector3[]>();
            foreach ( Mesh mesh in m_Meshes )
            {
                // Key vertex arrays are captured once here, so per-frame morphing never reads them
                // from the meshes again.
                m_vertexLists.Add( mesh.vertices );
            }
        }

        //  Make our destination color array and place all the other vertex arrays in a list for cleaner filtering access.
        if ( m_morphVertexColors )
        {
            m_destinationColors = new Color32[vertexCount];
            m_colorLists = new List<Color32[]>();
            foreach ( Mesh mesh in m_Meshes )
            {
                m_colorLists.Add( mesh.colors32 );
            }
        }

        //  If we're morphing precalculated we can set up all of our meshes now.
        if ( m_morphTypeLocked == MorphType.Precalculated )
        {
            PrecalculateMorph();
        }
    }


    /// <summary>
    /// Morph the current mesh based on the key meshes and the percentage between them.
    /// </summary>
    public void MorphRealtime( float percentage )
    {
        // The curve output is not clamped before use. Example with 4 key meshes: 0.5 gives
        // morphNum 1.5, so a = 1 and t = 0.5, halfway between meshes 1 and 2. At 1.0, morphNum =
        // 3, a is clamped to 2 and t = 1, which gives exactly the last mesh.
        percentage      = m_morphCurve.Evaluate( percentage );

        //  Which keyframes from our arrays are we morphing between?
        float morphNum  = percentage * ( m_Meshes.Length-1 );
        int a           = (int)morphNum;
        // a is kept at Length-2 or less so that a+1 is always a valid key index. A negative
        // morphNum truncates to 0.
        a               = Mathf.Clamp( a, 0, m_Meshes.Length-2 );
        //  And by how much?
        float t         = morphNum - a;
        // The clamp pins results outside the key range to the first or last pair's end, for
        // example when the curve returns values below 0 or above 1.
        t               = Mathf.Clamp( morphNum - a, 0.0f, 1.0f );


        //  Morph the vertex positions.
        //  Our arrays are already segregated by key mesh, so we're just evaluating between them!
        if ( m_morphVertexPositionLocked && m_vertexLists != null )
        {
            Vector3[] v0    = m_vertexLists[a];
            Vector3[] v1    = m_vertexLists[a+1];

            for ( int i = 0; i < m_destinationVertices.Length; i++ )
            {
                m_destinationVertices[i] = Vector3.Lerp( v0[i], v1[i], t );
            }

            m_Mesh.vertices = m_destinationVertices;
            // Bounds don't follow vertex writes on their own, so without this call culling would
            // use the original shape's box.
            m_Mesh.RecalculateBounds();
        }

        //  Morph the vertex colors.
        if ( m_morphVertexColors && m_colorLists != null )
        {
            Color32[] v0    = m_colorLists[a];
            Color32[] v1    = m_colorLists[a+1];

            for ( int i = 0; i < m_destinationColors.Length; i++ )
            {
                // Color32.Lerp blends each byte channel separately.
                m_destinationColors[i] = Color32.Lerp( v0[i], v1[i], t );
            }

            m_Mesh.colors32 = m_destinationColors;
        }

        //  Scale the bones.
        if ( m_ScaleBones && m_bonesScaleTransform != null )
        {
            // The bone scale uses the curve-mapped percentage, not the raw slider value.
            float scale                              = m_boneScaleCurve.Evaluate( percentage );
            m_bonesScaleTransform.localScale = new Vector3( scale, scale, scale );
        }
    }


    public void PrecalculateMorph()
    {
    }

    public void PrecalculatedMorph( float t )
    {

    }
    

    public override void GetStats( ref int vertexCount, ref bool positionData, ref bool colorData, ref bool realtime )
    {
        if ( m_Mesh == null )
            return;

        vertexCount     = m_Mesh.vertexCount;
        // Position and colour flags report the settings locked in Awake.
        positionData    = m_morphVertexPositionLocked;
        colorData       = m_morphVertexColorsLocked;
        realtime        = m_morphType == MorphType.Realtime;
    }

    /// <summary>
    /// Create a copy of a mesh asset so that it has write and vertex access.
    /// This way we can work on a copy in play mode and have the original asset preserved.
    /// </summary>
    private static Mesh CloneMesh( Mesh mesh )
    {
        // Vertices must be assigned before triangles, because Unity checks triangle indices
        // against the current vertex count.
        Mesh clone  = new Mesh();
        clone.vertices  = mesh.vertices;
        clone.normals   = mesh.normals;
        clone.tangents  = mesh.tangents;
        clone.triangles = mesh.triangles;
        clone.uv        = mesh.uv;
        clone.uv2       = mesh.uv2;
        clone.uv2       = mesh.uv2;
        clone.bindposes = mesh.bindposes;
        clone.boneWeights = mesh.boneWeights;
        clone.bounds    = mesh.bounds;
        clone.colors    = mesh.colors;
        clone.name      = mesh.name;

        return clone;
    }


    /// <summary>
    /// Changes the mesh to show the new end result.
    /// </summary>
    void Update()
    {
        // m_Percentage is public and may be set from outside, so it is clamped every frame before
        // use.
        m_Percentage            = Mathf.Clamp( m_Percentage, 0.0f, 1.0f );

        switch ( m_morphTypeLocked )
        {
            case MorphType.Realtime:
                MorphRealtime( m_Percentage );
                break;
            case MorphType.Precalculated:
                PrecalculatedMorph( m_Percentage );
                break;
            default:
                break;
        }
    }

    public override void SetSliderValue( float _value )
    {
        m_Percentage = Mathf.Clamp( _value, 0.0f, 1.0f );
        // The two animator layers cross-fade against the slider, for example 0.25 gives layer 0 a
        // weight of 0.75 and layer 1 a weight of 0.25. m_animator must be assigned.
        m_animator.SetLayerWeight( 0, 1.0f - m_Percentage );
        m_animator.SetLayerWeight( 1, m_Percentage );
    }
}
