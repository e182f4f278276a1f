/*
 * Met when the UILive form is open and reports that its live has ended. Each live card play end
 * event triggers a re-check.
 */
using GameFramework;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using DalveTec;
using DalveTec.Events;
using DalveTec.UI;

namespace DalveTec.Conditions
{
    public class LiveEndCondition : Condition
    {
        public LiveEndCondition() : base()
        {

        }

        protected override void OnInit()
        {
            base.OnInit();
            GameEntry.Event.Subscribe(LiveCardPlayEndEventArgs.EventID, OnLiveCardPlayEndCallBack);
        }

        protected override bool OnReachCondition()
        {
            // The open check runs first and && short-circuits, so GetUIForm is only called while
            // UILive is open.
            if (GameEntry.UI.IsUIOpened<UILive>() && GameEntry.UI.GetUIForm<UILive>().LiveEnd())
            {
                return true;
            }            

            // A closed form or an unfinished live falls back to the base answer.
            return base.OnReachCondition();
        }

        protected override void OnReset()
        {
            base.OnReset();
            GameEntry.Event.Unsubscribe(LiveCardPlayEndEventArgs.EventID, OnLiveCardPlayEndCallBack);
        }

        void OnLiveCardPlayEndCallBack(object sender, GameEventArgs e)
        {
            ConditionGroup.CheckCondition();
        }
    }
}
