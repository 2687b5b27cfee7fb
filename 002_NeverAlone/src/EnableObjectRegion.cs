/*
 * Shows and hides groups of scene objects as actors enter and leave, by toggling behaviours and
 * renderers and by playing or pausing particles. A static count per object, shared by every
 * region, lets overlapping regions control the same object. An object is turned on when its count
 * goes from zero to one, and turned off when the count drops to zero or below. At start, each
 * listed object is disabled and its count set to zero if m_disableOnLoad is set. IsObjectActive
 * lets other code query that shared count.
 */
using UnityEngine;
using System.Collections.Generic;

//Activate and deactivate gameobjects as the player touches the trigger
public class EnableObjectRegion : TriggerBase
{
    public GameObject[] m_enableWhileInRegion;
    public bool m_disableOnExit = true;
    public bool m_disableOnLoad = true;

    /// <summary>
    /// Static, so there is one count per object for every region in the program.
    /// </summary>
    private static Dictionary<GameObject, int> m_objectReferenceCount = new Dictionary<GameObject, int>();

    protected override void Start()
    {
        base.Start();
        if(Application.isPlaying)
        {
            DisableAll();
        }
    }

    //Should active environment related object, must pass the top 
    //transform object of the object group
    public static bool IsObjectActive(GameObject go)
    {
        // Objects that no region has counted report as active. Counted objects are active only
        // while their count is above zero.
        if (m_objectReferenceCount.ContainsKey(go))
        {
            return m_objectReferenceCount[go] > 0;
        }
        return true;
    }

    private void DisableAll()
    {
        if(m_disableOnLoad)
        {
            foreach(GameObject go in m_enableWhileInRegion)
            {
                if(go != null)
                {
                    DisableComponents(go);
                    // This zeroes the shared count even if another region has already counted
                    // actors for the same object.
                    m_objectReferenceCount[go] = 0;
                }
            }
        }
    }

    private void EnableAll()
    {
        foreach(GameObject go in m_enableWhileInRegion)
        {
            EnableComponents(go);
        }
    }

    override protected void OnTriggerEnter( Collider other)
    {
        base.OnTriggerEnter(other);

        if (m_skippedActor)
        {
            return;
        }

        // Each entering actor adds one to every listed object's count, but components are enabled
        // only on the first. With two actors inside, the count is 2 and the object stays on until
        // both have left.
        foreach(GameObject go in m_enableWhileInRegion)
        {
            if(go != null && Increment(go))
            {
                EnableComponents(go);
            }
        }
    }


    override protected void OnTriggerExit( Collider other)
    {
        base.OnTriggerExit(other);

        if (m_skippedActor)
        {
            return;
        }

        // With m_disableOnExit off, counts are never decremented, so objects stay enabled once
        // entered.
        if(m_disableOnExit)
        {
            foreach(GameObject go in m_enableWhileInRegion)
            {
                if (go != null && Decrement(go))
                {
                    DisableComponents(go);
                }
            }
        }
    }

    private bool Increment(GameObject g)
    {
        if (m_objectReferenceCount.ContainsKey(g))
        {
            m_objectReferenceCount[g]++;
        }
        else
        {
            m_objectReferenceCount[g] = 1;
        }

        // True only on the step from 0 to 1. An object seen for the first time also starts at 1.
        return (m_objectReferenceCount[g] == 1);
    }

    private bool Decrement(GameObject g)
    {
        if (m_objectReferenceCount.ContainsKey(g))
        {
            // Unknown objects are left alone. The count can fall below zero, and every exit at or
            // below zero reports true.
            if(--m_objectReferenceCount[g] <= 0)
                return true;
        }
        return false;
    }

    private void DisableComponents(GameObject go)
    {
        MonoBehaviour[] components = go.GetComponents<MonoBehaviour>();
        foreach (MonoBehaviour c in components)
        {
            c.enabled = true;
        }
        // GetComponentsInChildren includes the object itself, so this loop also disables the
        // behaviours the loop above enabled.
        MonoBehaviour[] childComponents = go.GetComponentsInChildren<MonoBehaviour>();
        foreach (MonoBehaviour c in childComponents)
        {
            c.enabled = false;
        }

        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            r.enabled = false;
        }

        // Particles are paused rather than stopped, so the Play call in EnableComponents resumes
        // them.
        ParticleSystem[] particleSystems = go.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in particleSystems)
        {
            ps.Pause();
        }

        // Check for a non-child cloth component too (in case we are a child of the cloth object).
        InteractiveCloth clothComponent = go.GetComponent<InteractiveCloth>();
        if(clothComponent != null)
        {
            clothComponent.enabled = false;
            Debug.LogError("[" + Time.frameCount + "]" + GetType() + "::DisableComponents " + go.name + " has interactive cloth!");
        }
    }

    private void EnableComponents(GameObject go)
    {
        MonoBehaviour[] components = go.GetComponents<MonoBehaviour>();
        foreach (MonoBehaviour c in components)
        {
            c.enabled = true;
        }
        MonoBehaviour[] childComponents = go.GetComponentsInChildren<MonoBehaviour>();
        foreach (MonoBehaviour c in childComponents)
        {
            c.enabled = true;
        }

        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            r.enabled = true;
        }  
        
        ParticleSystem[] particleSystems = go.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in particleSystems)
        {
            ps.Play();
        }

        // Transition objects under the group are reset every time the group is enabled.
        GameObjectTransitionObject[] transitions = go.GetComponentsInChildren<GameObjectTransitionObject>();
        foreach (GameObjectTransitionObject t in transitions)
        {
            t.Reset();
        }

        // Check for a non-child cloth component too (in case we are a child of the cloth object).
        InteractiveCloth clothComponent = go.GetComponent<InteractiveCloth>();
        if(clothComponent != null)
        {
            clothComponent.enabled = true;
            Debug.LogError("[" + Time.frameCount + "]" + GetType() + "::EnableComponents " + go.name + " has interactive cloth!");
        }
    }
}
