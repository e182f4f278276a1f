/*
 * Latches true once a story-finished event carries story data whose id matches Param1, and stays
 * true until reset. Every such event also asks the group to re-check.
 */
using GameFramework;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using DalveTec.Events;
using static DalveTec.UI.UIPlot;

namespace DalveTec.Conditions
{
    public class StoryLevelFinishCondition : Condition
    {
        private bool m_isFinish;
        public StoryLevelFinishCondition() : base()
        {

        }

        protected override void OnInit()
        {
            base.OnInit();
            GameEntry.Event.Subscribe(OnStoryFinishedEventArgs.EventID, OnTriggerCallBack);
        }

        protected override bool OnReachCondition()
        {
            return m_isFinish;
        }

        protected override void OnReset()
        {
            base.OnReset();
            GameEntry.Event.Unsubscribe(OnStoryFinishedEventArgs.EventID, OnTriggerCallBack);
            m_isFinish = false;
        }

        void OnTriggerCallBack(object sender, GameEventArgs e)
        {
            OnStoryFinishedEventArgs args = e as OnStoryFinishedEventArgs;
            // The event's parameterData must be a StoryData; otherwise the cast gives null and
            // reading id throws.
            StoryData  storyData = args.parameterData as StoryData;
            // The ids are compared as text, so Param1 "12" matches id 12 but "012" never does.
            if (storyData.id.ToString() == ConditionInfo.Param1)
            {
                m_isFinish = true;
            }
            ConditionGroup.CheckCondition();
        
        }
    }
}
