/*
 * Spawns through a scene ObjectSpawner when the action runs. AddReferences resolves and registers
 * the spawner. DoWork then either lets the spawner pick what to spawn (random mode) or spawns the
 * entry at m_spawnIdx, and flags the parent action complete.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2ActionTaskSpawn : CESActionTask
{
    // SUBJECT OBJECTS
    public ObjectSpawner m_spawner;

    // DATA
    public int m_spawnIdx = 0;
	/// <summary>
	/// When true, DoWork calls DoSpawn and m_spawnIdx is not read.
	/// </summary>
	public bool m_spawnRandom = false;
    
    // Standard CESActionTask implementation:
    public CES2ActionTaskSpawn()
    {

    }
    
    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.Spawn;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_spawn.png";
    }
    
    static public string GetCategorizedType()
    {
        // Builds the menu path as the category name, a slash, then the task type name.
        return CES2Object.GetTaskCategoryName( CESTaskCategory.AI ) + "/" + CES2Action.GetTaskTypeName( ActionTaskType.Spawn );
    }
    
    // Gathers references to objects this task needs to function
    public override void AddReferences(CES2Object theObject, ref List< CESReferenceObject > referenceList)
    {
        // VALIDATE AND PROCURE NECESSARY SUBJECT OBJECTS
        m_spawner = theObject.ValidateCESMapping< ObjectSpawner >( "m_spawner", m_spawner );

        // ADD REFERENCES
        if( m_spawner )
        {
            // The reference is added only when the validated spawner exists, so a missing mapping
            // adds nothing to the list.
            referenceList.Add( new CESReferenceObject( m_spawner.gameObject, CESObjectType.Action ) );
        }
    }
    
    // Performs the desired action
    public override void DoWork()
    {
        // Without a spawner the method returns before the completion flag is set, so the parent
        // action stays unfinished.
        if( m_spawner == null )
        {
            return;
        }
        
		if (m_spawnRandom)
			m_spawner.DoSpawn();
		else
		    m_spawner.SpawnObject( m_spawnIdx );

        m_parent.ActionCompleted = true;

        return;
    }
}
