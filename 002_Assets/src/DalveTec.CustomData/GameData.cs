/*
 * Tracks which stories have been played and whether live stories are skipped, and saves all custom
 * data each time a story is recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviRio;

namespace DalveTec.CustomData
{
    //记录游戏状态相关
    public class GameData : BaseCustomData
    {
        //跳过直播设置
        public bool SkipLiveStory { get; set; }

        // 已经剧情播放过的story id
        public HashSet<int> HasPlayedStories { get; } = new HashSet<int>();

        public override void ClearData()
        {
            // Empties the set in place and turns skipping off.
            HasPlayedStories.Clear();
            SkipLiveStory = false;
        } 

        // 判断某个剧情是否已经播放过
        public bool HasPlayedStory(int id)
        {
            return HasPlayedStories.Contains(id);
        }


        //判断是否可以播放
        public bool CanPlayLiveStory(int storyID)
        {
            // False only when the story was already played and SkipLiveStory is on; an unplayed
            // story, or skipping turned off, gives true.
            return !HasPlayedStory(storyID) || !SkipLiveStory; 
        }

        //记录剧情ID
        public void SaveStory(int id)
        {
            // Save runs even when id was already in the set.
            HasPlayedStories.Add(id);
            //存盘
            GameEntry.CustomData.Save();
        }

    }

}
