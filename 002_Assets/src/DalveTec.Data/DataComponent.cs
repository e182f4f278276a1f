/*
 * Holds one shared data object per BaseData type. On Awake it reflects over the executing assembly
 * and creates an instance of every concrete BaseData subclass that has a public parameterless
 * constructor, keyed by its exact type. GetData hands out that single instance, and ClearAllData
 * calls Clear on every instance.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

namespace DalveTec.Data
{
    public class DataComponent : UnityGameFramework.Runtime.GameFrameworkComponent
    {
        Dictionary<Type, BaseData> m_customDatas = new Dictionary<Type, BaseData>();

        protected override void Awake()
        {
            base.Awake();
            var types = new List<Type>();
            types.AddRangeNonAlloc(Assembly.GetExecutingAssembly().GetTypes());
            types.RemoveAll(delegate(Type type)
            {
                if (type.IsSubclassOf(typeof(BaseData)))
                {
                    if (type.IsAbstract)
                    {
                        return true;
                    }
                    // An empty type array matches only a public parameterless constructor; types
                    // without one are logged and skipped, so GetData returns null for them.
                    if (type.GetConstructor(new Type[0]) == null)
                    {
                        Debug.LogError(string.Format("{0} 必须有默认构造函数才能正常使用", type.FullName));
                        return true;
                    }
                    return false;
                }
                return true;
            }
            );
            for (int i = 0; i < types.Count; i++)
            {
                var type = types[i];
                var instance = Activator.CreateInstance(type) as BaseData;
                m_customDatas.Add(type, instance);
            }
        }
        public T GetData<T>() where T : BaseData
        {
            return GetData(typeof(T)) as T;
        }

        public BaseData GetData(Type type)
        {
            BaseData data = null;
            // Lookup is by exact type, so asking for a base class returns null rather than a
            // subclass instance.
            m_customDatas.TryGetValue(type, out data);
            return data;
        }

        public void ClearAllData()
        {
            foreach (var data in m_customDatas.Values)
            {
                data.Clear();
            }
        }
    }
}
