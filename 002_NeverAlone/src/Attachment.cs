using UnityEngine;
using DialogueSystem;

public class Attachment : MonoBehaviour
{
    public AttachmentNode m_attachNode;

    private Transform m_originalParent;
    
    void Start()
    {
        // Attach overwrites this value, so Detach returns the object to the parent it had just
        // before the last Attach.
        m_originalParent = transform.parent;
    }

    /// <summary>
    /// Attach using supplied node type.
    /// </summary>
    public void Attach( AttachmentNodes nodes )
    {
        // With no node set, the object stays where it is and keeps its remembered parent.
        if( nodes == null )
            return;

        // remember original parent
        m_originalParent = transform.parent;

        // parent change
        transform.parent = nodes.GetNode( m_attachNode );
        
        // reset world position to node
        transform.localPosition = Vector3.zero;
        // Applies the cached inverse of the node's chain of rotations, so the object ends up
        // aligned with the AttachmentNodes root rather than with the node's own local frame.
        transform.localRotation = nodes.GetNodeRotation( m_attachNode );
    }

    /// <summary>
    /// Reattach to original parent.
    /// </summary>
    public void Detach()
    {
        transform.parent = m_originalParent;
    }
}
