/*
 * Shows a translucent cube that matches this object's BoxCollider and tints it by the state of the
 * assigned beacon. Setup builds the cube, removes its collider, gives it its own material and
 * parents it here. Update then picks green when Beacon.GreenLight is true and red otherwise. The
 * cube stays red until Beacon is set from outside. OnDestroy releases the material and the cube.
 */
using UnityEngine;

public class BeaconTriggerRenderer : MonoBehaviour
{
    private GameObject m_cube;
    private BeaconTrigger m_beacon;
    private Color m_clrGo;
    private Color m_clrStop;

    void Start()
    {
        Setup();
    }

    void Setup()
    {
        m_cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        m_cube.name = "BeaconTrigger_visual";
        // The collider is removed so the visual cube does not take part in collisions or triggers.
        Destroy ( m_cube.GetComponent<Collider>( ) );
        m_cube.transform.position = transform.position;
        m_cube.transform.rotation = transform.rotation;

        Color gocolor = Color.green;
        m_clrGo = new Color(gocolor.r, gocolor.g, gocolor.b, 0.50f);

        Color stopclr = Color.red;
        m_clrStop = new Color(stopclr.r, stopclr.g, stopclr.b, 0.50f);

        // Each renderer gets a new material, so OnDestroy must destroy it along with the cube.
        m_cube.GetComponent<Renderer>().material = new Material(Shader.Find("Particles/Alpha Blended"));
        m_cube.GetComponent<Renderer>().material.SetColor("_TintColor", m_clrStop);
        // The cube is parented first, so the localScale and localPosition below are in this
        // object's space and line up with the BoxCollider's size and center.
        m_cube.transform.parent = transform;

        // A BoxCollider must be present; without one the next line fails on a null reference.
        BoxCollider boxCollider = this.gameObject.GetComponent<BoxCollider>();
        m_cube.transform.localScale = new Vector3(boxCollider.size.x,boxCollider.size.y,boxCollider.size.z);
        Vector3 colliderOffset = new Vector3(boxCollider.center.x, boxCollider.center.y, boxCollider.center.z);
        m_cube.transform.localPosition = colliderOffset;
    }

    void Update()
    {
        if (m_beacon != null)
        {
            m_cube.GetComponent<Renderer>().material.SetColor("_TintColor", this.m_beacon.GreenLight ? m_clrGo : m_clrStop);
        }
    }

    public BeaconTrigger Beacon
    {
        get { return m_beacon; }
        set { m_beacon = value; }
    }
    
    void OnDestroy()
    {
        if (m_cube != null)
        {
            // The material is destroyed separately because destroying the cube does not release a
            // material created at runtime.
            Destroy(m_cube.GetComponent<Renderer>().material);
            Destroy(m_cube);
        }
    }
}
