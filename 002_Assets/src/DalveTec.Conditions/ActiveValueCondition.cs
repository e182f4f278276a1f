/*
 * Met when TaskData.CheckActiveValueByNum accepts Param1 read as an int. A non-numeric Param1
 * makes int.Parse throw. TaskData is fetched once, at init.
 */
using GarviRio;
using DalveTec.Data;

namespace DalveTec.Conditions
{
    public class ActiveValueCondition : Condition
    {

        private TaskData m_taskData;


        protected override void OnInit()
        {
            base.OnInit();
            this.m_taskData = GameEntry.Data.GetData<TaskData>();
        }
        protected override bool OnReachCondition()
        {
            return m_taskData.CheckActiveValueByNum(int.Parse(base.ConditionInfo.Param1));
        }
        protected override void OnReset()
        {
            base.OnReset();

        }
    }
}
