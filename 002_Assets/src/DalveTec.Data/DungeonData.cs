/*
 * Caches dungeon level progress by level id. SyncDungeonData merges incoming lists into the cache.
 * UpdataDungeonDataById and UpdateDungeonHistroy adjust single entries, and the getters answer
 * lookups such as whether a role still has a first-clear reward waiting.
 */
using System.Collections.Generic;
using GarviRio;
using DalveTec.Events;

namespace DalveTec.Data
{
    public class DungeonData : BaseData
    {
        private Dictionary<int, LevelInfo> m_levelInfoDic;
        public Dictionary<int, Config.DungeonConfig.Record> CurrentChapterConfig { get; private set; }
        public Dictionary<int, Config.LevelConfig.Record> CurrentDungeonConfig { get; private set; }
        public int NewestLevelID { get; private set; }

        public Dictionary<int, LevelInfo> CurrentDungeonInfo { get; private set; }

        public DungeonData()
        {
            m_levelInfoDic = new Dictionary<int, LevelInfo>();
        }

        public override void Clear()
        {
            m_levelInfoDic.Clear();
        }

        internal void SyncDungeonData(List<LevelInfo> _list)
        {
            for (int i = 0; _list != null && i < _list.Count; i++)
            {
                var info = _list[i];
                if (info == null)
                {
                    continue;
                }
                // Ends as the id of the last non-null entry in list order, not the highest id.
                NewestLevelID = info.id;

                LevelInfo levelInfo;
                m_levelInfoDic.TryGetValue(info.id, out levelInfo);
                // A known level keeps its existing object and has the five fields copied in, so
                // references handed out earlier stay current; an unknown level stores the incoming
                // object itself.
                if (levelInfo != null)
                {
                    levelInfo.historyStar = info.historyStar;
                    levelInfo.historyStore = info.historyStore;
                    levelInfo.privilege = info.privilege;
                    levelInfo.challengeTimeLeft = info.challengeTimeLeft;
                    levelInfo.firstRewardState = info.firstRewardState;
                }

                var newInfo = levelInfo == null ? info : levelInfo;
                m_levelInfoDic[info.id] = newInfo;
            }
        }

        internal void UpdataDungeonDataById(int levelId,int count)
        {
            LevelInfo info;
            m_levelInfoDic.TryGetValue(levelId, out info);
            if (info == null)
            {
                return;
            }

            // count is added, so a negative value lowers the remaining attempts; unknown ids fire
            // no event.
            info.challengeTimeLeft += count;
            GameEntry.Event.Fire(UpdateDungeonEventArgs.EventId, new UpdateDungeonEventArgs(info));
        }

        public LevelInfo GetDungeonLevel(int _dungeonLevelId)
        {
            LevelInfo _info = null;
            if (m_levelInfoDic.ContainsKey(_dungeonLevelId))
                _info = m_levelInfoDic[_dungeonLevelId];

            return _info;
        }

        /// <summary>
        /// True when any cached level is live in LevelConfig, has its first reward waiting, and
        /// belongs to a chapter whose DungeonConfig role equals roleId; levels or chapters missing
        /// from config are skipped.
        /// </summary>
        public bool HasDungeonFristAward(int roleId)
        {
            foreach (var levelId in m_levelInfoDic)
            {
                var levelcongfig = Config.LevelConfig.FindConfigByid(levelId.Key);
                var chapterid = levelcongfig != null ? Config.DungeonConfig.FindConfigByid(levelcongfig.chapter) : null;
                if (levelcongfig != null && levelcongfig.is_live && levelId.Value.firstRewardState == RewardState.waitReceived && chapterid != null && chapterid.role == roleId)
                {
                    return true;
                }
            }
            return false;
        }

        public void UpdateDungeonHistroy(DalveTec.Dungeon.ResultResponse resp)
        {
            //更新本地记录
            LevelInfo level = GetDungeonLevel(resp.request.id);
            if (level == null)
            {
                UnityEngine.Debug.LogWarning(string.Format("更新副本关卡失败,找不到关卡,id:{0}", resp.request.id));
                return;
            }
            // Unlike LevelData.UpdateLevelHistroy, stars and viewer score are overwritten here
            // rather than kept at their best, and the first reward is marked as waiting.
            level.historyStar = resp.request.finalStar;
            level.historyStore = resp.request.finalViewer;
            level.firstRewardState = RewardState.waitReceived;
        }
    }
}
