/*
 * Latches true after a reward event with TaskId 1 and TimeId 0, and stays true until OnReset
 * clears the flag.
 */
using GameFramework;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using DalveTec.Events;

namespace DalveTec.Conditions
{
    public class ObtainTimeTaskRewadsCondition : Condition
    {
        private bool m_isObtainReward;
        public ObtainTimeTaskRewadsCondition() : base()
        {

        }

        protected override void OnInit()
        {
            base.OnInit();
            GameEntry.Event.Subscribe(ObtainTimeTaskRewadsEventArgs.EventId, OnTriggerCallBack);
        }

        protected override bool OnReachCondition()
        {
            return m_isObtainReward;
        }

        protected override void OnReset()
        {
            base.OnReset();
            GameEntry.Event.Unsubscribe(ObtainTimeTaskRewadsEventArgs.EventId, OnTriggerCallBack);
            // Clearing the flag lets the condition be reused from a clean state.
            m_isObtainReward = false;
        }

        void OnTriggerCallBack(object sender, GameEventArgs e)
        {
            ObtainTimeTaskRewadsEventArgs args = e as ObtainTimeTaskRewadsEventArgs;
            // For example, TaskId 1 with TimeId 2 leaves the flag unchanged, yet the group is
            // still asked to re-check below.
            if(args.TaskId == 1 && args.TimeId == 0)
            {
                m_isObtainReward = true;
            }
            ConditionGroup.CheckCondition();
        
        }
    }
}
