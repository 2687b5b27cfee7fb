/*
 * Records player progress when a checkpoint is triggered. DoCheckpoint accepts a checkpoint only
 * if its index is higher than the one held by the SaveLoadManager, and then stores itself there.
 * It applies database values, marks listed objects as complete or delete-on-respawn, and ticks
 * listed cause-and-effect systems once. Any hard save is deferred to LateUpdate. Setup caches the
 * UUIDs of the referenced objects so that UpdateReferences can re-point the arrays at rebuilt
 * objects after a restore; the static m_uuid lets it re-register the current checkpoint.
 * DoCheckpointSpawn moves the player spawners to the respawn points, and SetupHardLoad writes the
 * hard-load database values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    /// <summary>
    /// Shared by all checkpoints. Holds the UUID of the last checkpoint DoCheckpoint stored, so
    /// UpdateReferences can find it again after objects are rebuilt. ClearCachedId resets it.
    /// </summary>
    static string m_uuid = null;

    // Player Object
    public Transform m_respawnPoint = null;
    public Transform m_respawnCompanionPoint = null;
    public CurrentDirection m_direction;
    public RestoreSupport[] m_finalizeObjects = null;
    public UniqueObject[] m_markAsDeleteOnRespawn = null;
    public CauseAndEffectSystem[] m_updatedCES = null;

    /// <summary>
    /// Each array lines up index for index with its inspector array. An entry stays null where the
    /// object was missing or had no UniqueObject.
    /// </summary>
    private string[] m_markAsDeleteOnRespawnUUIDs = null;
    private string[] m_finalizeObjectsUUIDs = null;
    private string[] m_updatedCESUUIDs = null;

    /// <summary>
    /// The flags decide when a value is written. With neither flag set, the value is written in
    /// DoCheckpoint. With only m_setOnRespawn set, it is written in DoCheckpointSpawn. With
    /// m_setOnHardLoad set, it is written in SetupHardLoad, whatever m_setOnRespawn says.
    /// </summary>
    [System.Serializable]
    public class VarDBRecord
    {
        public string m_varName;
        public string m_varValue;
        public bool m_setOnRespawn = false;
        public bool m_setOnHardLoad = false;
    }

    public VarDBRecord[] m_forceDbValues;

    public Light m_directionalLight = null;

    public int m_index;
    public bool m_hardSave = false;
    public bool m_updatePlayerCopy;
    /// <summary>
    /// Filled from the active zone's live PlayerSpawners by Setup and DoCheckpointSpawn.
    /// </summary>
    List<PlayerSpawner> m_spawners = new List<PlayerSpawner>(2);

    /// <summary>
    /// Set by DoCheckpoint and consumed once by LateUpdate.
    /// </summary>
    bool m_doSave = false;
    public bool m_forceSwimming = false;
	
	// Checkpoint Delegates
    public delegate void CheckpointHandler(Checkpoint ckpt);
    /// <summary>
    /// Invoked after objects are finalized and inactive systems are activated, but before the
    /// systems are force-updated.
    /// </summary>
    public CheckpointHandler CheckpointOccurred;

    public void Setup()
    {
        // A UniqueObject is added if missing so that this checkpoint can be identified by UUID.
        UniqueObject uo = GetComponent<UniqueObject>();
        if(uo == null)
        {
            uo = gameObject.AddComponent<UniqueObject>();
            uo.GenerateUUID();
        }

        // Setup reads Length on all three inspector arrays, so each must be assigned before it
        // runs.
        m_markAsDeleteOnRespawnUUIDs = new string[this.m_markAsDeleteOnRespawn.Length];
        for(int index = 0;index < m_markAsDeleteOnRespawnUUIDs.Length;index++ )
        {
            if (m_markAsDeleteOnRespawn[index] != null)
            {
                m_markAsDeleteOnRespawnUUIDs[index] = m_markAsDeleteOnRespawn[index].UUID;
            }
        }

        m_finalizeObjectsUUIDs = new string[this.m_finalizeObjects.Length];
        for(int index = 0;index < m_finalizeObjectsUUIDs.Length;index++)
        {
            if(m_finalizeObjects[index] == null)
            {
                continue;
            }
            // A finalize object without a UniqueObject keeps a null UUID and will not be re-linked
            // by UpdateReferences.
            UniqueObject temp = m_finalizeObjects[index].GetComponent<UniqueObject>();
            if (temp != null)
            {
                m_finalizeObjectsUUIDs[index] = temp.UUID;
            }
        }
        m_updatedCESUUIDs = new string[this.m_updatedCES.Length];
        for (int index = 0;index < m_updatedCESUUIDs.Length;index++ )
        {
            if (m_updatedCES[index] != null)
            {
                UniqueObject temp = m_updatedCES[index].GetComponent<UniqueObject>();
                if(temp != null)
                {
                    m_updatedCESUUIDs[index] = temp.UUID;
                }
            }
        }

        Zone zone = ZoneManager.Instance.ActiveZoneObject;
        zone.GetLive<PlayerSpawner>(ref m_spawners);
    }

    static public void ClearCachedId()
    {
        m_uuid = null;
    }

    public void DoCheckpoint(GameObject triggeringObject)
    {
        // The event fires before any rejection, so listeners see every trigger, including repeats
        // and lower indices.
        GameEventManager.Instance.FireEvent(GameEvent.CheckpointTriggerFired, gameObject);

        SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
        if(!slm)
        {
            return;
        }

        Checkpoint prevCkpt = slm.m_checkpoint;

        // Check to see if we've already checkpointed before this index.		
        if (prevCkpt && this.m_index <= prevCkpt.m_index)
        {
            // Example: if the stored checkpoint has index 3, a trigger with index 3 or 2 is
            // ignored and index 4 proceeds.
            return;
        }

        // The checkpoint and m_uuid are stored before the dead-player check, so a dead player
        // still changes the current checkpoint but skips everything below.
        slm.m_checkpoint = this;

        UniqueObject uo = slm.m_checkpoint.GetComponent<UniqueObject>();
        if (uo != null)
        {
            m_uuid = uo.UUID;
        }

        PlayerHealthManager phm = Game.AcquireComponent<PlayerHealthManager>();
        if (phm != null && phm.CurrentHealth <= 0f)
        {
            Debug.LogError("Can't checkpoint dead player!");
            return;
        }

        // update the spawn point
        if (m_respawnPoint == null)
        {
            // Missing points fall back in a chain: the companion point falls back to the player
            // point, which falls back to this transform.
            m_respawnPoint = this.gameObject.transform;
        }

        // update the spawn point
        if ( m_respawnCompanionPoint == null ) 
        {
            m_respawnCompanionPoint = m_respawnPoint;
        }

        // Update DB Variables
        VariableDatabase db = Game.Acquire<VariableDatabase>();
        if (m_forceDbValues != null)
        {
            foreach(VarDBRecord record in m_forceDbValues)
            {
                // Only records with neither flag are written at trigger time.
                if( record != null && !(record.m_setOnRespawn) && !(record.m_setOnHardLoad))
                {
                    db.Set(record.m_varName, record.m_varValue);
                }
            }
        }

        // save to our checkpoint buffer
        if (slm)
        {
            slm.DoCheckpoint(this, triggeringObject, m_updatePlayerCopy);
            slm.SaveLight(m_directionalLight);
        }

        // A finalized object is marked complete, and any cause-and-effect system on it is also
        // deactivated and completed.
        foreach (RestoreSupport temp in m_finalizeObjects)
        {
            if (temp == null)
            {
                continue;
            }
            CauseAndEffectSystem ces = temp.GetComponent<CauseAndEffectSystem>();
            if (ces != null)
            {
                ces.IsActive = false;
                ces.IsComplete = true;
            }
            temp.IsComplete = true;
        }

        foreach (UniqueObject temp in this.m_markAsDeleteOnRespawn)
        {
            if (temp != null)
            {
                temp.DeleteOnRespawn = true;
            }
        }

        // Inactive systems are switched on only for the single Update call below and switched off
        // again afterwards. Systems that were already active stay active.
        List<CauseAndEffectSystem> forceTick = new List<CauseAndEffectSystem>();
        foreach (CauseAndEffectSystem temp in this.m_updatedCES)
        {
            if (temp != null && temp.IsActive == false)
            {
                temp.IsActive = true;
                forceTick.Add(temp);
            }
        }

        // Broadcast checkpoint event
        if (CheckpointOccurred != null)
        {
            CheckpointOccurred(this);
        }

        foreach (CauseAndEffectSystem temp in this.m_updatedCES)
        {
            if (temp != null)
            {
                temp.Update();
            }
        }

        foreach (CauseAndEffectSystem temp in forceTick)
        {
            if (temp != null)
            {
                temp.IsActive = false;
            }
        }

        UIManager ui = Game.AcquireComponent<UIManager>();
        if(ui != null)
        {
            ui.OnSave(m_hardSave);
        }

        GamestateManager.Gamestate gameState = GameObjectSingleton<GamestateManager>.Instance.GetGamestate();
        // The hard save needs the flag, a changed checkpoint and the Playing state. It runs in
        // LateUpdate, after the rest of the frame's updates.
        if (this.m_hardSave && prevCkpt != slm.m_checkpoint && gameState == GamestateManager.Gamestate.Playing)
        {
            m_doSave = true;
        }
    }

    void LateUpdate()
    {
        if(m_doSave)
        {
            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
            // Assumes the SaveLoadManager still exists when the deferred save runs.
            slm.HardSave(this);
            m_doSave = false;
        }
    }

    /// <summary>
    /// Resolves each cached UUID back to its live object. An entry whose lookup fails keeps its
    /// previous reference.
    /// </summary>
    public void UpdateReferences()
    {
        if (m_markAsDeleteOnRespawnUUIDs != null)
        {
            for (int index = 0; index < m_markAsDeleteOnRespawnUUIDs.Length; index++)
            {
                if (m_markAsDeleteOnRespawnUUIDs[index] != null)
                {
                    GameObject temp = RestoreSupport.GetUniqueGameObject(m_markAsDeleteOnRespawnUUIDs[index]);
                    if (temp != null)
                    {
                        UniqueObject obj = temp.GetComponent<UniqueObject>();
                        if (obj != null)
                        {
                            m_markAsDeleteOnRespawn[index] = obj;
                        }
                    }
                }
            }
        }
        if (m_finalizeObjectsUUIDs != null)
        {
            for (int index = 0; index < m_finalizeObjectsUUIDs.Length; index++)
            {
                if (String.IsNullOrEmpty(m_finalizeObjectsUUIDs[index]))
                {
                    continue;
                }
                GameObject temp = RestoreSupport.GetUniqueGameObject(m_finalizeObjectsUUIDs[index]);
                if (temp != null)
                {
                    RestoreSupport obj = temp.GetComponent<RestoreSupport>();
                    if (obj != null)
                    {
                        m_finalizeObjects[index] = obj;
                    }
                }
            }
        }
        if (m_updatedCESUUIDs != null)
        {
            for (int index = 0; index < m_updatedCESUUIDs.Length; index++)
            {
                if (m_updatedCESUUIDs[index] != null)
                {
                    GameObject temp = RestoreSupport.GetUniqueGameObject(m_updatedCESUUIDs[index]);
                    if (temp != null)
                    {
                        UniqueObject obj = temp.GetComponent<UniqueObject>();
                        if (obj != null)
                        {
                            // The system is looked up through the object's UniqueObject. The entry
                            // becomes null if that object has no CauseAndEffectSystem.
                            m_updatedCES[index] = obj.GetComponent<CauseAndEffectSystem>();
                        }
                    }
                }
            }
        }

        UniqueObject savedUO = GetComponent<UniqueObject>();
        // If this checkpoint's UUID matches the one stored by the last DoCheckpoint, it registers
        // itself again as the SaveLoadManager's checkpoint.
        if (savedUO != null && !String.IsNullOrEmpty(m_uuid) && m_uuid == savedUO.UUID)
        {
            SaveLoadManager slm = Game.AcquireComponent<SaveLoadManager>();
            if (slm)
            {
                slm.m_checkpoint = this;
            }
        }
    }

    public Vector3 GetRespawnPoint(ActorType type)
    {
        // The companion uses its own point when one is set. Every other case uses the player
        // point, or this transform if that is unset.
        if (type == ActorType.Companion && m_respawnCompanionPoint != null)
        {
            return m_respawnCompanionPoint.position;
        }

        if (m_respawnPoint == null)
        {
            return this.gameObject.transform.position;
        }
        else
        {
            return m_respawnPoint.position;
        }
    }

    public void DoCheckpointSpawn()
    {
        Zone zone = ZoneManager.Instance.ActiveZoneObject;
        // The spawner list is refreshed here because the active zone may have changed since Setup.
        zone.GetLive<PlayerSpawner>(ref m_spawners);

        Vector3 spawnPos = this.transform.position;
        Vector3 companionSpawnPos = this.transform.position;
        if (m_respawnPoint != null)
        {
            spawnPos = this.m_respawnPoint.position;
            companionSpawnPos = this.m_respawnPoint.position;
        }
        if ( m_respawnCompanionPoint != null ) 
        {
            companionSpawnPos = this.m_respawnCompanionPoint.position;
        }

        // Girl spawners move to the player point and Companion spawners to the companion point.
        // Spawners of any other actor type are left where they are.
        for (int index = 0; index < m_spawners.Count; index++)
        {
            PlayerSpawner spawner = m_spawners[index];
            if (spawner.m_actorType == ActorType.Girl)
            {
                spawner.transform.position = spawnPos;
            }
            else if (spawner.m_actorType == ActorType.Companion)
            {
                spawner.transform.position = companionSpawnPos;
            }
        }

        // Set DB Variables
        VariableDatabase db = Game.Acquire<VariableDatabase>();
        if (m_forceDbValues != null)
        {
            for(int index=0;index<m_forceDbValues.Length;index++)
            {
                VarDBRecord record = m_forceDbValues[index];
                // Records that also carry m_setOnHardLoad are skipped here and left to
                // SetupHardLoad.
                if (record != null && record.m_setOnRespawn && !record.m_setOnHardLoad)
                {
                    db.Set(record.m_varName, record.m_varValue);
                }
            }
        }
        // Values set above only take effect through Commit.
        db.Commit();
    }

    public void SetupHardLoad()
    {
        VariableDatabase db = Game.Acquire<VariableDatabase>();

        // set hard-reset DB vars
        if (m_forceDbValues != null)
        {
            foreach (VarDBRecord record in m_forceDbValues)
            {
                if (record !=null && record.m_setOnHardLoad)
                {
                    db.Set(record.m_varName, record.m_varValue);
                }
            }
        }      

        db.Commit();
    }
};
