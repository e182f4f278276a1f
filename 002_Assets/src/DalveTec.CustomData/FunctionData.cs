/*
 * Records the unlocked function types in a list, which ClearData empties in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Config;

namespace DalveTec.CustomData
{
    /// <summary>
    /// 记录某个functionid功能是否已解锁
    /// </summary>
    public class FunctionData : BaseCustomData
    {
        public List<FunctionUnlockConfig_Type> UnlockedFunctions { get; } = new List<FunctionUnlockConfig_Type>();

        // 判断某个功能是否已经解锁
        public bool IsUnlock(FunctionUnlockConfig_Type funcType)
        {
            // Contains is a linear scan, and nothing in this class stops the same type from being
            // added twice.
            return UnlockedFunctions.Contains(funcType);
        }

        public override void ClearData()
        {
            UnlockedFunctions.Clear();
        }
    }
}
