/*
 * Caches story level progress and per-chapter star totals. SyncLevelData merges level lists,
 * refreshes each level's ChapterInfo through UpdataChapter, records the last synced level as the
 * newest one, and fires UpdateLevelEventArgs. The Init methods hold the chapter and level configs
 * for the current and history selections. The query methods combine LevelConfig chapter lists with
 * cached LevelInfo entries to count stars or check completion.
 */
using System.Collections.Generic;
using UnityEngine;
using GarviRio;
using Config;
using DalveTec.Events;

namespace DalveTec.Data
{
    public class LevelData : BaseData
    {
        Dictionary<int, LevelInfo> m_levels;
        public ChapterConfig.Record CurrentChapterConfig { get; private set; }
        public LevelConfig.Record CurrentLevelConfig { get; private set; }
        public LevelInfo CurrentLevelInfo { get; private set; }
        public int NewestLevelID { get; private set; }
        public ChapterConfig.Record NewChapterConfig { get; private set; }
        public LevelConfig.Record NewLevelConfig { get; private set; }
        public LevelInfo NewLevelInfo { get; private set; }

        public ChapterConfig.Record HistoryChapterConfig { get; private set; }
        public LevelConfig.Record HistoryLevelConfig { get; private set; }

        /// <summary>
        /// Per-chapter summaries built only from synced levels; a chapter with no synced level has
        /// no entry.
        /// </summary>
        Dictionary<int, ChapterInfo> m_chapters;

        public LevelData()
        {
            m_levels = new Dictionary<int, LevelInfo>();
            m_chapters = new Dictionary<int, ChapterInfo>();
        }

        public override void Clear()
        {
            m_levels.Clear();
            m_chapters.Clear();
        }

        internal void InitHistoryCurrentLevelConfig(ChapterConfig.Record historyChapter,
            LevelConfig.Record historyLevel)
        {
            HistoryChapterConfig = historyChapter;
            HistoryLevelConfig = historyLevel;
        }

        internal void InitCurrentLevelData(ChapterConfig.Record currentChapter,
            LevelConfig.Record currentLevel)
        {
            CurrentChapterConfig = currentChapter;
            CurrentLevelConfig = currentLevel;

            //得到可能为空
            CurrentLevelInfo = FindLevel(currentLevel.id);

            // Level id 0 gets a placeholder with historyStar -1 as CurrentLevelInfo; it is added
            // to m_levels only when id 0 is absent, so an existing entry stays the stored one.
            if (currentLevel.id == 0)
            {
                CurrentLevelInfo = new LevelInfo()
                {
                    id = currentLevel.id,
                    historyStar = -1,
                    historyStore = 0,

                };
                if (!m_levels.ContainsKey(currentLevel.id))
                {
                    m_levels.Add(CurrentLevelInfo.id, CurrentLevelInfo);
                }
            }
        }

        /// <summary>
        /// Resolves the previous level from config, then returns its cached progress, or null if
        /// that level was not synced.
        /// </summary>
        public LevelInfo FindPreviousLevel(int currLevelID)
        {
            return FindLevel(LevelConfig.FindPreviousLevel(currLevelID).id);
        }

        public LevelInfo FindChapterFirstLevel(int chapterID)
        {
            var record = LevelConfig.FindChapterFirstLevel(chapterID);
            if (record == null)
            {
                return null;
            }
            return FindLevel(record.id);
        }

        public LevelInfo FindChapterLastLevel(int chapterID)
        {
            var record = LevelConfig.FindChapterLastLevel(chapterID);
            if (record == null)
            {
                return null;
            }
            return FindLevel(record.id);
        }

        /// <summary>
        /// Recomputes the star total of the level's chapter from its cached levels; the first time
        /// a chapter is seen a ChapterInfo is created with ReceiveReward false, and later calls
        /// only refresh CurrentStar.
        /// </summary>
        public void UpdataChapter(LevelInfo levelInfo)
        {
            LevelConfig.Record obj = LevelConfig.FindConfigByid(levelInfo.id);
            if (obj == null)
            {
                Debug.Log("levelConfig找不到！！id=" + levelInfo.id);
                return;
            }
            ChapterInfo chapter;
            m_chapters.TryGetValue(obj.chapter, out chapter);
            if (chapter == null)
            {
                ChapterInfo newChapter = new ChapterInfo()
                {
                    Id = obj.chapter,
                    CurrentStar = GetChapterTotalStarCount(obj.chapter),
                    ReceiveReward = false
                };
                m_chapters.Add(newChapter.Id, newChapter);
            }
            else
            {
                chapter.CurrentStar = GetChapterTotalStarCount(chapter.Id);
            }
        }

        internal List<ChapterInfo> FindAllChapterInfos()
        {
            List<ChapterInfo> chapters = new List<ChapterInfo>();
            foreach (var item in m_chapters)
            {
                chapters.Add(item.Value);
            }
            return chapters;
        }

        /// <summary>
        /// True when any live level was cleared with 1 or 2 stars; a historyStar of 0 or -1 does
        /// not count.
        /// </summary>
        public bool IsExistNoMeetThreeStar()
        {
            foreach (var levelInfo in m_levels.Values)
            {
                var config = LevelConfig.FindConfigByid(levelInfo.id);
                if (config.is_live && levelInfo.historyStar > 0 && levelInfo.historyStar < 3)
                {
                    return true;
                }
            }
            return false;
        }

        public ChapterInfo FindChapterInfoById(int id)
        {
            ChapterInfo chapterInfo;

            m_chapters.TryGetValue(id, out chapterInfo);

            return chapterInfo;
        }

        /// <summary>
        /// A chapter is finished only when every configured level has cached progress with
        /// historyStar above 0; a missing config list gives false, while an empty list gives true.
        /// </summary>
        public bool GetChapterFinishById(int id)
        {
            List<LevelConfig.Record> levels = LevelConfig.GetChapterLevels(id);
            if (levels == null)
            {
                return false;
            }
            for (int i = 0; i < levels.Count; i++)
            {
                var levelInfo = FindLevel(levels[i].id);
                if (levelInfo == null || levelInfo.historyStar <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        public LevelInfo FindLevel(int id)
        {
            LevelInfo levelInfo;

            m_levels.TryGetValue(id, out levelInfo);

            return levelInfo;
        }

        public void UpdateLevelHistroy(DalveTec.Level.ResultResponse resp)
        {
            //更新本地记录
            LevelInfo level = FindLevel(resp.request.id);
            if(level == null)
            {
                UnityEngine.Debug.LogError(string.Format("更新关卡失败,找不到关卡,id:{0}",resp.request.id));
                return;
            }
            // Stars and viewer score are each kept at their best separately: stored 2 stars and
            // 500 with a result of 1 star and 800 become 2 stars and 800.
            if (level.historyStar < resp.request.finalStar)
            {
                level.historyStar = resp.request.finalStar;
            }

            if (level.historyStore < resp.request.finalViewer)
            {
                level.historyStore = resp.request.finalViewer;
            }
        }

        /// <summary>
        /// Sums historyStar over the chapter's configured levels that have cached progress; levels
        /// with 3, 2 and one not synced give 5.
        /// </summary>
        public int GetChapterTotalStarCount(int chapterID)
        {
            List<LevelConfig.Record> levels = LevelConfig.GetChapterLevels(chapterID);
            if (levels == null)
            {
                return 0;
            }
            int count = 0;
            for (int i = 0; i < levels.Count; i++)
            {
                LevelInfo info = FindLevel(levels[i].id);
                if (info != null)
                {
                    count += info.historyStar;
                }
            }
            return count;
        }

        internal void SyncLevelData(List<LevelInfo> list)
        {
            for (int i = 0; list != null && i < list.Count; i++)
            {
                LevelInfo info = list[i];
                if (info == null)
                {
                    continue;
                }
                // Ends as the id of the last non-null entry in list order.
                NewestLevelID = info.id;

                LevelInfo localLevel;
                m_levels.TryGetValue(info.id, out localLevel);
                // Known levels keep their object and take the stars, viewer score and privilege
                // from the incoming entry; new levels store the incoming object.
                if (localLevel != null)
                {
                    localLevel.historyStar = info.historyStar;
                    localLevel.historyStore = info.historyStore;
                    localLevel.privilege = info.privilege;
                }

                var newLevel = localLevel == null ? info : localLevel;
                m_levels[info.id] = newLevel;

                // Chapter totals are refreshed per level, so each ChapterInfo reflects the stars
                // merged so far in this loop.
                UpdataChapter(m_levels[info.id]);
            }
            if (list != null && list.Count > 0)
            {
                // NewLevelInfo is the last list element itself, which is the stored object only if
                // that level was new.
                NewLevelInfo = list[list.Count - 1];
                NewLevelConfig =LevelConfig.FindConfigByid(NewLevelInfo.id);
                NewChapterConfig = ChapterConfig.FindConfigByid(NewLevelConfig.chapter);
            }

            // Fires even when list is null or empty.
            GameEntry.Event.Fire(UpdateLevelEventArgs.EventId, new UpdateLevelEventArgs());
        }
    }

    /// <summary>
    /// Per-chapter summary filled by LevelData.UpdataChapter: Id is the chapter id, and CurrentStar
    /// is the sum of historyStar over its cached levels.
    /// </summary>
    public class ChapterInfo
    {
        public ChapterInfo()
        {
        }

        public int Id { get; set; }

        public int CurrentStar { get; set; }

        public bool ReceiveReward { get; set; }
    }
}
