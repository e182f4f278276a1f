/*
 * Pools GameObjects under this component, keyed either by asset name, with the asset loaded
 * asynchronously through the resource system, or by prefab reference. Getting an object takes a
 * cached instance or instantiates a new one, activates it, and tags it with a PooledObject marker
 * pointing back to its pool. ReleaseObject reads that marker to return the object to its pool and
 * destroys untagged objects. Each pool keeps at most m_maxCacheCount inactive instances. A pool
 * with nothing in use for AutoReleaseTime seconds removes itself from its dictionary, destroys its
 * cached instances and, for asset pools, unloads the asset.
 */
using GarviRio;
using System.Collections.Generic;
using UnityEngine;
using GameFramework.Resource;

namespace DalveTec.GOPool
{
    public class GOPoolComponent : UnityGameFramework.Runtime.GameFrameworkComponent
    {
        public enum PoolType
        {
            AssetPool,
            PrefabPool,
        }

        /// <summary>
        /// Cap on inactive instances kept per pool; with the default 10, releasing an object while
        /// 10 are already cached destroys it.
        /// </summary>
        [SerializeField] private int m_maxCacheCount = 10;
        /// <summary>
        /// Seconds of idle time, with no object in use and no Get since, before a pool tears itself
        /// down.
        /// </summary>
        [SerializeField] private float m_autoReleaseTime = 30f;

        // 资源 - 对象池字典
        private Dictionary<string, GameObjectPool> m_assetPools = new Dictionary<string, GameObjectPool>();
        // prefab - 对象池字典
        private Dictionary<GameObject, GameObjectPool> m_prefabPools = new Dictionary<GameObject, GameObjectPool>();

        public delegate void OnPoolObjectEvnetHandler(GameObject go);

        /// <summary>
        /// 从资源获取对象
        /// </summary>
        public void GetGameObjectFromAsset(string name, OnPoolObjectEvnetHandler onGetObject)
        {
            // The callback may run later, after the asynchronous load, so callers must not expect
            // the object to be available when this method returns.
            GetGameObjectPoolFromAsset(name, (pool) =>
            {
                onGetObject?.Invoke(pool.GetGameObject());
            });
        }

        private void GetGameObjectPoolFromAsset(string name, System.Action<GameObjectPool> onGetPool)
        {
            GameObjectPool pool;
            // A cached pool is handed back synchronously; only a first request triggers a load.
            if (!m_assetPools.TryGetValue(name, out pool))
            {
                GameEntry.Resource.LoadAsset($"{name}", typeof(GameObject), new LoadAssetCallbacks((assetName, asset, duration, ud) =>
                {
                    // 可能异步加载之前已经被创建过
                    if (!m_assetPools.TryGetValue(name, out pool))
                    {
                        pool = new GameObject($"GOPool_{name}")
                            .AddComponent<GameObjectPool>();
                        pool.transform.SetParent(this.transform);
                        pool.transform.localPosition = Vector3.zero;
                        // The loaded asset becomes the pool's Prefab, and OnRelease unloads it
                        // when the pool is torn down.
                        pool.Init(name, asset as GameObject, PoolType.AssetPool, m_maxCacheCount, m_autoReleaseTime);
                        m_assetPools.Add(name, pool);
                    }
                    else
                    {
                        // The duplicate load is unloaded, and the existing pool is still passed to
                        // the callback.
                        GameEntry.Resource.UnloadAsset(asset);
                    }
                    onGetPool?.Invoke(pool);
                }));
            }
            else
            {
                onGetPool?.Invoke(pool);
            }
        }

        /// <summary>
        /// 回收对象
        /// </summary>
		public void ReleaseObject(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            // Objects without a marker, or whose marker has no pool, are destroyed instead of
            // cached.
            PooledObject po = go.GetComponent<PooledObject>();
            GameObjectPool pool = po == null ? null : po.pool;
            if (pool == null)
            {
                Object.Destroy(go);
            }
            else
            {
                // GetGameObject adds a fresh marker on every hand-out, so the old one is removed
                // here to keep one per use.
                Object.Destroy(po);
                pool.ReleaseObject(go);
            }
        }

        /// <summary>
        /// 使用prefab生成对象
        /// </summary>
        public GameObject GetGameObjectByPrefab(GameObject prefab)
        {
            // For a null prefab, GetGameObjectPool logs a warning and returns null, so calling
            // GetGameObject on it throws.
            return GetGameObjectPool(prefab).GetGameObject();
        }

        public T GetGameObjectByPrefab<T>(T prefab) where T : Component
        {
            // Pools by the component's GameObject and returns that instance's component of type T,
            // found on its root object.
            return GetGameObjectByPrefab(prefab.gameObject).GetComponent<T>();
        }

        private GameObjectPool GetGameObjectPool(GameObject prefab)
        {
            if (prefab == null)
            {
                Debug.LogWarning("GetGameObjectPool失败,prefab is null");
                return null;
            }

            GameObjectPool pool;
            // Prefab pools are keyed by object reference and created synchronously, with no
            // resource loading or unloading.
            if (!m_prefabPools.TryGetValue(prefab, out pool))
            {
                pool = new GameObject($"GOPool_{prefab.name}")
                    .AddComponent<GameObjectPool>();
                pool.transform.SetParent(this.transform);
                pool.transform.localPosition = Vector3.zero;
                pool.Init(prefab.name, prefab, PoolType.PrefabPool, m_maxCacheCount, m_autoReleaseTime);
                m_prefabPools.Add(prefab, pool);
            }
            return pool;
        }

        /// <summary>
        /// Reached from a pool's own auto-release. The pool is torn down only if it was still
        /// registered in its dictionary.
        /// </summary>
        private void ReleasePool(GameObjectPool pool)
        {
            if (pool == null)
            {
                return;
            }

            if (pool.Type == PoolType.AssetPool)
            {
                // Asset pools are keyed by AssetName and prefab pools by Prefab, matching the keys
                // used when they were added.
                if (m_assetPools.Remove(pool.AssetName))
                {
                    pool.OnRelease();
                }
            }
            else
            {
                if (m_prefabPools.Remove(pool.Prefab))
                {
                    pool.OnRelease();
                }
            }
        }

        public class GameObjectPool : MonoBehaviour
        {
            private int m_maxCacheCount;
            /// <summary>
            /// An object handed out sits in m_usingObjects, and a released one sits in
            /// m_freeObjects until reused or destroyed.
            /// </summary>
            private List<GameObject> m_usingObjects = new List<GameObject>();
            private Queue<GameObject> m_freeObjects = new Queue<GameObject>();

            public GameObject Prefab { get; private set; }
            public PoolType Type { get; private set; }
            public string AssetName { get; private set; }
            public int UsingCount { get { return m_usingObjects.Count; } }
            public int FreeCount { get { return m_freeObjects.Count; } }
            public float AutoReleaseTime { get; private set; }
            public float ReleaseTimer { get; private set; }

            public void Init(string assetName, GameObject prefab, PoolType prefabPool, int maxCacheCount, float autoReleaseTime)
            {
                // A null prefab is only logged, and the remaining fields are still set.
                if (prefab == null)
                {
                    Debug.LogWarning("创建GameObjectPool失败:prefab为空");
                }
                this.AssetName = assetName;
                this.Prefab = prefab;
                this.Type = prefabPool;
                this.m_maxCacheCount = maxCacheCount;
                this.AutoReleaseTime = autoReleaseTime;
            }

            public GameObject GetGameObject()
            {
                // An empty queue gets one new instance, so the dequeue below serves both the
                // cached and the new path. A new instance is not parented under the pool until it
                // is released.
                if (m_freeObjects.Count == 0)
                {
                    m_freeObjects.Enqueue(Instantiate(this.Prefab));
                }
                GameObject go = m_freeObjects.Dequeue();
                go.SetActive(true);
                m_usingObjects.Add(go);
                go.AddComponent<PooledObject>().pool = this;
                // Any Get restarts the idle countdown.
                ReleaseTimer = 0;
                return go;
            }

            public void ReleaseObject(GameObject go)
            {
                if (go == null)
                {
                    return;
                }

                // Objects this pool did not hand out, or has already taken back, are ignored.
                if (!m_usingObjects.Contains(go))
                {
                    return;
                }

                m_usingObjects.Remove(go);
                // Once the free queue holds m_maxCacheCount objects, further releases destroy the
                // object instead of caching it.
                if (m_freeObjects.Count < m_maxCacheCount)
                {
                    m_freeObjects.Enqueue(go);
                    // The released object is parented under the pool and deactivated so it stays
                    // hidden until the next Get.
                    go.transform.SetParent(this.transform);
                    go.SetActive(false);
                }
                else
                {
                    Object.Destroy(go);
                }
            }

            private void Update()
            {
                TryStartAutoRelease();
            }

            private void TryStartAutoRelease()
            {
                // The timer does not advance while anything is in use. It resets only in
                // GetGameObject, so idle time adds up across frames.
                if (m_usingObjects.Count > 0)
                {
                    return;
                }
                if (ReleaseTimer >= AutoReleaseTime)
                {
                    // For example, with AutoReleaseTime 30 the pool asks to be removed on the
                    // first Update after about 30 seconds of summed deltaTime with nothing in use.
                    GameEntry.GOPool.ReleasePool(this);
                    return;
                }
                ReleaseTimer += Time.deltaTime;
            }

            /// <summary>
            /// Clears the in-use list without destroying its objects; the auto-release path only
            /// reaches here when that list is empty.
            /// </summary>
            public void OnRelease()
            {
                m_usingObjects.Clear();
                foreach (var item in m_freeObjects)
                {
                    Object.Destroy(item);
                }
                m_freeObjects.Clear();
                if (Type == PoolType.AssetPool)
                {
                    // Only asset pools unload, because prefab pools do not own a loaded asset.
                    GameEntry.Resource.UnloadAsset(Prefab);
                }
                Prefab = null;
                Object.Destroy(gameObject);
            }
        }

        /// <summary>
        /// Marker added to each handed-out object so ReleaseObject can find its owning pool.
        /// </summary>
        private class PooledObject : MonoBehaviour
        {
            public GameObjectPool pool;
        }
    }
}
