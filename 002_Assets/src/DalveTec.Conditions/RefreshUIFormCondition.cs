/*
 * This condition is met whenever it is tested. Its effect is to make the group re-check when the
 * home UI refresh event fires.
 */
using GameFramework;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using DalveTec.Events;

namespace DalveTec.Conditions
{
    public class RefreshUIFormCondition : Condition
    {
        public RefreshUIFormCondition() : base()
        {

        }

        protected override void OnInit()
        {
            base.OnInit();
            GameEntry.Event.Subscribe(UIHomeRefreshEventArgs.EventId, OnTriggerCallBack);
        }

        protected override bool OnReachCondition()
        {
            // No state is read, so the outcome depends only on when the group checks.
            return true;
        }

        protected override void OnReset()
        {
            base.OnReset();
            GameEntry.Event.Unsubscribe(UIHomeRefreshEventArgs.EventId, OnTriggerCallBack);
        }

        void OnTriggerCallBack(object sender, GameEventArgs e)
        {
            ConditionGroup.CheckCondition();
        }
    }
}
