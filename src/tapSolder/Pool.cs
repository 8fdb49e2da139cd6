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

    /// <summary>
    /// Keeps inactive copies of the prefabs and hands them out instead of instantiating anew.
    /// </summary>
    public class ObjectsPool : MonoBehaviour
    {
        [SerializeField]
        private PoolTypeObjects[] poolTypeObjects;

        private System.Collections.Generic.List<WaitPoolObject> waitPoolObjects = new System.Collections.Generic.List<WaitPoolObject>();

        /// <summary>
        /// Makes countPregenerateByPrefab inactive copies of each prefab.
        /// </summary>
        public void Init()
        {
            foreach (var poolTypeObject in poolTypeObjects)
            {
                foreach (var prefab in poolTypeObject.prefabsForPool)
                {
                    for (int i = 0; i < poolTypeObject.countPregenerateByPrefab; i++)
                    {
                        CreatePoolObject(prefab, poolTypeObject.poolType);
                    }
                }
            }
        }

        private WaitPoolObject CreatePoolObject(GameObject prefab, PoolType poolType)
        {
            GameObject lifeObject = Instantiate(prefab);
            lifeObject.SetActive(false);
            var waitPoolObject = new WaitPoolObject
            {
                prefab = prefab,
                lifeObject = lifeObject,
                poolObject = lifeObject.GetComponent<IPoolObject>(),
                isUsed = false,
                poolType = poolType
            };
            waitPoolObjects.Add(waitPoolObject);
            return waitPoolObject;
        }

        /// <summary>
        /// Takes a free copy of the prefab, or makes one, and activates it at the given place.
        /// </summary>
        public GameObject InstantiateFromPool(GameObject prefab, Vector3 position, Quaternion rotation, PoolType poolType)
        {
            WaitPoolObject waitPoolObject = waitPoolObjects.Find(poolObject => !poolObject.isUsed && poolObject.prefab == prefab);
            if (waitPoolObject == null)
            {
                waitPoolObject = CreatePoolObject(prefab, poolType);
            }

            GameObject lifeObject = waitPoolObject.lifeObject;
            lifeObject.transform.position = position;
            lifeObject.transform.rotation = rotation;
            lifeObject.SetActive(true);
            waitPoolObject.isUsed = true;
            waitPoolObject.poolObject.IsPooledObject = true;
            waitPoolObject.poolObject.Activate(prefab);
            return lifeObject;
        }

        /// <summary>
        /// Deactivates a pooled object and frees it; an object the pool does not hold is destroyed.
        /// </summary>
        public void DestroyFromPool(GameObject obj)
        {
            WaitPoolObject waitPoolObject = waitPoolObjects.Find(poolObject => poolObject.lifeObject == obj);
            if (waitPoolObject == null)
            {
                Destroy(obj);
                return;
            }

            waitPoolObject.poolObject.Deactivate();
            obj.SetActive(false);
            waitPoolObject.isUsed = false;
        }
    }
}
