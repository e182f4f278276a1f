/*
 * Keeps one instance of each concrete BaseCustomData type found in this assembly, keyed by exact
 * type, and moves them to and from the server as JSON. Awake builds the instances. SyncData
 * replaces them with server content, but only on its first call after start or after ClearAllData.
 * Save sends every instance each time, and ClearAllData empties each one in place and re-arms
 * SyncData. After a sync, fetch instances again through GetCustomData, because SyncData swaps in
 * new objects.
 */
using System;
using System.Collections.Generic;
using GarviRio;
using Config;
using GameFramework.Event;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using GameFramework;
using UnityGameFramework.Runtime;

namespace DalveTec.CustomData
{
    public class CustomDataComponent : GameFrameworkComponent
    {
        private Dictionary<Type, BaseCustomData> m_customDatas=new Dictionary<Type, BaseCustomData>();
        //对象是否已和服务器数据同步
        private bool m_synced = false;

        protected override void Awake()
        {
            base.Awake();
            //注册数据类
            List<Type> dataTypes = new List<Type>();
            dataTypes.AddRangeNonAlloc(System.Reflection.Assembly.GetExecutingAssembly().GetTypes());
            // Returning true removes a type, so only non-abstract subclasses of BaseCustomData
            // remain.
            dataTypes.RemoveAll((type) =>
            {
                if (type.IsSubclassOf(typeof(BaseCustomData)))
                {
                    if (type.IsAbstract)
                        return true;

                    // GetConstructor with EmptyTypes finds only a public parameterless
                    // constructor, which Activator.CreateInstance below needs; a type without one
                    // is skipped with a warning.
                    if (type.GetConstructor(Type.EmptyTypes) == null)
                    {
                        Debug.LogWarning($"{type.FullName} 必须有默认构造函数才能正常使用");
                        return true;
                    }

                    return false;
                }
                return true;
            });
            for (int i = 0; i < dataTypes.Count; i++)
            {
                Type type = dataTypes[i];
                BaseCustomData customData = Activator.CreateInstance(type) as BaseCustomData;
                m_customDatas.Add(type, customData);
            }
        }

        /// <summary>
        /// 通过一次便利的方式获取自定义数据
        /// </summary>
        public T GetCustomData<T>() where T : BaseCustomData
        {
            // Gives null when T was not registered; the lookup is by exact type, so asking for a
            // base class also gives null.
            return GetCustomData(typeof(T)) as T;
        }

        /// <summary>
        /// 通过一次便利的方式获取自定义数据
        /// </summary>
        public BaseCustomData GetCustomData(Type type)
        {
            BaseCustomData data;
            // TryGetValue leaves data null for an unregistered type, and a null type throws
            // ArgumentNullException.
            m_customDatas.TryGetValue(type, out data);
            return data;
        }

        //如果已经和服务器数据同步，除非客户端清空，否则只能读取客户端的数据
        internal void SyncData(List<CustomInfo> customData)
        {
            if (m_synced)
            {
                return;
            }
            // Set before the loop, so an empty list, or one whose entries all fail, still counts
            // as synced.
            m_synced = true;

            for (int i = 0; i < customData.Count; i++)
            {
                //获取类型内容
                var customInfo = customData[i];
                // hashKey is the FullName written by Save; without assembly qualification,
                // Type.GetType resolves it only from the calling assembly or mscorlib, which holds
                // for types found in this assembly.
                var type = System.Type.GetType(customInfo.hashKey);
                if (type == null)
                {
                    Debug.LogError("找不到自定义数据类型:" + customInfo.hashKey);
                    continue;
                }
                // The as cast gives null when the content does not produce a BaseCustomData, and
                // such an entry is skipped.
                var newCustomData = JsonConvert.DeserializeObject(customInfo.content, type) as BaseCustomData;
                if (newCustomData == null)//类型不对
                {
                    continue;
                }
                // Types not registered in Awake are ignored, even when they resolve and
                // deserialize.
                if (!m_customDatas.ContainsKey(type))
                {
                    continue;
                }
                // The server object replaces the Awake instance, so references taken from
                // GetCustomData before syncing no longer see the stored data.
                m_customDatas[type] = newCustomData;
            }
        }
        //保存数据
        public void Save()
        {
            DalveTec.User.SyncCustomRequest request = new DalveTec.User.SyncCustomRequest();
            request.data = new List<CustomInfo>();
            foreach (var pair in m_customDatas)
            {
                // Each entry pairs the type's FullName, which SyncData resolves back, with the
                // instance's JSON; every registered type is sent, whether or not it changed.
                CustomInfo customInfo = new CustomInfo()
                {
                    hashKey = pair.Key.FullName,
                    content = JsonConvert.SerializeObject(pair.Value),
                };
                request.data.Add(customInfo);
            }
            // The whole set goes out as one SyncCustomRequest through GameEntry.Net.
            GarviRio.GameEntry.Net.Send(request);
        }

        //清空自定义数据
        public void ClearAllData()
        {
            // Re-arms SyncData so the next server data is applied; the instances stay the same
            // objects and only their ClearData runs.
            m_synced = false;
            foreach (var data in m_customDatas.Values)
            {
                data.ClearData();
            }
        }
    }
}
