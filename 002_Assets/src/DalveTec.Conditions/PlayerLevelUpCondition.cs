/*
 * Met when the player's level reaches the threshold in Param1. It is re-tested on every level-up
 * event.
 */
using GameFramework;
using GameFramework.Event;
using GarviRio;
using DalveTec.Data;
using UnityEngine;
using DalveTec.Events;

namespace DalveTec.Conditions
{
    public class PlayerLevelUpCondition : Condition
    {
        private UserData m_userProfile;
        public PlayerLevelUpCondition() : base()
        {
        }

        protected override void OnInit()
        {
            base.OnInit();
            GameEntry.Event.Subscribe(PlayerLevelUpEventArgs.EventID, OnPlayerLvelUpCallBack);
            m_userProfile = GameEntry.Data.GetData<UserData>();
        }

        protected override bool OnReachCondition()
        {
            // For example, with Param1 "8", a level of 8 or 10 passes, while 7 falls through to
            // the base answer. A non-numeric Param1 makes int.Parse throw.
            if(m_userProfile.level >= int.Parse(ConditionInfo.Param1))
            {
                return true;
            }
            return base.OnReachCondition();
        }

        protected override void OnReset()
        {
            base.OnReset();
            GameEntry.Event.Unsubscribe(PlayerLevelUpEventArgs.EventID, OnPlayerLvelUpCallBack);
            // The profile reference is dropped on reset, so OnInit must run again before testing.
            m_userProfile = null;
        }

        void OnPlayerLvelUpCallBack(object sender, GameEventArgs e)
        {
            ConditionGroup.CheckCondition();
        }
    }
}
