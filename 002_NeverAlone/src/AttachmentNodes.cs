using UnityEngine;
using System;
using System.Collections.Generic;

public class AttachmentNodes : MonoBehaviour 
{
    public List<Transform> m_nodes = new List<Transform>();

    /// <summary>
    /// Holds one rotation per entry of m_nodes, at the same index, filled in Start or copied by
    /// Clone.
    /// </summary>
    private List<Quaternion> m_nodeRotations;

    void Awake()
    {
        // Keeps rotations already copied in by Clone, which can run before this Awake on an
        // instantiated copy.
        if( m_nodeRotations != null && m_nodeRotations.Count > 0 )
            return;

        m_nodeRotations = new List<Quaternion>();
    }
    
	void Start() 
    {
        foreach( Transform t in m_nodes )
            m_nodeRotations.Add( CacheOrientation( t ) );
	}

    /// <summary>
    /// Calculate and cache orientation between trf and object one level above.
    /// </summary>
    private Quaternion CacheOrientation( Transform trf )
    {
        // Multiplies the inverse local rotations from trf up to this transform. If trf is not
        // under this transform, the walk stops at the scene root.
        var rot = Quaternion.identity;

        var t = trf;
        while( t != this.transform && t != null )
        {
            rot *= Quaternion.Inverse( t.localRotation );
            t = t.parent;
        }

        return rot;
    }

    public int NodeCount
    {
        get
        {
            return m_nodes.Count;
        }
    }

    public Transform GetNode( AttachmentNode nodeType )
    {
        // The enum value is used directly as a list index, so the order of m_nodes must match the
        // AttachmentNode values.
        var index = (int)nodeType;

        if( index < 0 || index >= m_nodes.Count )
            return null;

        return m_nodes[index];
    }

    public Quaternion GetNodeRotation( AttachmentNode nodeType )
    {
        var index = (int)nodeType;

        // Before Start has filled the cache, every node reports identity rotation.
        if( index < 0 || index >= m_nodeRotations.Count )
            return Quaternion.identity;

        return m_nodeRotations[index];
    }

    /// <summary>
    /// Clone stored rotation offsets from prev.
    /// </summary>
    /// <remarks>
    /// This is a bit of a hack for getting around calls to Awake() still being made from instantiated version post Start() stage.
    /// Update() is called too late, since player may already be attaching by then.
    /// </remarks>
    public void Clone( AttachmentNodes prevValues )
    {
        if( prevValues == null || prevValues.m_nodeRotations == null )
            return;

        m_nodeRotations = new List<Quaternion>();

        for( int i = 0; i < prevValues.m_nodeRotations.Count; i++ )
        {
            m_nodeRotations.Add( prevValues.m_nodeRotations[i] );
        }
    }
}
