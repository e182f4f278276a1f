/*
 * Tracks a player's social messages and newsfeed posts by social id: which message conversations
 * are active, each conversation's history, histories of finished conversations, and newsfeed
 * histories. A social id is resolved through SocialConfig to a dialogue_id, then through
 * MessageConfig to a type. Only one active conversation per type is allowed:
 * AddMessageActiveSocial refuses a second one, and IsExitDialog asks the same question.
 * RemoveCurrentOldSocialId ends a conversation by moving its history into the finished records.
 * Most successful changes call Save right away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Config;
using GarviRio;
using DalveTec.Data;

namespace DalveTec.CustomData
{
    public class SocialCustomData : BaseCustomData
    {
        /// <summary>
        /// 短信已完成的记录
        /// </summary>
        public Dictionary<int, MessageHistory> m_finishMessageHistorys = new Dictionary<int, MessageHistory>();

        /// <summary>
        /// Returns true when any active social id resolves to the same MessageConfig type as
        /// socialId. For example, if socialId resolves to type 3 and one active id also resolves to
        /// type 3, the result is true, even when that active id is socialId itself.
        /// </summary>
        internal bool IsExitDialog(int socialId)
        {
            SocialConfig.Record currentSocial = SocialConfig.FindConfigByid(socialId);
            MessageConfig.Record crrentMsgConfig = MessageConfig.FindConfigByid(currentSocial.dialogue_id);

            for (int i = 0; i < m_curMessageSocialId.Count; i++)
            {
                SocialConfig.Record socialRecord = SocialConfig.FindConfigByid(m_curMessageSocialId[i]);
                MessageConfig.Record msgRecord = MessageConfig.FindConfigByid(socialRecord.dialogue_id);
                if (msgRecord.type == crrentMsgConfig.type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 完成的短信历史记录
        /// </summary>
        internal void AddFinishedDialogHistory(MessageHistory history)
        {
            // The first history stored for a social id wins, and later ones with the same id are
            // silently ignored.
            if (!m_finishMessageHistorys.ContainsKey(history.SocialId))
            {
                m_finishMessageHistorys.Add(history.SocialId, history);
            }
        }

        /// <summary>
        /// Active conversation ids. AddMessageActiveSocial keeps at most one per MessageConfig
        /// type, though other code can still change the public list.
        /// </summary>
        public List<int> m_curMessageSocialId = new List<int>();

        public Dictionary<int, MessageHistory> m_allMessageHistorys = new Dictionary<int, MessageHistory>();
        public Dictionary<int, NewsfeedHistory> m_allNewsfeedHistrorys = new Dictionary<int, NewsfeedHistory>();
        
        //更新短信的记录
        public void UpdataMessageHistory(int socialId, MessageHistoryItem item)
        {
            // Appends to an existing history and saves. An unknown id changes nothing and is not
            // saved.
            if (m_allMessageHistorys.TryGetValue(socialId, out var message))
            {
                message.AddMessageHistoryItem(item);
                UnityEngine.Debug.Log("更新短信的记录 id:"+socialId);
                Save();
            }
            // message is null after a failed lookup, so this warning marks the unknown-id case
            // from the step above.
            if (message == null)
            {
                UnityEngine.Debug.LogWarning("无法更新短信的记录 id ==" + socialId);
            }
        }

        /// <summary>
        /// Picks finished histories whose NpcId equals the MessageConfig type of socialId's
        /// dialogue. The type value is matched against NpcId, not against the social id.
        /// </summary>
        public List<MessageHistory> FindFinishMessageHistorysBySocialId(int socialId)
        {
            SocialConfig.Record socialConfig = SocialConfig.FindConfigByid(socialId);
            MessageConfig.Record msgConfig = MessageConfig.FindConfigByid(socialConfig.dialogue_id);

            List<MessageHistory> msgHistoryList = new List<MessageHistory>();
            foreach (var msgHistory in m_finishMessageHistorys.Values)
            {
                if (msgConfig.type == msgHistory.NpcId)
                {
                    msgHistoryList.Add(msgHistory);
                }
            }
            return msgHistoryList;
        }

        //通过socialId查找信息记录
        public MessageHistory FindMessageHistoryBySocialId(int socialId)
        {
            // Gives null when the id has no history, which callers must handle.
            m_allMessageHistorys.TryGetValue(socialId, out var value);
            return value;
        }

        //记录
        public void AddMessageHistory(MessageHistory history)
        {
            // Adding a duplicate only logs and skips Save, so the stored history is never
            // replaced.
            if (!m_allMessageHistorys.ContainsKey(history.SocialId))
            {
                m_allMessageHistorys.Add(history.SocialId, history);
                UnityEngine.Debug.Log("添加短信历史记录"+ history.SocialId);
                Save();
            }
            else
            {
                UnityEngine.Debug.Log("已存在短信记录" + history.SocialId);
            }
        }

        public List<int> GetAllMessageDialogInfos()
        {
            // Returns the live list, not a copy, so a caller that changes it changes the active
            // set itself.
            return m_curMessageSocialId;
        }

        public void RemoveCurrentOldSocialId(DialogInfo oldDialogInfo)
        {
            // Ids that are not active are ignored. List.Remove drops only the first matching
            // entry.
            if (m_curMessageSocialId.Contains(oldDialogInfo.socialId))
            {
                m_curMessageSocialId.Remove(oldDialogInfo.socialId);
                // Reads the history from the full record map before copying it into the finished
                // map, so the conversation appears in both maps.
                MessageHistory oldHistory = FindMessageHistoryBySocialId(oldDialogInfo.socialId);
                AddFinishedDialogHistory(oldHistory);
                Save();
            }
        }

        internal void AddMessageActiveSocial(DialogInfo info)
        {
            if (info == null)
            {
                return;
            }
            // Set when an active id already has the same type as info's dialogue, which blocks
            // adding info.socialId.
            bool isLastId = false;
            var msgDivOld = SocialConfig.FindConfigByid(info.socialId);
            MessageConfig.Record recordOld = MessageConfig.FindConfigByid(msgDivOld.dialogue_id);
            for (int i = 0; i < m_curMessageSocialId.Count; i++)
            {
                var identifier = m_curMessageSocialId[i];
                var msgDiv = SocialConfig.FindConfigByid(identifier);
                MessageConfig.Record record = MessageConfig.FindConfigByid(msgDiv.dialogue_id);
                if (record.type == recordOld.type)
                {
                    isLastId = true;
                    break;
                }
            }

            // Save runs only when the id was actually added.
            if (!isLastId)
            {
                m_curMessageSocialId.Add(info.socialId);
                Save();
            }
        }

        public List<int> GetAllNewsfeedInfo()
        {
            List<int> list = new List<int>();
            // Builds a new list of the keys, so changing it does not touch the dictionary.
            foreach (var key in m_allNewsfeedHistrorys.Keys)
            {
                list.Add(key);
            }
            return list;
        }

        /// <summary>
        /// 记录一个动态选择记录
        /// </summary>
        public void AddNewsfeedHistorys(NewsfeedHistory history)
        {
            // An existing record is kept unchanged and nothing is saved.
            if (m_allNewsfeedHistrorys.TryGetValue(history.SocialId,out var old))
            {
                UnityEngine.Debug.Log("已存在此记录");
                return;
            }
            m_allNewsfeedHistrorys.Add(history.SocialId, history);
            Save();
        }

        internal void SetNewsfeedHistory(int socialId,int npcId,Story.Newsfeed.NewsfeedType type, bool select, int imgId, string languageId)
        {
            // An unknown socialId is ignored without logging.
            if (m_allNewsfeedHistrorys.TryGetValue(socialId, out var old))
            {
                old.SetData(type, npcId, select, imgId, languageId);
                Save();
            }
        }

        //更新动态记录
        public void AddNewefeedHistoryItem(int socialId, HistoryItem item)
        {
            // Items for an unknown id are logged and dropped, with no history created.
            if (m_allNewsfeedHistrorys.TryGetValue(socialId, out var result))
            {
                result.AddHistoryItem(item);
                Save();
            }
            else
            {
                UnityEngine.Debug.Log("添加动态历史记录一条错误  id" + socialId);
            }
        }


        //通过socialId查找动态记录
        public NewsfeedHistory FindNewsfeedHistorys(int socialId)
        {
            // Returns null when no newsfeed record exists for socialId.
            m_allNewsfeedHistrorys.TryGetValue(socialId, out var newsfeed);
            return newsfeed;
        }

        /// <summary>
        /// Each mutator calls this to hand persistence to GameEntry.CustomData right after the
        /// change.
        /// </summary>
        private void Save()
        {
            GameEntry.CustomData.Save();
        }

        public override void ClearData()
        {
            
        }
    }
}
