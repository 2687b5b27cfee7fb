/*
 * Lets a scene object go back to the state it had when Init ran. Init clones the object, and each
 * related restorable object, into inactive backups. resetToOriginal destroys the live copies and
 * instantiates fresh ones from those backups. A static UUID-to-GameObject map is filled by
 * AddUniqueObject and rebuilt by RemapUniqueObjects; it lets other code find live objects by UUID
 * while leaving out backups and objects being deleted. During a remap, UpdateOriginal copies live
 * transforms into the backups, so a later reset restores the latest pose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RestoreSupport : MonoBehaviour
{
	/// <summary>
	/// Inactive backup clone made by Init; each reset copy is handed this same backup rather than
	/// making its own.
	/// </summary>
	private GameObject m_original;

	private string m_originalName;

	/// <summary>
	/// Objects reset together with this one; index i lines up with m_originalRestorable[i].
	/// </summary>
	public UniqueObject[] m_relatedRestorableObjects;

	/// <summary>
	/// Inactive backups of m_relatedRestorableObjects, with the same length and indices. An entry
	/// stays null when the related object is null or its clone has no UniqueObject.
	/// </summary>
	private UniqueObject[] m_originalRestorable;

	/// <summary>
	/// Destroyed outright by resetToOriginal; nothing is recreated for these objects.
	/// </summary>
	public UniqueObject[] m_rememberToDestroyIfReparented;

	/// <summary>
	/// When true, resetToOriginal leaves the object as it is.
	/// </summary>
	private bool m_complete;

	/// <summary>
	/// Set on the backup clone. It makes Init return at once and keeps the backup and its children
	/// out of the UUID map.
	/// </summary>
	private bool m_isOriginal;

	/// <summary>
	/// Set once resetToOriginal has scheduled this object's destruction; CanRemapInactive then
	/// excludes it and everything under it.
	/// </summary>
	private bool m_isDestorying;

	/// <summary>
	/// Shared by all instances. Each UUID maps to one GameObject, and a later add with the same
	/// UUID overwrites the earlier one.
	/// </summary>
	private static Dictionary<string, GameObject> m_uniqueObjects = new Dictionary<string, GameObject>();

	public bool IsComplete
	{
		get
		{
			return this.m_complete;
		}
		set
		{
			this.m_complete = value;
		}
	}

	public bool IsOriginal
	{
		get
		{
			return this.m_isOriginal;
		}
	}

	public bool IsDestroying
	{
		get
		{
			return this.m_isDestorying;
		}
	}

    /// <summary>
    /// Makes the backups once per live object: it returns early on a backup or when a backup
    /// already exists. Restorable components get OnPreCache before cloning and OnPostCache after,
    /// so they can adjust their state around the copy.
    /// </summary>
    public void Init()
    {
		if (m_isOriginal)
        {
            return;
        }
        if (m_original != null)
        {
            return;
        }
        var uo = GetComponent<UniqueObject>();
        if (uo == null)
        {
            uo = gameObject.AddComponent<UniqueObject>();
        }
        // GenerateUUID runs before Instantiate, so the backup clone copies whatever UUID it sets.
        uo.GenerateUUID();

		gameObject.VisitLive(delegate (Component c)
		{
			if (c is NeverAlone.Restorable)
			{
				(c as NeverAlone.Restorable).OnPreCache();
			}
		});
		
        // The clone takes this object's parent and local pose, is flagged as original and is
        // deactivated, so it sits unseen as the backup.
        m_original = (GameObject)Instantiate(gameObject);
        HandleSpecialCases(m_original);
        m_original.transform.parent = gameObject.transform.parent;
        m_original.transform.localPosition = gameObject.transform.localPosition;
        m_original.transform.localRotation = gameObject.transform.localRotation;
        m_original.transform.localScale = gameObject.transform.localScale;

        RestoreSupport orig = m_original.GetComponent<RestoreSupport>();
        orig.m_isOriginal = true;
        m_original.SetActive(false);

        m_originalName = gameObject.name;
        // The live name is kept separately, so reset copies are named from it rather than from the
        // "(Backup)" name.
        m_original.name = gameObject.name + " (Backup)";

        m_originalRestorable = new UniqueObject[m_relatedRestorableObjects.Length];
        for (int i = 0; i < m_relatedRestorableObjects.Length; ++i)
        {
            if (m_relatedRestorableObjects[i] != null)
            {
                var uorest = m_relatedRestorableObjects[i].GetComponent<UniqueObject>();
                if (uorest == null)
                {
                    uorest = m_relatedRestorableObjects[i].gameObject.AddComponent<UniqueObject>();
                }
                // Related objects keep an existing UUID and only get a new one when it is empty,
                // unlike this object's own UUID above.
                if (string.IsNullOrEmpty(uorest.UUID))
                {
                    uorest.GenerateUUID();
                }

                // Only local position is copied at this point; UpdateOriginal later brings
                // rotation and scale in line.
                var tempObj = (GameObject)Instantiate(m_relatedRestorableObjects[i].gameObject);
                HandleSpecialCases(tempObj);
                tempObj.transform.parent = m_relatedRestorableObjects[i].transform.parent;
                tempObj.transform.localPosition = m_relatedRestorableObjects[i].transform.localPosition;
                tempObj.SetActive(false);
                tempObj.name = m_relatedRestorableObjects[i].name + " (Restored by " + gameObject.name + ")";

                var obj = tempObj.GetComponent<UniqueObject>();
                if (obj != null)
                {
                    // IsOriginalReference keeps this backup out of the UUID map through
                    // CanRemapInactive.
                    obj.IsOriginalReference = true;
                    m_originalRestorable[i] = obj;
                }
            }
        }

		gameObject.VisitLive(delegate (Component c)
		{
			if (c is NeverAlone.Restorable)
			{
				(c as NeverAlone.Restorable).OnPostCache();
			}
		});
	}

	/// <summary>
	/// Copies the current local transforms into the backups, so a reset puts objects where they are
	/// now rather than where Init saw them. It does nothing before Init and skips any index where
	/// either the backup or the live related object is null.
	/// </summary>
	public void UpdateOriginal()
	{
		if (this.m_original != null)
		{
			this.m_original.transform.localPosition = base.transform.localPosition;
			this.m_original.transform.localRotation = base.transform.localRotation;
			this.m_original.transform.localScale = base.transform.localScale;
			for (int i = 0; i < this.m_relatedRestorableObjects.Length; i++)
			{
				if (this.m_originalRestorable[i] != null && this.m_relatedRestorableObjects[i] != null)
				{
					this.m_originalRestorable[i].transform.localPosition = this.m_relatedRestorableObjects[i].transform.localPosition;
					this.m_originalRestorable[i].transform.localRotation = this.m_relatedRestorableObjects[i].transform.localRotation;
					this.m_originalRestorable[i].transform.localScale = this.m_relatedRestorableObjects[i].transform.localScale;
				}
			}
		}
	}

	/// <summary>
	/// Checks run in order: DeleteOnRespawn, IsComplete, the cause-and-effect system state, then
	/// whether Init has made a backup. Any match returns with nothing changed.
	/// </summary>
	public void resetToOriginal()
	{
		CauseAndEffectSystem causeAndEffectSystem = base.gameObject.GetComponent<CauseAndEffectSystem>();
		if (causeAndEffectSystem == null)
		{
			// Falls back to the first CauseAndEffectSystem found under this object.
			causeAndEffectSystem = base.gameObject.GetFirstLive<CauseAndEffectSystem>();
		}
		UniqueObject component = base.GetComponent<UniqueObject>();
		if (component != null)
		{
			if (component.DeleteOnRespawn)
			{
				return;
			}
		}
		if (this.IsComplete)
		{
			return;
		}
		if (causeAndEffectSystem != null)
		{
			// With m_finalizeOnCheckpoint set, a checkpointed system blocks the reset; without it,
			// a completed system does.
			if (causeAndEffectSystem.m_finalizeOnCheckpoint && causeAndEffectSystem.IsCheckpointed)
			{
				return;
			}
			if (!causeAndEffectSystem.m_finalizeOnCheckpoint && causeAndEffectSystem.IsComplete)
			{
				return;
			}
		}
		if (this.m_original == null)
		{
			return;
		}
		UniqueObject component2 = base.gameObject.GetComponent<UniqueObject>();
		if (component2 != null)
		{
			// Marked as deleting because Destroy only takes effect at the end of the frame, and
			// CanRemapInactive must skip the object until then.
			component2.IsDeleting = true;
		}
		UniqueObject[] rememberToDestroyIfReparented = this.m_rememberToDestroyIfReparented;
		for (int i = 0; i < rememberToDestroyIfReparented.Length; i++)
		{
			UniqueObject uniqueObject = rememberToDestroyIfReparented[i];
			if (uniqueObject != null)
			{
				uniqueObject.IsDeleting = true;
				UnityEngine.Object.Destroy(uniqueObject.gameObject);
			}
		}
		// Deactivated at once, since Destroy is deferred.
		base.gameObject.SetActive(false);
		UnityEngine.Object.Destroy(base.gameObject);
		this.m_isDestorying = true;
		// The new copy is cloned from the backup and given the same backup and name explicitly, so
		// it can itself be reset later; m_isOriginal is set false so it counts as live.
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this.m_original);
		this.HandleSpecialCases(gameObject);
		gameObject.transform.parent = this.m_original.transform.parent;
		gameObject.GetComponent<RestoreSupport>().m_original = this.m_original;
		gameObject.GetComponent<RestoreSupport>().m_originalName = this.m_originalName;
		gameObject.GetComponent<RestoreSupport>().m_isOriginal = false;
		// A name like "Rock" becomes "Rock (Reset)", built from the stored live name rather than
		// the backup's.
		gameObject.name = this.m_originalName + " (Reset)";
		gameObject.transform.localPosition = this.m_original.transform.localPosition;
		gameObject.transform.localRotation = this.m_original.transform.localRotation;
		gameObject.transform.localScale = this.m_original.transform.localScale;
		gameObject.SetActive(true);
		// Registered right away, so UUID lookups find the new copy before the next remap.
		RestoreSupport.AddUniqueObject(gameObject.GetComponent<UniqueObject>());
		if (this.m_originalRestorable != null && this.m_relatedRestorableObjects != null)
		{
			// The new copy gets fresh arrays of the same length. Related slots point at new live
			// clones, while backup slots share the existing backup objects; slots without a backup
			// stay null.
			gameObject.GetComponent<RestoreSupport>().m_relatedRestorableObjects = new UniqueObject[this.m_relatedRestorableObjects.Length];
			gameObject.GetComponent<RestoreSupport>().m_originalRestorable = new UniqueObject[this.m_relatedRestorableObjects.Length];
			for (int j = 0; j < this.m_relatedRestorableObjects.Length; j++)
			{
				if (!(this.m_originalRestorable[j] == null))
				{
					// The live related object may already be gone; the backup is still copied.
					if (this.m_relatedRestorableObjects[j] != null)
					{
						this.m_relatedRestorableObjects[j].IsDeleting = true;
						this.m_relatedRestorableObjects[j].gameObject.SetActive(false);
						UnityEngine.Object.Destroy(this.m_relatedRestorableObjects[j].gameObject);
					}
					// The new live related object is cloned from its backup and has
					// IsOriginalReference cleared, so it can enter the UUID map.
					GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(this.m_originalRestorable[j].gameObject);
					gameObject2.GetComponent<UniqueObject>().IsOriginalReference = false;
					gameObject2.transform.parent = this.m_originalRestorable[j].transform.parent;
					gameObject2.transform.localPosition = this.m_originalRestorable[j].transform.localPosition;
					gameObject2.transform.localRotation = this.m_originalRestorable[j].transform.localRotation;
					gameObject2.transform.localScale = this.m_originalRestorable[j].transform.localScale;
					gameObject2.SetActive(true);
					gameObject.GetComponent<RestoreSupport>().m_originalRestorable[j] = this.m_originalRestorable[j];
					gameObject.GetComponent<RestoreSupport>().m_relatedRestorableObjects[j] = gameObject2.GetComponent<UniqueObject>();
					RestoreSupport.AddUniqueObject(gameObject2.GetComponent<UniqueObject>());
					// Registers each UniqueObject under the new copy so children are found by UUID
					// as well; this runs once per restored related index.
					gameObject.VisitLive(delegate (UniqueObject c)
					{
						RestoreSupport.AddUniqueObject(c);
					});
				}
			}
		}
	}

	/// <summary>
	/// Resets the cause-and-effect systems on this object and on those VisitLive finds under it,
	/// then does the same for each related backup and its children.
	/// </summary>
	public void ResetCES()
	{
		CauseAndEffectSystem component = base.GetComponent<CauseAndEffectSystem>();
		if (component != null)
		{
			component.Reset();
		}
		base.gameObject.VisitLive(delegate (CauseAndEffectSystem c)
		{
			c.Reset();
		});
		if (this.m_originalRestorable != null)
		{
			for (int i = 0; i < this.m_originalRestorable.Length; i++)
			{
				UniqueObject uniqueObject = this.m_originalRestorable[i];
				if (uniqueObject != null)
				{
					CauseAndEffectSystem component2 = uniqueObject.GetComponent<CauseAndEffectSystem>();
					if (component2 != null)
					{
						component2.Reset();
					}
					uniqueObject.VisitLive(delegate (CauseAndEffectSystem c)
					{
						c.Reset();
					});
				}
			}
		}
	}

	/// <summary>
	/// Generates a UUID only when it has to add the UniqueObject; an existing component is returned
	/// unchanged.
	/// </summary>
	public UniqueObject GenerateRestorableUUID()
	{
		UniqueObject uniqueObject = base.GetComponent<UniqueObject>();
		if (uniqueObject == null)
		{
			uniqueObject = base.gameObject.AddComponent<UniqueObject>();
			uniqueObject.GenerateUUID();
		}
		return uniqueObject;
	}

	/// <summary>
	/// Collects one serializer from each MonoBehaviour on this GameObject itself, not its children,
	/// that passes both type checks below.
	/// </summary>
	public List<ISerializer<MonoBehaviour>> GetSerializableComponents()
	{
		List<ISerializer<MonoBehaviour>> list = new List<ISerializer<MonoBehaviour>>();
		MonoBehaviour[] components = base.GetComponents<MonoBehaviour>();
		MonoBehaviour[] array = components;
		for (int i = 0; i < array.Length; i++)
		{
			MonoBehaviour monoBehaviour = array[i];
			// The check is on ISerializable<MonoBehaviour> but the cast is to a different generic
			// type, so a component that passes only the check is skipped.
			if (monoBehaviour is ISerializable<MonoBehaviour>)
			{
				ISerializable<ISerializer<MonoBehaviour>> serializable = monoBehaviour as ISerializable<ISerializer<MonoBehaviour>>;
				if (serializable != null)
				{
					list.Add(serializable.GetSerializer());
				}
			}
		}
		return list;
	}

	/// <summary>
	/// A null or empty UUID returns null, as does any UUID not in the map.
	/// </summary>
	public static GameObject GetUniqueGameObject(string uuid)
	{
		if (uuid == null || uuid == string.Empty)
		{
			return null;
		}
		if (RestoreSupport.m_uniqueObjects.ContainsKey(uuid))
		{
			return RestoreSupport.m_uniqueObjects[uuid];
		}
		return null;
	}

	/// <summary>
	/// Objects failing CanRemapInactive are ignored, so backups and objects being deleted never
	/// replace a live entry.
	/// </summary>
	public static void AddUniqueObject(UniqueObject uo)
	{
		if (uo == null)
		{
			return;
		}
		if (RestoreSupport.CanRemapInactive(uo.gameObject))
		{
			RestoreSupport.m_uniqueObjects[uo.UUID] = uo.gameObject;
		}
	}

	/// <summary>
	/// Makes two passes over every UniqueObject in the Zone found in the scene. The first clears
	/// and rebuilds the map. The second lets triggers refresh their references and lets
	/// RestoreSupport objects update their backups, so every lookup in the second pass sees the
	/// complete map.
	/// </summary>
	public static void RemapUniqueObjects()
	{
		RestoreSupport.m_uniqueObjects.Clear();
		Zone zone = UnityEngine.Object.FindObjectOfType(typeof(Zone)) as Zone;
		zone.VisitAll(delegate (UniqueObject c)
		{
			if (!string.IsNullOrEmpty(c.UUID) && RestoreSupport.CanRemapInactive(c.gameObject))
			{
				RestoreSupport.m_uniqueObjects[c.UUID] = c.gameObject;
			}
		});
		zone.VisitAll(delegate (UniqueObject c)
		{
			if (RestoreSupport.CanRemapInactive(c.gameObject))
			{
				TriggerBase component = c.GetComponent<TriggerBase>();
				if (component != null)
				{
					component.CheckUpdatedReference(true);
				}
				RestoreSupport component2 = c.GetComponent<RestoreSupport>();
				if (component2 != null)
				{
					component2.UpdateOriginal();
				}
			}
		});
	}

	/// <summary>
	/// Walks from obj up through each parent and checks flags only, not active state. Any ancestor
	/// that is a backup, is being destroyed, or has a UniqueObject marked deleting or original
	/// reference excludes obj. For example, a child of a backup clone fails at the backup's
	/// RestoreSupport.
	/// </summary>
	private static bool CanRemapInactive(GameObject obj)
	{
		for (Transform transform = obj.transform; transform != null; transform = transform.parent)
		{
			RestoreSupport component = transform.GetComponent<RestoreSupport>();
			if (component != null)
			{
				if (component.IsDestroying || component.m_isOriginal)
				{
					return false;
				}
			}
			UniqueObject component2 = transform.GetComponent<UniqueObject>();
			if (component2 != null)
			{
				if (component2.IsDeleting)
				{
					return false;
				}
				if (component2.IsOriginalReference)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Applied to every clone: removes the ConfigurableJoints under each UltimateRope and hides
	/// task containers and CESTask objects from the hierarchy view.
	/// </summary>
	private void HandleSpecialCases(GameObject obj)
	{
		obj.VisitLive(delegate (UltimateRope c)
		{
			c.VisitAll(delegate (ConfigurableJoint j)
			{
				UnityEngine.Object.Destroy(j);
			});
		});
		obj.VisitLive(delegate (CauseAndEffectSystem c)
		{
			Transform transform = c.transform.FindChild(CauseAndEffectSystem.TASK_CONTAINER);
			if (transform != null)
			{
				transform.gameObject.hideFlags = HideFlags.HideInHierarchy;
			}
		});
		// The object's own CauseAndEffectSystem is handled here as well, so its task container is
		// hidden too.
		CauseAndEffectSystem component = obj.GetComponent<CauseAndEffectSystem>();
		if (component != null)
		{
			Transform transform = component.transform.FindChild(CauseAndEffectSystem.TASK_CONTAINER);
			if (transform != null)
			{
				transform.gameObject.hideFlags = HideFlags.HideInHierarchy;
			}
		}
		obj.VisitLive(delegate (CESTask c)
		{
			c.gameObject.hideFlags = HideFlags.HideInHierarchy;
		});
	}
}
