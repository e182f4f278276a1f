/*
 * Always reports the condition as met and subscribes to no events. It never blocks its group and
 * never starts a check itself; OnInit only fetches RoleData.
 */
using GameFramework;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using DalveTec.Data;
using DalveTec.Events;

namespace DalveTec.Conditions
{
    public class PersonalFlieCondition : Condition
    {
        private RoleData roleProgfile;
        public PersonalFlieCondition() : base()
        {

        }

        protected override void OnInit()
        {
            base.OnInit();
            roleProgfile = GameEntry.Data.GetData<RoleData>();
        }

        protected override bool OnReachCondition()
        {
            return true;
        }

        protected override void OnReset()
        {
            base.OnReset();
        }
    }
}
