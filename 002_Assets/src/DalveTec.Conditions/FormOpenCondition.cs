/*
 * Tracks whether a named UI form is open or closed. It listens for form open and close events and,
 * on each one, asks ConditionGroup to re-check. The test resolves the form type by name every time
 * it runs.
 */
using GameFramework;
using GameFramework.Event;
using System.Reflection;
using GarviRio;
using UnityEngine;
using DalveTec.UI;

namespace DalveTec.Conditions
{
    public class FormOpenCondition : Condition
    {
        public FormOpenCondition() : base()
        {

        }

        protected override void OnInit()
        {
            base.OnInit();
            GameEntry.Event.Subscribe(UGuiForm.OpenUIFormEventArgs.EventId,OnTriggerCallBack);
            GameEntry.Event.Subscribe(UGuiForm.CloseUIFormEventArgs.EventId,OnTriggerCallBack);
        }

        protected override bool OnReachCondition()
        {
            // Param1 is the class name without its namespace. For Param1 "UILive", the lookup is
            // DalveTec.UI.UILive inside the Assembly-CSharp assembly; a misspelt name gives a null
            // type.
            string str = "DalveTec.UI." + ConditionInfo.Param1;
            System.Type type = System.Reflection.Assembly.Load("Assembly-CSharp").GetType(str);
            if (type == null)
            {
                Debug.LogError("类型找不到" + ConditionInfo.Param1);
                return false;
            }

            // A Param2 of 1 waits for the form to be open, and any other value waits for it to be
            // closed.
            if (ConditionInfo.Param2 == 1)
            {             
                //打开
                if (GameEntry.UI.IsUIOpened(type))
                {
                    return true;
                }
            }
            else
            {
                //关闭
                if (!GameEntry.UI.IsUIOpened(type))
                {
                    return true;
                }
            }
            return base.OnReachCondition();
        }

        protected override void OnReset()
        {
            base.OnReset();
            // Unsubscribing the same handlers stops a reset condition from triggering further
            // checks.
            GameEntry.Event.Unsubscribe(UGuiForm.OpenUIFormEventArgs.EventId,OnTriggerCallBack);
            GameEntry.Event.Unsubscribe(UGuiForm.CloseUIFormEventArgs.EventId,OnTriggerCallBack);
        }
        
        void OnTriggerCallBack(object sender, GameEventArgs e)
        {
            ConditionGroup.CheckCondition();
        }
    }
}
