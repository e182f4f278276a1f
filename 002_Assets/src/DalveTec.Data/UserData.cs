/*
 * Holds the player's server-synced state, a clock offset against the server, and the rules for
 * turning experience into levels. SyncUserData copies a UserInfo in and refreshes the offset
 * through SyncServerTime. CurrentVit and CurrentDungeonNeedNum are not stored: each read works
 * them out from a stored finish time measured against CurrentZoneServerTime. Experience gains go
 * through AddPlayerExp, which walks AttributeConfig rows in UpdatePlayerLevel and fires events on
 * GameEntry.Event. CalcLevelBaseScore resets the level score, and AddLevelScore then adds to it.
 */
using System;
using System.Collections.Generic;
using GarviRio;
using UnityEngine;
using DalveTec.DataComponent;
using DalveTec.Events;
using static DalveTec.UI.UIStart;
namespace DalveTec.Data
{
    public class UserData : BaseData
    {
        public string name;
        public int level;
        public int currExp;
        /// <summary>
        /// When nonzero, CurrentVit returns this server-sent value directly and skips the
        /// time-based calculation.
        /// </summary>
        private int overflowVit=0;
        private int overflowDungeonVit=0;
        /// <summary>
        /// Together with m_expChangedAfter, holds the level and experience from before the latest
        /// AddPlayerExp call; SyncUserData sets them to the current level and 0 when experience is
        /// replaced rather than added to.
        /// </summary>
        public int m_levelChangedAfter = 0;
        public int m_expChangedAfter = 0;
        public int m_signState = 0;
        /// <summary>
        /// Keeps this default until a sync brings signInInfo.
        /// </summary>
        public int m_signId = 10;
        /// <summary>
        /// Running total built by AddLevelScore; CalcLevelBaseScore and Clean set it back to 0.
        /// </summary>
        public float lastLevelScore = 0;
        public int m_cardPropCount = 0;
        public long lastTimeFreeDrawCard = 0;
        public List<CardRoleStatusInfo> drawCardInfo = new List<CardRoleStatusInfo>();

        public int addProbability=0;

        public long UserID
        {
            get; private set;
        }
        public string Guid
        {
            get; private set;
        }
        /// <summary>
        /// Example: the finish time is 150 s ahead, vit_recover_time is 60 and the level's vit cap
        /// is 20, so 3 units are still missing (ceil of 2.5) and the result is 17.
        /// </summary>
        public int CurrentVit
        {
            get
            {
                if (overflowVit != 0)
                {
                    return overflowVit;
                }
                // Casting truncates fractional seconds, and Max makes any finish time already past
                // count as 0 seconds left, so the full cap is returned.
                int leftProgress = Mathf.Max(0,(int)(m_vitRecoverFinishTime-CurrentZoneServerTime).TotalSeconds);
                // Multiplying by 1.0f forces float division, so a partly recovered unit still
                // counts as missing.
                int costedNum = Mathf.CeilToInt(1.0f * leftProgress / Config.CommonConfig.FindConfigByid(1).vit_recover_time);
                int maxNum = Config.AttributeConfig.FindConfigByid(level).vit;
                return Mathf.Max(0, maxNum - costedNum);
            }
        }
        internal void SetUserID(long userId,string guid)
        {
            this.UserID = userId;
            this.Guid = guid;
            Debug.Log(StringExt.RichColor(string.Format("user id:{0}", userId), "yellow"));
            Debug.Log(StringExt.RichColor(string.Format("guid:{0}", guid), "yellow"));
        }
        /// <summary>
        /// Follows the same scheme as CurrentVit, but uses the dungeon finish time,
        /// dungeon_recover_time and init_dungeon.limit_num as the cap.
        /// </summary>
        public int CurrentDungeonNeedNum
        {
            get
            {
                if (overflowDungeonVit != 0)
                {
                    return overflowDungeonVit;
                }
                Config.CommonConfig.Record commonConfigRecord = Config.CommonConfig.FindConfigByid(1);
                int leftProgress = Mathf.Max(0, (int)(m_DungeonRecoverFinishTime - CurrentZoneServerTime).TotalSeconds);
                int costedNum = Mathf.CeilToInt(1.0f * leftProgress / commonConfigRecord.dungeon_recover_time);
              return  Mathf.Max(0, commonConfigRecord.init_dungeon.limit_num - costedNum);
            }
        }
        private static readonly System.DateTime TIME_STAMP_START_TIME = new System.DateTime(1970, 1, 1);
        private long m_serverTimeStamp;
        /// <summary>
        /// Server time minus the device clock at the last SyncServerTime; it is added to
        /// DateTime.Now on every read.
        /// </summary>
        private System.TimeSpan m_serverTimeDiff;
        public System.DateTime CurrentZoneServerTime
        {
            get
            {
                // Recomputed on each read from the device clock, so it moves on between syncs
                // without new server data.
                return System.DateTime.Now + m_serverTimeDiff;
            }
        }
        /// <summary>
        /// Treats CurrentZoneServerTime as local time and converts it to UTC with the device's time
        /// zone.
        /// </summary>
        public System.DateTime UtcServerTime { get { return System.TimeZone.CurrentTimeZone.ToUniversalTime(CurrentZoneServerTime); } }
        public long CurrentZoneServerStamp
        {
            get
            {
                // Ticks are 100 ns each, so dividing by 10000 gives milliseconds since the epoch,
                // counted from the local wall-clock value.
                return (CurrentZoneServerTime.Ticks - TIME_STAMP_START_TIME.Ticks) / 10000;
            }
        }
        private System.DateTime m_vitRecoverFinishTime;
      
        private System.DateTime m_DungeonRecoverFinishTime;

        /// <summary>
        /// Reads the stamp as milliseconds after the epoch and converts the result to the device's
        /// local time.
        /// </summary>
        public static System.DateTime ConvertTimeStampToLocalTime(long timestamp)
        {
            return System.TimeZone.CurrentTimeZone.ToLocalTime(TIME_STAMP_START_TIME.AddMilliseconds(timestamp));
        }
        public WebResponseServerData CurrentServerInfo { internal set; get; }

        /// <summary>
        /// Resetting the fields is done by Clean, not here.
        /// </summary>
        public override void Clear()
        {
          
        }

        internal void SyncUserData(UserInfo data)
        {
            if(data==null)
            {
                return;
            }
            this.name = data.name;
            // A level change counts only when a previous level was known, so the first sync from
            // level 0 fires no level-up event.
            bool levelUpdatedChanged = this.level != 0 && this.level != data.level;
            this.level = data.level;
            if (this.currExp!=data.currExp)
            {
                // A first value (local 0) or a lower server value replaces experience directly and
                // resets the snapshots; a rise, for example from 100 to 130, goes through
                // AddPlayerExp(30) so its events fire.
                if (this.currExp == 0||this.currExp>data.currExp)
                {
                    this.currExp = data.currExp;
                    m_levelChangedAfter = this.level;
                    m_expChangedAfter = 0;
                }
                else
                {
                    // AddPlayerExp runs UpdatePlayerLevel, which can move level on from the
                    // data.level already stored above, based on AttributeConfig thresholds.
                    this.AddPlayerExp(data.currExp - this.currExp);
                }
            }
            m_cardPropCount = data.cardPropCount;
            this.overflowVit = data.vitOverflow;
            this.overflowDungeonVit = data.dungeonItemOverflow;
            this.drawCardInfo = data.drawCardInfo;
            this.lastTimeFreeDrawCard = data.lastTimeFreeDrawCard;
            this.addProbability = data.addProbability;
           
            // Updates the offset that CurrentVit and CurrentDungeonNeedNum measure the finish
            // times below against.
            SyncServerTime(data.serverTimeStamp);
            // The extra second makes leftProgress one second larger; at the exact finish stamp one
            // unit still reads as missing.
            this.m_DungeonRecoverFinishTime = ConvertTimeStampToLocalTime(data.dungeonItemRecoverFinishStamp).AddSeconds(1);
            this.m_vitRecoverFinishTime = ConvertTimeStampToLocalTime(data.viRecoverFinishStamp).AddSeconds(1);
            // When signInInfo is absent, the previous sign-in id and state are kept.
            if (data.signInInfo != null)
            {
                this.m_signId = data.signInInfo.id;
                this.m_signState = data.signInInfo.status;
            }
            // The event fires after every field is updated, so listeners read the synced values.
            if(levelUpdatedChanged)
            {
                Debug.Log(StringExt.RichColor(string.Format("玩家升级:当前等级:{0}", this.level), "red"));
                GameEntry.Event.Fire(PlayerLevelUpEventArgs.EventID, new PlayerLevelUpEventArgs(this.level));
            }
        }

        /// <summary>
        /// Example: if the server stamp is 5 s ahead of the device, m_serverTimeDiff becomes +5 s
        /// and CurrentZoneServerTime runs 5 s ahead of DateTime.Now.
        /// </summary>
        public void SyncServerTime(long serverTimeStamp)
        {
            m_serverTimeStamp = serverTimeStamp;
            m_serverTimeDiff = ConvertTimeStampToLocalTime(serverTimeStamp) - System.DateTime.Now;
            Debug.Log(StringExt.RichColor(string.Format("更新服务器时间,当前时间:{0}", this.CurrentZoneServerTime.ToShortTimeString()), "green"));
        }

        /// <summary>
        /// UserID, Guid, m_signId, m_signState and m_cardPropCount are left unchanged; both finish
        /// times are set to now, so leftProgress is 0 until the next sync.
        /// </summary>
        public void Clean()
        {
            this.name = null;
            this.level = 0;
            this.currExp = 0;
            this.overflowVit = 0;
            this.overflowDungeonVit = 0;
            this.m_levelChangedAfter = 0;
            this.m_expChangedAfter = 0;
            this.lastLevelScore = 0;
            this.drawCardInfo.Clear();
            this.lastTimeFreeDrawCard = 0;
            this.addProbability=0;
            this.m_serverTimeDiff = TimeSpan.Zero;
            this.m_vitRecoverFinishTime = DateTime.Now;
            this.m_DungeonRecoverFinishTime = DateTime.Now;
        }
        /// <summary>
        /// Example: with charm_factor 2 and charm 10, skill_factor 1 and skill 5, and the other two
        /// terms 0, the score is 25, which replaces any earlier total.
        /// </summary>
        internal void CalcLevelBaseScore(int levelID)
        {
            lastLevelScore = 0;
            Config.AttributeConfig.Record attrRecord = Config.AttributeConfig.FindConfigByid(this.level);
            Config.LevelConfig.Record levelConfig = Config.LevelConfig.FindConfigByid(levelID);
            float score = levelConfig.charm_factor * attrRecord.charm +
                levelConfig.skill_factor * attrRecord.skill +
                levelConfig.humor_factor * attrRecord.humor +
               levelConfig.creative_factor * attrRecord.creative;
            AddLevelScore(score);
        }

        /// <summary>
        /// The event carries the rounded running total, not the added amount.
        /// </summary>
        internal void AddLevelScore(float score)
        {
            this.lastLevelScore += score;
            GameEntry.Event.Fire(LiveScoreChangedEventArgs.EventID, new LiveScoreChangedEventArgs() { Score = Mathf.RoundToInt(lastLevelScore) });
        }

        /// <summary>
        /// The level walk runs for any addition, but the experience event fires only for positive
        /// ones; a negative value still lowers currExp.
        /// </summary>
        internal void AddPlayerExp(int expAddition)
        {
            this.m_levelChangedAfter = this.level;
            this.m_expChangedAfter = this.currExp;
            this.currExp += expAddition;
            this.UpdatePlayerLevel(this.level);
            if (expAddition > 0)
            {
                Debug.Log(string.Format("当前玩家经验:{0},添加分数为:{1}", this.currExp, expAddition));
                GameEntry.Event.Fire(DalveTec.Events.PlayerExpChangedEventArgs.EventID, new DalveTec.Events.PlayerExpChangedEventArgs(expAddition));
            }
        }
        /// <summary>
        /// Experience is compared as a running total with each row's exp, starting at the current
        /// level. Example: from 3, row 3 needs 100 and row 4 needs 250; with currExp 260 the walk
        /// passes both rows and stops at the first row that is missing or above 260.
        /// </summary>
        private void UpdatePlayerLevel(int from=1)
        {
            bool levelIsUpdated = false;
            while (true)
            {
                Config.AttributeConfig.Record config = Config.AttributeConfig.FindConfigByid(from);
                if(config==null)
                {
                    break;
                }
                if (this.currExp<config.exp)
                {
                    break;
                }
                ++from;
                levelIsUpdated = true;
            }
            // Level only moves up here, because from starts at the current level and only
            // increases.
            level = from;
            if (levelIsUpdated)
            {
                Debug.Log(StringExt.RichColor(string.Format("玩家升级:当前等级:{0}", this.level), "red"));
                GameEntry.Event.Fire(DalveTec.Events.PlayerLevelUpEventArgs.EventID, new DalveTec.Events.PlayerLevelUpEventArgs(this.level));
                // Takes the row whose id is Count-1; once the level is past that id the level-up
                // event still fires, but the popup is skipped.
                Config.AttributeConfig.Record expExceedEndConfig = Config.AttributeConfig.FindConfigByid(Config.AttributeConfig.Count-1);
                int finalLevel = expExceedEndConfig.id;
                if (this.level>finalLevel)
                {
                    return;
                }
                // Opens the UIUpTips popup with the new level as its data.
                GarviRio.UIExt.OpenUIForm<DalveTec.UI.UIUpTips>(GameEntry.UI,
                    DalveTec.UI.UIGroup.Popup,
                    false,
                    this.level);
            }
        }



        /// <summary>
        /// The first call makes a GUID string without dashes (32 hex characters) and stores it
        /// under PlayerPrefs key "ACCOUNT"; later calls return the stored value.
        /// </summary>
        public static string CreateEditorAccount()
        {
            string accountString = PlayerPrefs.GetString("ACCOUNT",null);
            if (string.IsNullOrEmpty(accountString))
            {
                accountString =System.Guid.NewGuid().ToString().Replace("-",string.Empty);
                PlayerPrefs.SetString("ACCOUNT", accountString);
            }
            return accountString;
        }
    }
}
