/*
 * Draws a red cube that matches this object's BoxCollider, in the editor as well as in play mode.
 * It chooses between Destroy in play mode and DestroyImmediate in the editor, both for the cube's
 * collider and for cleanup in OnDestroy.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BoxColliderRenderer : MonoBehaviour
{
    private GameObject m_cube;

    void Start()
    {
        Setup();
    }

    void Setup()
    {
        m_cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        m_cube.name = "BoxCollider_visual";
        // Destroy cannot be used outside play mode, so the editor path uses DestroyImmediate
        // instead.
        if (Application.isPlaying)
            Destroy ( m_cube.GetComponent<Collider>( ) );
        else
            DestroyImmediate ( m_cube.GetComponent<Collider>( ) );
        m_cube.transform.position = transform.position;
        m_cube.transform.rotation = transform.rotation;
        // Reading material creates a copy of the material for this renderer, and OnDestroy
        // releases that copy.
        m_cube.GetComponent<Renderer>().material.color = Color.red;
        m_cube.transform.parent = transform;

        BoxCollider boxCollider = this.gameObject.GetComponent<BoxCollider>();
        m_cube.transform.localScale = new Vector3(boxCollider.size.x,boxCollider.size.y,boxCollider.size.z);
        Vector3 colliderOffset = new Vector3(boxCollider.center.x, boxCollider.center.y, boxCollider.center.z);
        m_cube.transform.localPosition = colliderOffset;
    }
    
    void OnDestroy()
    {
        if (m_cube != null)
        {
            if (Application.isPlaying)
            {
                Destroy(m_cube.GetComponent<Renderer>().material);
                Destroy(m_cube);
            }
            else
            {
                // sharedMaterial is used here because reading material in edit mode would create
                // yet another instance instead of returning the one to destroy.
                DestroyImmediate(m_cube.GetComponent<Renderer>().sharedMaterial);
                DestroyImmediate(m_cube);
            }
        }
    }
}
