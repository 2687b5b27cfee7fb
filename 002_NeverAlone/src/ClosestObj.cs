/*
 * Orders game objects by squared distance to CompareActor, nearest first, for sorting interaction
 * candidates. CompareActor must be set before sorting.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClosestObj : Comparer<GameObject>
{
    private GameObject m_compareActor;

    public GameObject CompareActor { set { m_compareActor = value; } }

    public override int Compare(GameObject a, GameObject b)
    {
        Vector3 myPos;
        ActorController ch;
        // An actor with an ActorController is measured from its position offset by its center,
        // otherwise from its transform position.
        if ((ch = m_compareActor.GetComponent<ActorController>()))
        {
            myPos = ch.transform.position + ch.center;
        }
        else
        {
            myPos = m_compareActor.transform.position;
        }
        float dist1 = (a.transform.position - myPos).sqrMagnitude;
        float dist2 = (b.transform.position - myPos).sqrMagnitude;

        // Distances that are nearly equal count as equal, so their order after sorting is not
        // fixed.
        if (Mathf.Approximately(dist1, dist2))
            return 0;
        else if (dist1 > dist2)
            return 1;
        else if (dist1 < dist2)
            return -1;

        return 0;
    }
}
