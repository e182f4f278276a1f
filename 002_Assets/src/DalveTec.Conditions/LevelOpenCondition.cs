/*
 * Met as soon as LevelData holds a record for the level id in Param1. It is re-checked whenever a
 * level update event arrives.
 */
using GameFramework;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using DalveTec.Data;
using DalveTec.Events;

namespace DalveTec.Conditions
{
    public class LevelOpenCondition : Condition
    {
        private LevelData m_levelProfile;
        public LevelOpenCondition() : base()
        {

        }

        protected override void OnInit()
        {
            base.OnInit();
            m_levelProfile = GameEntry.Data.GetData<LevelData>();
            GameEntry.Event.Subscribe(UpdateLevelEventArgs.EventId, OnUpdateLevelCallBack);
        }

        protected override bool OnReachCondition()
        {
            // Only the presence of a record matters here; its stars and other state are not read.
            // A non-numeric Param1 makes int.Parse throw.
            var level = m_levelProfile.FindLevel(int.Parse(ConditionInfo.Param1));
            if (level != null)
            {
                return true;
            }
            return base.OnReachCondition();
        }

        protected override void OnReset()
        {
            base.OnReset();
            GameEntry.Event.Unsubscribe(UpdateLevelEventArgs.EventId, OnUpdateLevelCallBack);
            // With the reference cleared, testing after reset fails until OnInit runs again.
            m_levelProfile = null;
        }

        void OnUpdateLevelCallBack(object sender, GameEventArgs e)
        {
            ConditionGroup.CheckCondition();
        }
    }
}
