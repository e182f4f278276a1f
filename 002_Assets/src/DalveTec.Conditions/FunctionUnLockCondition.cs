/*
 * Met once FunctionData reports the function whose id is in Param1 as unlocked. Each unlock event
 * prompts ConditionGroup to re-check.
 */
using GameFramework;
using GameFramework.Data;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using DalveTec.Events;
using DalveTec.CustomData;

namespace DalveTec.Conditions
{
    public class FunctionUnLockCondition : Condition
    {
        private FunctionData m_functionData;
        public FunctionUnLockCondition() : base()
        {

        }

        protected override void OnInit()
        {
            base.OnInit();
            GameEntry.Event.Subscribe(UnlockFunctionEvenArgs.EventId, OnUnlockFunctionCallBack);
            m_functionData = GameEntry.CustomData.GetCustomData<FunctionData>();
        }

        protected override bool OnReachCondition()
        {
            // Param1 must hold a decimal integer or int.Parse throws. The value is cast to
            // FunctionUnlockConfig_Type without a range check.
            int functionId =  int.Parse(ConditionInfo.Param1);
            return m_functionData.IsUnlock((Config.FunctionUnlockConfig_Type)functionId);
        }

        protected override void OnReset()
        {
            base.OnReset();
            GameEntry.Event.Unsubscribe(UnlockFunctionEvenArgs.EventId, OnUnlockFunctionCallBack);
            // After reset the data reference is gone, so OnInit must run again before the
            // condition is tested.
            m_functionData = null;
        }

        void OnUnlockFunctionCallBack(object sender, GameEventArgs e)
        {
            ConditionGroup.CheckCondition();
        }
    }
}
