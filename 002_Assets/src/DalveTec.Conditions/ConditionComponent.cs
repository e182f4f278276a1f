/*
 * Builds condition groups from ConditionInfo lists and keeps the registered groups until they
 * fire. Each info's Type is mapped through ConditionListConfig to a class name in this namespace,
 * created by reflection and added to a group. RegisterEvent wires the group to call the caller's
 * action and then unregister itself once every condition holds. IsConditionFinish builds a
 * throwaway group only to test the conditions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalveTec.Conditions
{
    /// <summary>
    /// 条件管理组件(客户端)
    /// </summary>
    public class ConditionComponent : GameFrameworkComponent
    {
        private List<ConditionGroup> m_list = new List<ConditionGroup>();


        #region 事件注册,若想添加新的触发条件,参照Condition**.cs,并在这里添加类型判断


        /// <summary>
        /// Returns null for a null list, and an unknown condition type runs the action at once and
        /// returns null. An empty list gives a group with no conditions, which counts as met, so
        /// the action fires on the first check. With isExecute false, the caller must call
        /// CheckCondition on the returned group.
        /// </summary>
        public ConditionGroup RegisterEvent(List<ConditionInfo> conditionInfos, Action action, object userData = null, bool isExecute = true)
        {
            if (conditionInfos == null)
                return null;

            ConditionGroup conditionGroup = new ConditionGroup();

            //生成条件
            for (int i = 0; i < conditionInfos.Count; i++)
            {
                Config.ConditionListConfig.Record conditionConfig = Config.ConditionListConfig.FindConfigBytype((Config.ConditionListConfig_Type)conditionInfos[i].Type);
                if (conditionConfig == null)
                {
                    action();
                    return default;
                }
                // The config's type name must match a Condition subclass in DalveTec.Conditions
                // within this assembly.
                Type obj = Type.GetType($"DalveTec.Conditions.{conditionConfig.type}");
                string conditionName = obj.FullName;
                object conditionObj = obj.Assembly.CreateInstance(conditionName);
                if (conditionObj == null)
                {
                    Debug.LogError("obj==null,type name is" + conditionName);
                    return default;
                }
                Condition ce = (Condition)conditionObj;
                conditionGroup.AddConition(ce, conditionInfos[i]);
            }

            //条件达成回调
            conditionGroup.OnConditionCallback += action;
            //条件重置回调
            conditionGroup.OnConditionResetCallBack += LogoutEventCallBack;

            // The group stays in the list until CheckCondition succeeds and the reset callback
            // removes it.
            m_list.Add(conditionGroup);

            //是否立即检查条件
            if (isExecute)
            {
                conditionGroup.CheckCondition();
            }

            return conditionGroup;
        }

        /// <summary>
        /// Runs after the action: it resets every condition, drops the group's handlers and removes
        /// the group. Being public, it can also cancel a pending group; null is ignored.
        /// </summary>
        public void LogoutEventCallBack(ConditionGroup conditionGroup)
        {
            if (conditionGroup == null)
                return;
            conditionGroup.OnReset();
            m_list.Remove(conditionGroup);
        }

        public bool IsConditionFinish(List<ConditionInfo> conditionInfos)
        {

            // No callbacks are attached and the group is not stored, so checking only returns the
            // result.
            ConditionGroup conditionGroup = new ConditionGroup();

            //生成条件
            for (int i = 0; i < conditionInfos.Count; i++)
            {
                Config.ConditionListConfig.Record conditionConfig = Config.ConditionListConfig.FindConfigBytype((Config.ConditionListConfig_Type)conditionInfos[i].Type);
                if (conditionConfig == null)
                {
                    // Here an unknown condition type counts as not finished, whereas RegisterEvent
                    // runs the action.
                    return false;
                }
                Type obj = Type.GetType($"DalveTec.Conditions.{conditionConfig.type}");
                string conditionName = obj.FullName;
                object conditionObj = obj.Assembly.CreateInstance(conditionName);
                if (conditionObj == null)
                {
                    Debug.LogError("obj==null,type name is" + conditionName);
                    return default;
                }
                Condition ce = (Condition)conditionObj;
                conditionGroup.AddConition(ce, conditionInfos[i]);
            }

            return conditionGroup.CheckCondition();
        }
        #endregion



    }
}
