/*
 * A scripted action task that spawns a copy of a prefab through the GamestateManager singleton and
 * completes in the same DoWork call. The spawn position and rotation come from
 * m_instantiateLocation when one is assigned. Otherwise they come from m_instantiatePos and
 * m_instantiateRot, whose six components can be driven by the subscriptions registered in
 * MapSubscriptions, using the values captured in Init as their base. An optional clamp box can
 * cancel the spawn, and each spawned object gets a numbered name and, optionally, a parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2ActionTaskInstantiateObject : CESActionTask
{
    /// <summary>
    /// Shared by every instance of this class, so the suffix keeps climbing across all spawns: two
    /// tasks each spawning a prefab named Rock produce Rock0 and then Rock1.
    /// </summary>
    private static int s_numInstantiated = 0;
    public GameObject m_prefabToInstantiate;
    public Transform m_instantiateLocation;
    public string m_instantiateName;
    public Vector3 m_instantiatePos = new Vector3();
    public Vector3 m_instantiateRot = new Vector3();
    public Transform m_instantiateParent;
    public BoxCollider m_instantiateClampBox;

    /// <summary>
    /// Copies of m_instantiatePos and m_instantiateRot taken in Init. The Update handlers pass them
    /// to UpdateSubscriptionValue as the base that the published value is applied against.
    /// </summary>
    public Vector3 m_originalDestPos;
    public Vector3 m_originalDestRot;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.InstantiateObject;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_instantiate.png";
    }

    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Miscellaneous) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.InstantiateObject);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        // Re-resolves the location through the owning object's mapping, and records its GameObject
        // as an action reference only when one resolves.
        m_instantiateLocation = theObject.ValidateCESMapping<Transform>("m_instantiateLocation", m_instantiateLocation);
        if (m_instantiateLocation)
            referenceList.Add(new CESReferenceObject(m_instantiateLocation.gameObject, CESObjectType.Action));
    }

    public override void MapSubscriptions()
    {
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Position X", UpdatePosX));
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Position Y", UpdatePosY));
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Position Z", UpdatePosZ));
        
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Rotation X", UpdateRotX));
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Rotation Y", UpdateRotY));
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Rotation Z", UpdateRotZ));
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);
        // The snapshot is taken only here, after base.Init, so later subscription writes into
        // m_instantiatePos and m_instantiateRot do not move the base the handlers use.
        m_originalDestPos = m_instantiatePos;
        m_originalDestRot = m_instantiateRot;
    }

    public void UpdatePosX(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_instantiatePos.x, m_originalDestPos.x, theValue, method);
    }

    public void UpdatePosY(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_instantiatePos.y, m_originalDestPos.y, theValue, method);
    }

    public void UpdatePosZ(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_instantiatePos.z, m_originalDestPos.z, theValue, method);
    }

    public void UpdateRotX(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_instantiateRot.x, m_originalDestRot.x, theValue, method);
    }

    public void UpdateRotY(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_instantiateRot.y, m_originalDestRot.y, theValue, method);
    }

    public void UpdateRotZ(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_instantiateRot.z, m_originalDestRot.z, theValue, method);
    }

    public override void DoWork()
    {
        if (GameObjectSingleton<GamestateManager>.HasInstance() == false ||
            m_prefabToInstantiate == null)
            return;

        // Refreshes the subscribed values before the position and rotation are read below, so it
        // has to come before posToSpawn is computed.
        m_parent.UpdateSubscriptions();
        // An assigned location transform wins over the stored position, so the Position X/Y/Z
        // subscriptions have no effect on the spawn while one is set.
        Vector3 posToSpawn = (m_instantiateLocation != null) ? m_instantiateLocation.position : m_instantiatePos;
        if (m_instantiateClampBox != null)
        {
            // The half extents are the collider size scaled by its world scale and then halved.
            // For example, size (2,2,2) with lossyScale (3,1,1) gives (3,1,1), measured around the
            // collider's position plus its center offset.
            if (!MathUtils.IntersectionTest.CheckPointInBoundingBox(posToSpawn,
                m_instantiateClampBox.transform.position + m_instantiateClampBox.center, Vector3.Scale(m_instantiateClampBox.size, m_instantiateClampBox.transform.lossyScale) * 0.5f))
            {
                // A point outside the box cancels the spawn but still completes the action, so the
                // sequence moves on.
                m_parent.ActionCompleted = true;
                return;
            }
        }
        
        // Rotation follows the same rule as position: the location transform's world rotation, or
        // else Euler angles in degrees from m_instantiateRot.
        Quaternion rotation = (m_instantiateLocation != null) ? m_instantiateLocation.rotation : Quaternion.Euler(m_instantiateRot);
        GameObject objectSpawned = GameObjectSingleton<GamestateManager>.Instance.InstantiateObject(m_prefabToInstantiate,
            posToSpawn, rotation, false, null);

        // The counter is appended and then incremented. The prefab's own name is used as the
        // prefix only when m_instantiateName is empty.
        if (m_instantiateName.Length > 0)
        {
            objectSpawned.name = m_instantiateName + s_numInstantiated++;
        }
        else
        {
            objectSpawned.name = m_prefabToInstantiate.name + s_numInstantiated++;
        }

        // Setting transform.parent keeps the world position and rotation computed above.
        if (m_instantiateParent != null)
        {
            objectSpawned.transform.parent = m_instantiateParent;
        }
        
        m_parent.ActionCompleted = true;
    }
}
