/*
 * A serializable holder for a ScriptableObject list. GetData returns the first entry of the
 * requested type, or null if no entry matches.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DataSupervisor
{
    [SerializeField] 
    System.Collections.Generic.List<ScriptableObject> m_scriptableObjects = null;

    public DataSupervisor()
    {
    }

    public T GetData<T>() where T: ScriptableObject
    {
        T data = (T)(object)null;

        // The list starts null and must be filled by serialization before GetData is called.
        for(int i = 0; i < m_scriptableObjects.Count; i++)
        {
            if(m_scriptableObjects[i] is T )
            {
                data = (T)(object)m_scriptableObjects[i];
                break;
            }
        }

        return data;
    }
};
