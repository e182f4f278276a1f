/*
 * Met when LevelData reports the chapter whose id is Param1 as finished. Param1 must be an integer
 * string, or int.Parse throws.
 */
using GarviRio;
using DalveTec.Data;

namespace DalveTec.Conditions
{
    public class ChapterFinishCondition : Condition
    {
        private LevelData m_levelData;


        protected override void OnInit()
        {
            base.OnInit();
            this.m_levelData = GameEntry.Data.GetData<LevelData>();
        }
        protected override bool OnReachCondition()
        {
            return m_levelData.GetChapterFinishById(int.Parse(base.ConditionInfo.Param1));
        }
        protected override void OnReset()
        {
            base.OnReset();
        }
    }
}
