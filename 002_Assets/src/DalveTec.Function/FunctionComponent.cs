/*
 * Registers an unlock condition for each function type that is still locked and has an unlock
 * config. When a condition completes, its callback marks the type unlocked in the saved function
 * data, adds it to NewUnlockedFunctions, saves the custom data and fires an unlock event. UI code
 * can then ask whether a type is newly unlocked and remove it from the list once shown, and Clean
 * empties the list.
 */
using GarviRio;
using System.Collections.Generic;
using UnityEngine;

namespace DalveTec.Function
{
    using Config;
    using Events;
    using DalveTec.Conditions;
    using DalveTec.CustomData;

    /// <summary>
    /// 功能组件
    /// </summary>
    /// <remarks>
    /// 处理玩家各个功能的解锁
    /// <br>使用功能条件来判断，满足条件解锁</br>
    /// </remarks>
    public class FunctionComponent : UnityGameFramework.Runtime.GameFrameworkComponent
    {
        /// <summary>
        /// Only types unlocked by callbacks since the last Clean go in here; types already unlocked
        /// in saved data when Init ran are never added.
        /// </summary>
        public List<FunctionUnlockConfig_Type> NewUnlockedFunctions { get; } = new List<FunctionUnlockConfig_Type>();

        public void Init()
        {
            FunctionData functionData = GameEntry.CustomData.GetCustomData<FunctionData>();

            var types = System.Enum.GetValues(typeof(FunctionUnlockConfig_Type));
            foreach (FunctionUnlockConfig_Type type in types)
            {
                FunctionUnlockConfig_Type curType = type;

                // Types already recorded as unlocked get no condition, so their callback can never
                // fire again and re-add them.
                if (functionData.IsUnlock(curType))
                    continue;

                var functionUnlock = FunctionUnlockConfig.FindConfigBytype(curType);

                //无配置则跳过
                if (functionUnlock == null)
                    continue;

                // Only the config's single unlock condition is used, wrapped in a one-element list
                // because RegisterEvent takes a list.
                List<ConditionInfo> listInfo = new List<ConditionInfo>
                {
                    new ConditionInfo(functionUnlock.unlock.type,functionUnlock.unlock.param1,functionUnlock.unlock.param2)
                };

                Debug.Log($"注册功能解锁: `{(int)functionUnlock.type}`".RichColor("green"));

                //条件全部完成才可执行
                GameEntry.Condition.RegisterEvent(listInfo, () =>
                {                    
                    Debug.Log($"功能解锁: `{(int)functionUnlock.type}`".RichColor("yellow"));

                    // The type is added to the saved data before Save runs, so the save includes
                    // it, and the event fires only after saving.
                    functionData.UnlockedFunctions.Add(functionUnlock.type);
                    
                    NewUnlockedFunctions.Add(functionUnlock.type);

                    GameEntry.CustomData.Save();

                    //解锁后向界面发送消息
                    GameEntry.Event.Fire(UnlockFunctionEvenArgs.EventId, new UnlockFunctionEvenArgs(functionUnlock.type));

                }, null, true);
            }
        }

        public bool IsNewUnlock(FunctionUnlockConfig_Type funcType)
        {
            return NewUnlockedFunctions.Contains(funcType);
        }

        public void RemoveNewUnlock(FunctionUnlockConfig_Type funcType)
        {
            NewUnlockedFunctions.Remove(funcType);
        }

        internal void Clean()
        {
            NewUnlockedFunctions.Clear();
        }

    }
    
}
