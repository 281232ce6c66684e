// Stand-in for PathologicalGames' PoolManager: a SpawnPool component in the scene (named by its
// poolName, or by its object's name) spawns clones of a prefab and takes them back; a despawned
// clone is deactivated and reused by the next spawn of the same prefab.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName] { get { return pools[poolName]; } }

        internal void Add(SpawnPool pool)
        {
            pools[pool.poolName] = pool;
        }

        internal void Remove(SpawnPool pool)
        {
            if (pools.ContainsKey(pool.poolName) && pools[pool.poolName] == pool)
                pools.Remove(pool.poolName);
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = string.Empty;
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        readonly List<Transform> despawned = new List<Transform>();

        void Awake()
        {
            if (poolName.Length == 0)
                poolName = name;
            PoolManager.Pools.Add(this);
        }

        void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            Transform instance = despawned.Find(t => t != null && prefabOf[t] == prefab);
            if (instance != null)
            {
                despawned.Remove(instance);
                instance.gameObject.SetActive(true);
            }
            else
            {
                instance = Instantiate(prefab);
                prefabOf[instance] = prefab;
            }
            instance.SetParent(transform);
            instance.position = pos;
            instance.localRotation = rot;
            return instance;
        }

        public void Despawn(Transform instance)
        {
            instance.gameObject.SetActive(false);
            despawned.Add(instance);
        }
    }
}
