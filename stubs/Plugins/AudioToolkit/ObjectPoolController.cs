// Stand-in for ClockStone Audio Toolkit's ObjectPoolController: an instance that it made goes back
// to a pool of its prefab when destroyed through it (deactivated), and the next Instantiate of that
// prefab takes it up again; any other object is destroyed.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolController
{
    static readonly Dictionary<GameObject, Stack<GameObject>> s_pools = new Dictionary<GameObject, Stack<GameObject>>();
    static readonly Dictionary<GameObject, GameObject> s_prefabOf = new Dictionary<GameObject, GameObject>();

    static ObjectPoolController() { Engine.Resetting += Reset; }

    public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        Stack<GameObject> pool;
        if (s_pools.TryGetValue(prefab, out pool))
            while (pool.Count > 0)
            {
                GameObject go = pool.Pop();
                if (go == null)
                    continue;
                go.transform.position = position;
                go.transform.rotation = rotation;
                go.SetActive(true);
                return go;
            }
        var made = (GameObject)Object.Instantiate(prefab, position, rotation);
        s_prefabOf[made] = prefab;
        return made;
    }

    public static void Destroy(GameObject obj)
    {
        GameObject prefab;
        if (obj == null || !s_prefabOf.TryGetValue(obj, out prefab))
        {
            Object.Destroy(obj);
            return;
        }
        Stack<GameObject> pool;
        if (!s_pools.TryGetValue(prefab, out pool))
            s_pools[prefab] = pool = new Stack<GameObject>();
        if (!pool.Contains(obj))
        {
            obj.SetActive(false);
            pool.Push(obj);
        }
    }

    static void Reset()
    {
        s_pools.Clear();
        s_prefabOf.Clear();
    }
}
