/*
 * Keeps reusable copies of prefabs in named pools, so objects can be handed out and taken back
 * instead of being made and destroyed each time. Each pool holds its prefab, the container that
 * parents idle copies, a free list and a used list. A request goes through GetPool (which may load
 * and register the prefab), then TakeFreeObject or CreateObject, then HandOut, which moves the
 * copy into the used list. PoolObject reverses this: it looks up the copy's pool name in m_Owners
 * and calls StoreObject. m_Owners gets an entry only from CreateObject, so only copies this
 * manager made can return to a pool.
 */
using System.Collections.Generic;
using UnityEngine;

// Pools of copies of a prefab, by name. A pool is made by AddLoadedPrefabToPool (AudioEvent registers itself),
// or on the first request for a name from the prefab at Resources/Pool/<name>.
// Free copies wait inactive under the pool's container; copies handed out get the PoolOnStart message.
public class PoolManager : Singleton<PoolManager>
{
    /// <summary>
    /// Prefix for pools made on first request: the type "Drop" loads the prefab at
    /// Resources/Pool/Drop.
    /// </summary>
    private const string RESOURCES_FOLDER = "Pool/";

    private class Pool
    {
        public GameObject m_Prefab;
        public Transform m_Container;
        /// <summary>
        /// Copies are taken from the front, so the copy stored longest ago is reused first; entries
        /// destroyed while idle are skipped when taken.
        /// </summary>
        public List<GameObject> m_Free = new List<GameObject>();
        public List<GameObject> m_Used = new List<GameObject>();    // oldest first
    }

    private Dictionary<string, Pool> m_Pools = new Dictionary<string, Pool>();
    /// <summary>
    /// Each copy made by CreateObject, mapped to its pool's name; PoolObject uses it to find where
    /// a returned copy belongs.
    /// </summary>
    private Dictionary<GameObject, string> m_Owners = new Dictionary<GameObject, string>();

    public override void Awake()
    {
        m_DontDestroyOnLoad = true;
        base.Awake();
    }

    /// <summary>
    /// A name that already has a pool keeps its first prefab and contents, so a second call is
    /// ignored. A null container parents idle copies under this manager. i_Count copies are made at
    /// once, e.g. 5 puts five inactive copies in m_Free.
    /// </summary>
    public void AddLoadedPrefabToPool(GameObject i_Prefab, string i_Type, Transform i_Container, int i_Count)
    {
        if (i_Prefab == null || m_Pools.ContainsKey(i_Type))
        {
            return;
        }
        Pool l_Pool = new Pool();
        l_Pool.m_Prefab = i_Prefab;
        l_Pool.m_Container = i_Container != null ? i_Container : transform;
        m_Pools.Add(i_Type, l_Pool);
        for (int i = 0; i < i_Count; i++)
        {
            GameObject l_Object = CreateObject(l_Pool, i_Type);
            StoreObject(l_Pool, l_Object);
        }
    }

    /// <summary>
    /// Only the prefab the pool was made with removes it. Free copies are destroyed; copies still
    /// out stay in the scene, and PoolObject destroys them later because their pool name no longer
    /// resolves.
    /// </summary>
    public void RemovePrefabFromPool(string i_Type, GameObject i_Prefab)
    {
        Pool l_Pool;
        if (!m_Pools.TryGetValue(i_Type, out l_Pool) || l_Pool.m_Prefab != i_Prefab)
        {
            return;
        }
        foreach (GameObject l_Object in l_Pool.m_Free)
        {
            if (l_Object != null)
            {
                Destroy(l_Object);
            }
        }
        m_Pools.Remove(i_Type);
    }

    /// <summary>
    /// With i_OnlyPooled true, an empty free list gives null instead of a new copy, so the pool
    /// never grows past what was stored.
    /// </summary>
    public GameObject GetObjectForType(string i_Type, bool i_OnlyPooled)
    {
        Pool l_Pool;
        GameObject l_Object = TakeOrCreateObject(i_Type, i_OnlyPooled, out l_Pool);
        return l_Object != null ? HandOut(l_Pool, l_Object) : null;
    }

    public GameObject GetObjectForType(string i_Type, Vector3 i_Position, Quaternion i_Rotation, bool i_OnlyPooled)
    {
        Pool l_Pool;
        GameObject l_Object = TakeOrCreateObject(i_Type, i_OnlyPooled, out l_Pool);
        if (l_Object == null)
        {
            return null;
        }
        // Placement is set while the copy is still inactive and before PoolOnStart is sent, so
        // receivers already see the final position.
        l_Object.transform.position = i_Position;
        l_Object.transform.rotation = i_Rotation;
        return HandOut(l_Pool, l_Object);
    }

    // The copy of that name that has been out the longest.
    public GameObject GetUsePoolFirstObject(string i_Type)
    {
        Pool l_Pool;
        if (!m_Pools.TryGetValue(i_Type, out l_Pool))
        {
            return null;
        }
        // Copies destroyed while out are dropped first, so index 0 is the oldest living copy.
        l_Pool.m_Used.RemoveAll(o => o == null);
        return l_Pool.m_Used.Count > 0 ? l_Pool.m_Used[0] : null;
    }

    public GameObject[] GetUsePoolObject(string i_Type)
    {
        Pool l_Pool;
        if (!m_Pools.TryGetValue(i_Type, out l_Pool))
        {
            return null;
        }
        l_Pool.m_Used.RemoveAll(o => o == null);
        // The array is a snapshot; later hand-outs and returns do not change it.
        return l_Pool.m_Used.ToArray();
    }

    // Takes a copy back; an object no pool knows is destroyed.
    public void PoolObject(GameObject i_Object)
    {
        if (i_Object == null)
        {
            return;
        }
        string l_Type;
        Pool l_Pool;
        // Either this manager never made the object or its pool has since been removed.
        if (!m_Owners.TryGetValue(i_Object, out l_Type) || !m_Pools.TryGetValue(l_Type, out l_Pool))
        {
            m_Owners.Remove(i_Object);
            Destroy(i_Object);
            return;
        }
        l_Pool.m_Used.Remove(i_Object);
        // A copy returned twice is listed only once, so it cannot be handed to two callers.
        if (!l_Pool.m_Free.Contains(i_Object))
        {
            StoreObject(l_Pool, i_Object);
        }
    }

    private Pool GetPool(string i_Type)
    {
        Pool l_Pool;
        if (!m_Pools.TryGetValue(i_Type, out l_Pool))
        {
            // A name with no pool is tried as a prefab in Resources; if one is found, it is
            // registered with no copies made ahead and the null container, so copies wait under
            // this manager.
            GameObject l_Prefab = Resources.Load<GameObject>(RESOURCES_FOLDER + i_Type);
            if (l_Prefab == null)
            {
                Debug.LogError("PoolManager: no pool and no prefab at Resources/" + RESOURCES_FOLDER + i_Type);
                return null;
            }
            AddLoadedPrefabToPool(l_Prefab, i_Type, null, 0);
            // AddLoadedPrefabToPool has just added this key, so the indexer finds it.
            l_Pool = m_Pools[i_Type];
        }
        return l_Pool;
    }

    private GameObject CreateObject(Pool i_Pool, string i_Type)
    {
        GameObject l_Object = Instantiate(i_Pool.m_Prefab);
        m_Owners[l_Object] = i_Type;
        return l_Object;
    }

    private void StoreObject(Pool i_Pool, GameObject i_Object)
    {
        i_Object.SetActive(false);
        i_Object.transform.SetParent(i_Pool.m_Container);
        i_Pool.m_Free.Add(i_Object);
    }

    // A free copy of that name, else a new one unless only pooled copies may be given.
    private GameObject TakeOrCreateObject(string i_Type, bool i_OnlyPooled, out Pool o_Pool)
    {
        o_Pool = GetPool(i_Type);
        if (o_Pool == null)
        {
            return null;
        }
        GameObject l_Object = TakeFreeObject(o_Pool);
        if (l_Object == null && !i_OnlyPooled)
        {
            l_Object = CreateObject(o_Pool, i_Type);
        }
        return l_Object;
    }

    private GameObject TakeFreeObject(Pool i_Pool)
    {
        // Removed entries that Unity reports as destroyed are discarded and the next one tried;
        // the loop ends with a live copy or an empty list.
        while (i_Pool.m_Free.Count > 0)
        {
            GameObject l_Object = i_Pool.m_Free[0];
            i_Pool.m_Free.RemoveAt(0);
            if (l_Object != null)
            {
                return l_Object;
            }
        }
        return null;
    }

    private GameObject HandOut(Pool i_Pool, GameObject i_Object)
    {
        i_Pool.m_Used.Add(i_Object);
        // The copy leaves the container for the scene root and is activated before PoolOnStart,
        // which is sent on every hand-out, new or reused, and may have no receiver.
        i_Object.transform.SetParent(null);
        i_Object.SetActive(true);
        i_Object.SendMessage("PoolOnStart", SendMessageOptions.DontRequireReceiver);
        return i_Object;
    }
}
