/*
 * Combines conditions with AND. CheckCondition evaluates every condition and, only when all are
 * met, raises OnConditionCallback and then OnConditionResetCallBack. The reset callback set by
 * ConditionComponent calls OnReset, which clears the conditions and both events, so a registered
 * group fires its action only once.
 */
using System;
using System.Collections.Generic;

namespace DalveTec.Conditions
{
    /// <summary>
    /// 条件组
    /// </summary>
    public class ConditionGroup
    {
        private List<Condition> m_conditions = new List<Condition>();

        public event Action<ConditionGroup> OnConditionResetCallBack;

        public event Action OnConditionCallback;

        public ConditionGroup()
        {
        }

        public void AddConition(Condition condition, ConditionInfo conditionInfo)
        {
            // Null conditions are skipped. Init runs before the add so the condition already knows
            // its group and info.
            if (condition != null)
            {
                condition.Init(this, conditionInfo);
                this.m_conditions.Add(condition);
            }
        }

        public bool CheckCondition()
        {
            bool flag = true;
            // Every condition is evaluated, even after one has failed.
            for (int i = 0; i < this.m_conditions.Count; i++)
            {
                if (!this.m_conditions[i].ReachCondition())
                {
                    flag = false;
                }
            }
            // The action runs before the reset callback, which clears the handlers.
            if (flag)
            {
                if (this.OnConditionCallback != null)
                {
                    this.OnConditionCallback();
                }
                if (this.OnConditionResetCallBack != null)
                {
                    this.OnConditionResetCallBack(this);
                }
            }
            return flag;
        }

        internal void OnReset()
        {
            for (int i = 0; i < this.m_conditions.Count; i++)
            {
                this.m_conditions[i].Reset();
            }
            this.m_conditions.Clear();
            this.OnConditionCallback = null;
            this.OnConditionResetCallBack = null;
        }
    }
}
