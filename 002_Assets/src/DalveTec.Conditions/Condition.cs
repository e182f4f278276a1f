/*
 * Base for one condition in a ConditionGroup. Init stores the group and the config info, then
 * calls OnInit; ReachCondition and Reset forward to overridable hooks.
 */
namespace DalveTec.Conditions
{
    public abstract class Condition
    {

        internal virtual ConditionGroup ConditionGroup { get; private set; }

        internal virtual ConditionInfo ConditionInfo { get; private set; }
        public void Init(ConditionGroup conditionGroup, ConditionInfo conditionInfo)
        {
            this.ConditionGroup = conditionGroup;
            this.ConditionInfo = conditionInfo;
            OnInit();
        }

        protected virtual void OnInit()
        {
        }

        /// <summary>
        /// 是否达成条件
        /// </summary>
        public bool ReachCondition()
        {
            return OnReachCondition();
        }

        /// <summary>
        /// A subclass that does not override this is never met, so its group never fires.
        /// </summary>
        protected virtual bool OnReachCondition()
        {
            return false;
        }
        /// <summary>
        /// 重置条件
        /// </summary>
        public void Reset()
        {
            OnReset();
        }
        protected virtual void OnReset()
        {
        }
    }
}
