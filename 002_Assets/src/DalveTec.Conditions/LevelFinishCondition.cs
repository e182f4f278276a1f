/*
 * Met when the level named in Param1 has been finished with at least one star. It is re-checked on
 * each level-finish event.
 */
using GameFramework;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using DalveTec.Data;
using DalveTec.Events;

namespace DalveTec.Conditions
{
    public class LevelFinishCondition : Condition
    {
        private LevelData levelProfile;
        public LevelFinishCondition() : base()
        {
        }

        protected override void OnInit()
        {
            base.OnInit();
            levelProfile = GameEntry.Data.GetData<LevelData>();
            GameEntry.Event.Subscribe(LevelFinishEventArgs.EventID, OnUpdateLevelCallBack);
        }

        protected override bool OnReachCondition()
        {
            var id = int.Parse(ConditionInfo.Param1);
            

            // An id of 0 counts as met without consulting LevelData.
            if (id == 0)
            {
                return true;
            }
            else
            {
                var level = levelProfile.FindLevel(id);
                if (level != null)
                {
                    // The finish test is historyStar above zero, so a level record with 0 stars
                    // does not pass.
                    return level.historyStar > 0;
                }
                // An unknown level id falls back to the base class's answer.
                return base.OnReachCondition();
            }
        }

        protected override void OnReset()
        {
            base.OnReset();
            GameEntry.Event.Unsubscribe(LevelFinishEventArgs.EventID, OnUpdateLevelCallBack);
        }

        void OnUpdateLevelCallBack(object sender, GameEventArgs e)
        {
            LevelFinishEventArgs args = e as LevelFinishEventArgs;
            ConditionGroup.CheckCondition();
        }
    }
}
