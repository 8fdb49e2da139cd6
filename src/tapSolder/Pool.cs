using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;


namespace tapSolder
{
    /// <summary>
    /// One pooled instance: its source prefab, live object and in-use flag.
    /// </summary>
    [System.Serializable]
    internal class WaitPoolObject
    {
        public GameObject prefab;
        public GameObject lifeObject;
        public IPoolObject poolObject; // To call IPool functions
        public bool isUsed;
        public PoolType poolType;
    }
    
    [System.Serializable]
    public class PoolTypeObjects
    {
        public PoolType poolType;
        /// <summary>
        /// Number of instances created ahead of time for each prefab in prefabsForPool.
        /// </summary>
        public int countPregenerateByPrefab;
        public GameObject[] prefabsForPool;
    }
}
