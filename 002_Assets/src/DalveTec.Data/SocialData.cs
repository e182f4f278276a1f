/*
 * Holds the client's social dialogs in three dictionaries keyed by social id, one each for
 * newsfeed, message and phone topics, plus date records keyed by id. AddAllDialogInfoData loads a
 * sync response through the per-type add methods. These refresh existing entries in place or store
 * new ones, and may fire an "obtained" event for a new topic that has no events yet and whose
 * SocialConfig role is nonzero. Ordering, active message topics and histories live in
 * SocialCustomData. Most history and listing methods delegate to it, or filter its social ids
 * against the dictionaries kept here. The remaining classes are plain history and pairing records.
 */
using GarviRio;
using GarviRio.Manager.Data;
using System.Collections.Generic;
using UnityEngine;
using DalveTec.CustomData;
using DalveTec.Events;
using DalveTec.Story.Newsfeed;
using Config;
using UnityEngine.Events;
using DalveTec.Social;

namespace DalveTec.Data
{
    public class SocialData : BaseData
    {
        Dictionary<int, DialogInfo> m_newsfeedDatas;
        Dictionary<int, DialogInfo> m_messageDatas;
        Dictionary<int, DialogInfo> m_phoneDatas;

        Dictionary<int, DateInfo> dateDateDatas;
        /// <summary>
        /// True only from construction or Clear until the first AddAllDialogInfoData call; while it
        /// is true, the add methods fire no "obtained" events.
        /// </summary>
        bool m_isFirstAddData = true;

        public SocialData()
        {
            m_newsfeedDatas = new Dictionary<int, DialogInfo>();
            m_messageDatas = new Dictionary<int, DialogInfo>();
            m_phoneDatas = new Dictionary<int, DialogInfo>();

            dateDateDatas = new Dictionary<int, DateInfo>();

        }

        public override void Clear()
        {
            m_newsfeedDatas.Clear();
            m_messageDatas.Clear();
            m_phoneDatas.Clear();

            dateDateDatas.Clear();
            m_isFirstAddData = true;
        }

        #region 外部方法
        /// <summary>
        /// The flag is cleared before the loops run, so even the first sync can fire "obtained"
        /// events for new topics. Date records are added or replaced by id.
        /// </summary>
        internal void AddAllDialogInfoData(SyncResponse arg)
        {
            m_isFirstAddData = false;
            for (int i = 0; i < arg.data.newsfeedData.Count; i++)
            {
                AddNewsfeedData(arg.data.newsfeedData[i]);
            }
            for (int i = 0; i < arg.data.messageData.Count; i++)
            {
                AddMessageData(arg.data.messageData[i]);
            }
            for (int i = 0; i < arg.data.phoneData.Count; i++)
            {
                AddPhoneData(arg.data.phoneData[i]);
            }

            for (int i = 0; i < arg.data.dateData.Count; i++)
            {
                DateInfo _info = arg.data.dateData[i];
                if (!dateDateDatas.ContainsKey(_info.id))
                {
                    dateDateDatas.Add(_info.id, _info);
                }
                else
                {
                    dateDateDatas[_info.id] = _info;
                }
            }

            m_isFirstAddData = false;
        }
        /// <summary>
        /// 对话话题是否已经触发
        /// </summary>
        /// <param name="socialId"></param>
        internal void ChangedDialogState(int socialId, SocialType socailType)
        {
            // Only the dictionary matching socailType is touched, and an id missing there is
            // skipped. The red-point refresh fires in every case.
            if (socailType == SocialType.message && m_messageDatas.ContainsKey(socialId))
            {
                m_messageDatas[socialId].dialogState = DialogState.finish;
            }
            if (socailType == SocialType.newsfeed && m_newsfeedDatas.ContainsKey(socialId))
            {
                m_newsfeedDatas[socialId].dialogState = DialogState.finish;
            }
            if (socailType == SocialType.phone && m_phoneDatas.ContainsKey(socialId))
            {
                m_phoneDatas[socialId].dialogState = DialogState.finish;
            }
            GameEntry.Event.Fire(LevelRedPointRefreshEventArgs.EventID, new LevelRedPointRefreshEventArgs());
        }
        #region 短信信息
        void AddMessageData(DialogInfo dialogInfo)
        {
            DialogInfo info;
            // An existing topic takes the incoming state and the incoming eventIds list object
            // itself, keeping the stored DialogInfo; a new topic is stored as given.
            if (m_messageDatas.TryGetValue(dialogInfo.socialId, out info))
            {
                info.dialogState = dialogInfo.dialogState;
                info.eventIds = dialogInfo.eventIds;
            }
            else
            {
                info = dialogInfo;
                m_messageDatas.Add(info.socialId, info);
                Debug.Log("获得新消息事" + info.socialId);
                // The event fires only when all of these hold: the topic has no event ids yet, the
                // first-load window has passed, and its config exists with a nonzero role.
                if (!m_isFirstAddData && dialogInfo.eventIds.Count == 0)
                {
                    var record = SocialConfig.FindConfigByid(info.socialId);
                    if (record != null && record.role != 0)
                    {
                        Debug.Log("获得新消息事" + record.id);
                        GameEntry.Event.Fire(ObtainMessageDialogEventArgs.EventID, new ObtainMessageDialogEventArgs(info));
                    }
                }
            }
        }

        /// <summary>
        /// Answers from SocialCustomData alone; the local message dictionary is not consulted.
        /// </summary>
        internal bool IsExitDialog(int socialId)
        {
            return GameEntry.CustomData.GetCustomData<SocialCustomData>().IsExitDialog(socialId);
        }

        internal void AddMessageActiveSocial(DialogInfo info)
        {
            GameEntry.CustomData.GetCustomData<SocialCustomData>().AddMessageActiveSocial(info);
        }
        /// <summary>
        /// Appends eventId to a known message topic; an unknown id only logs. Once a topic has an
        /// event id, the Find...Unuse methods below skip it.
        /// </summary>
        public void UpdataMessageData(int socialId, string eventId)
        {
            DialogInfo info;
            if (m_messageDatas.TryGetValue(socialId, out info))
            {
                info.eventIds.Add(eventId);
            }
            if (info == null)
            {
                Debug.Log("更新短信话题时，找不到socialId" + socialId);
            }
        }

        /// <summary>
        /// Returns the first message topic with no events whose SocialConfig role equals role, in
        /// whatever order the dictionary yields, or null if none matches.
        /// </summary>
        public DialogInfo FindMessageUnuseByRole(int role)
        {
            foreach (DialogInfo info in m_messageDatas.Values)
            {
                if (info.eventIds.Count>0)
                {
                    continue;
                }
                var record = SocialConfig.FindConfigByid(info.socialId);
                if (record.role == role)
                {
                    return info;
                }
            }
            return null;
        }
        /// <summary>
        /// Collects unused message topics whose SocialConfig role is 0 and whose MessageConfig
        /// entry, reached through dialogue_id, has a type equal to role.
        /// </summary>
        public List<DialogInfo> FindPlayerUnuseMessageByRole(int role)
        {
            List<DialogInfo> _list = new List<DialogInfo>();
            foreach (DialogInfo info in m_messageDatas.Values)
            {
                if (info.eventIds.Count > 0)
                {
                    continue;
                }
                var _socialRecord = SocialConfig.FindConfigByid(info.socialId);
                if (_socialRecord.role == 0)
                {
                    var messageRecord= MessageConfig.FindConfigByid(_socialRecord.dialogue_id);
                    if (messageRecord.type==role)
                    {
                        _list.Add(info);
                    }
                }
            }
            return _list;
        }

        /// <summary>
        /// Scans the ordered list from GetAllMessageDialogInfos, whether used or not, and returns
        /// the first entry whose MessageConfig type matches roldId, or null.
        /// </summary>
        public DialogInfo GetMessageDialogInfoByRoleId(int roldId)
        {
            var list = GetAllMessageDialogInfos();
            for (int i = 0; i < list.Count; i++)
            {
                var _socialRecord = SocialConfig.FindConfigByid(list[i].socialId);
                var messageRecord = MessageConfig.FindConfigByid(_socialRecord.dialogue_id);
                if (messageRecord.type==roldId)
                {
                    return list[i];
                }
            }
            return null;
        }

        public DialogInfo GetMessageDialogInfoBySocialId(int socialId)
        {
            DialogInfo _dialogInfo;
            m_messageDatas.TryGetValue(socialId, out _dialogInfo);
            return _dialogInfo;
        }

        /// <summary>
        /// Order and membership come from SocialCustomData's id list; ids without a local message
        /// entry are dropped. Example: custom ids [7, 3, 9], with only 3 and 7 stored, yield the
        /// entries for [7, 3].
        /// </summary>
        public List<DialogInfo> GetAllMessageDialogInfos()
        {
            List<DialogInfo> infos = new List<DialogInfo>();
            List<int> socialIds = GameEntry.CustomData.GetCustomData<SocialCustomData>().GetAllMessageDialogInfos();
            for (int i = 0; i < socialIds.Count; i++)
            {

                if (m_messageDatas.ContainsKey(socialIds[i]))
                {
                    infos.Add(m_messageDatas[socialIds[i]]);
                }
            }
            return infos;
        }

        public void RemoveCurrentOldSocialId(DialogInfo oldDialogInfo)
        {
            GameEntry.CustomData.GetCustomData<SocialCustomData>().RemoveCurrentOldSocialId(oldDialogInfo);
        }

        #region 短信记录
        /// <summary>
        /// A null history stops here and never reaches SocialCustomData.
        /// </summary>
        void AddFinishedDialogHistory(MessageHistory history)
        {
            if (history == null)
            {
                return;
            }
            GameEntry.CustomData.GetCustomData<SocialCustomData>().AddFinishedDialogHistory(history);
        }

        public void UpdataMessageHistory(int socialId, MessageHistoryItem item)
        {
            GameEntry.CustomData.GetCustomData<SocialCustomData>().UpdataMessageHistory(socialId, item);
        }
        public List<MessageHistory> FindFinishMessageHistorysBySocialId(int socialId)
        {
            return GameEntry.CustomData.GetCustomData<SocialCustomData>().FindFinishMessageHistorysBySocialId(socialId);
        }

        public MessageHistory FindMessageHistoryBySocialId(int socialId)
        {
            return GameEntry.CustomData.GetCustomData<SocialCustomData>().FindMessageHistoryBySocialId(socialId);
        }

        /// <summary>
        /// Uses the same null check as AddFinishedDialogHistory; the other history methods pass
        /// their arguments straight through.
        /// </summary>
        public void AddMessageHistory(MessageHistory history)
        {
            if (history == null)
            {
                return;
            }
            GameEntry.CustomData.GetCustomData<SocialCustomData>().AddMessageHistory(history);
        }
        #endregion 
        #endregion
        #region 动态信息
        /// <summary>
        /// 添加动态话题
        /// </summary>
        /// <param name="dialogInfo"></param>
        #region 动态话题
        void AddNewsfeedData(DialogInfo dialogInfo)
        {
            DialogInfo info;
            // Follows the same merge rule as AddMessageData; for a new topic it fires the newsfeed
            // event, and its log includes the config role.
            if (m_newsfeedDatas.TryGetValue(dialogInfo.socialId, out info))
            {
                info.eventIds = dialogInfo.eventIds;
                info.dialogState = dialogInfo.dialogState;
            }
            else
            {
                info = dialogInfo;
                m_newsfeedDatas.Add(info.socialId, info);
                Debug.Log("获得新的动态话题+" + info.socialId);
                if (!m_isFirstAddData && info.eventIds.Count == 0)
                {
                    var record = SocialConfig.FindConfigByid(info.socialId);
                    if (record != null && record.role != 0)
                    {
                        Debug.Log(string.Format("NpcId{0}发送的动态话题{1}", record.role, info.socialId));
                        GameEntry.Event.Fire(ObtainNewfeedDialogEventArgs.EventID, new ObtainNewfeedDialogEventArgs(info));
                    }
                }

            }
        }
        #endregion
        #region 动态小篇章

        public void AddNewsfeedHistorys(NewsfeedHistory history)
        {
            GameEntry.CustomData.GetCustomData<SocialCustomData>().AddNewsfeedHistorys(history);
        }
        /// <summary>
        /// Forwards to SocialCustomData, whose parameter order puts npcid before type.
        /// </summary>
        public void SetNewsfeedHistory(int socialId, NewsfeedType type, int npcid, bool select, int imgId, string languageId)
        {
            GameEntry.CustomData.GetCustomData<SocialCustomData>().SetNewsfeedHistory(socialId, npcid, type, select, imgId, languageId);
        }

        public void AddNewefeedHistoryItem(int socialId, HistoryItem item)
        {
            GameEntry.CustomData.GetCustomData<SocialCustomData>().AddNewefeedHistoryItem(socialId, item);
        }
        public NewsfeedHistory FindNewsfeedHistorys(int socialId)
        {
            return GameEntry.CustomData.GetCustomData<SocialCustomData>().FindNewsfeedHistorys(socialId);
        }
        #endregion
        /// <summary>
        /// Unlike UpdataMessageData, this fires UpdateNewsfeedEventArgs even when socialId is
        /// unknown, after logging.
        /// </summary>
        internal void UpdataNewfeedData(int socialId, string eventId)
        {
            DialogInfo info;
            if (m_newsfeedDatas.TryGetValue(socialId, out info))
            {
                info.eventIds.Add(eventId);
            }
            if (info == null)
            {
                Debug.Log("更新动态话题时，找不到socialId" + socialId);
            }
            GameEntry.Event.Fire(UpdateNewsfeedEventArgs.EventID, new UpdateNewsfeedEventArgs(socialId,eventId));
        }

        /// <summary>
        /// Ids come from SocialCustomData in its order. A stored topic is listed when its config
        /// role is nonzero, or when its role is 0 and it already has events.
        /// </summary>
        public List<DialogInfo> GetAllUsedNewfeedDialogInfos()
        {
            List<DialogInfo> infos = new List<DialogInfo>();
            List<int> socialIds = GameEntry.CustomData.GetCustomData<SocialCustomData>().GetAllNewsfeedInfo();
            for (int i = 0; i < socialIds.Count; i++)
            {
                DialogInfo info;
                if (m_newsfeedDatas.TryGetValue(socialIds[i], out info))
                {
                    var csvInfo = SocialConfig.FindConfigByid(info.socialId);
                    if (csvInfo.role != 0)
                    {
                        infos.Add(info);
                    }
                    else if (info.eventIds.Count > 0)
                    {
                        infos.Add(info);
                    }
                }
            }
            return infos;
        }

        /// <summary>
        /// Lists role-0 topics with no events, in dictionary order. It covers every stored newsfeed
        /// topic, not only those in SocialCustomData's id list.
        /// </summary>
        public List<DialogInfo> GetAllUnusedNewfeedDialogInfos()
        {
            List<DialogInfo> infos = new List<DialogInfo>();
            foreach (var item in m_newsfeedDatas.Values)
            {
                var csvInfo = SocialConfig.FindConfigByid(item.socialId);
                if (csvInfo.role == 0 && item.eventIds.Count == 0)
                {
                    infos.Add(item);
                }
            }
            return infos;
        }
        #endregion
        #region 电话信息
        void AddPhoneData(DialogInfo dialogInfo)
        {
            DialogInfo info;
            // Follows the same merge and event rule as the message and newsfeed adds, firing
            // ObtainPhoneDialogEventArgs for a qualifying new topic.
            if (m_phoneDatas.TryGetValue(dialogInfo.socialId, out info))
            {
                info.eventIds = dialogInfo.eventIds;
                info.dialogState = dialogInfo.dialogState;

            }
            else
            {
                info = dialogInfo;
                m_phoneDatas.Add(info.socialId, info);
                Debug.Log("来新电话来了");
                if (!m_isFirstAddData && info.eventIds.Count == 0)
                {
                    var record = SocialConfig.FindConfigByid(info.socialId);
                    if (record != null && record.role != 0)
                    {
                        GameEntry.Event.Fire(ObtainPhoneDialogEventArgs.EventID, new ObtainPhoneDialogEventArgs(info));
                    }
                }
            }
        }

        /// <summary>
        /// Appends every given id to a known phone topic; an unknown id is ignored with no log or
        /// event.
        /// </summary>
        public void UpdatePhoneDialogInfos(int socialId, List<string> evendIds)
        {
            DialogInfo info;
            if (m_phoneDatas.TryGetValue(socialId, out info))
            {
                for (int i = 0; i < evendIds.Count; i++)
                {
                    info.eventIds.Add(evendIds[i]);
                }
            }
        }
        /// <summary>
        /// Returns a new list, so callers can reorder or trim it without touching the dictionary;
        /// the entries are still the stored objects.
        /// </summary>
        public List<DialogInfo> GetAllPhoneDialogInfos()
        {
            List<DialogInfo> infos = new List<DialogInfo>();
            foreach (DialogInfo info in m_phoneDatas.Values)
            {
                infos.Add(info);
            }
            return infos;
        }
        #endregion
        #region 约会底板

        /// <summary>
        /// Returns null when the id is missing or no dates are stored.
        /// </summary>
        public DateInfo GetDateInfoByDateId(int _id) {
            DateInfo _info = null;
            if (dateDateDatas != null && dateDateDatas.Count > 0) {
                dateDateDatas.TryGetValue(_id, out _info);
            }
            return _info;
        }
        #endregion
        /// <summary>
        /// Adds or replaces by id, and ignores null. Unlike the dialog adds, a known id takes the
        /// new object instead of updating the old one.
        /// </summary>
        public void AddDateInfo(DateInfo _info) {
            if (_info != null) {
                if (dateDateDatas.ContainsKey(_info.id)) {
                    dateDateDatas[_info.id] = _info;
                } else {
                    dateDateDatas.Add(_info.id, _info);
                }
            }
        }
        #endregion
    }


    /// <summary>
    /// Log of one message conversation for a social id and npc; the optional first item is added
    /// only when it is not null.
    /// </summary>
    public class MessageHistory
    {
        public MessageHistory(int socialId, int npcId, MessageHistoryItem item = null)
        {
            SocialId = socialId;
            NpcId = npcId;
            MessageHistoryItems = new List<MessageHistoryItem>();
            if (item != null)
            {
                MessageHistoryItems.Add(item);
            }
        }
        public int SocialId { get; set; }
        public int NpcId { get; set; }
        public List<MessageHistoryItem> MessageHistoryItems { get; private set; }

        /// <summary>
        /// Null items are skipped, so nothing added through this method is null.
        /// </summary>
        public void AddMessageHistoryItem(MessageHistoryItem item)
        {
            if (item == null)
            {
                return;
            }
            MessageHistoryItems.Add(item);
        }
    }

    /// <summary>
    /// Immutable after construction; time defaults to 0 when omitted.
    /// </summary>
    public class MessageHistoryItem
    {
        public MessageHistoryItem(int npcid, string languageId, string stateName, float time = 0)
        {
            NpcId = npcid;
            LanguageId = languageId;
            WaitTime = time;
            FsmStateName = stateName;
        }

        public int NpcId { get; private set; }
        public string LanguageId { get; private set; }
        public float WaitTime { get; private set; }

        public string FsmStateName { get; private set;}
    }

    public class NewsfeedHistory
    {
        public NewsfeedHistory() { }
        /// <summary>
        /// HistoryItems is always null at this point in a fresh object, so both of these
        /// constructors start an empty list; the parameterless constructor leaves it null.
        /// </summary>
        public NewsfeedHistory(int socialId, int dialogId)
        {
            this.SocialId = socialId;
            this.DialogId = dialogId;
            if (HistoryItems == null)
            {
                HistoryItems = new List<HistoryItem>();
            }
        }

        public NewsfeedHistory(int socailId, int dialogId, NewsfeedType newsfeedType, int npcId, bool isSelect = false, int imgId = 0, string languageId = null)
        {
            this.SocialId = socailId;
            this.DialogId = dialogId;
            this.NewsfeedType = newsfeedType;
            this.NpcId = npcId;
            this.IsExistSelect = isSelect;
            this.ImgId = imgId;
            this.LanguageId = languageId;
            if (HistoryItems == null)
            {
                HistoryItems = new List<HistoryItem>();
            }
        }

        /// <summary>
        /// 社交id
        /// </summary>
        public int SocialId { get; set; }
        /// <summary>
        /// 对话id
        /// </summary>
        public int DialogId { get; set; }
        /// <summary>
        /// 展现的类型
        /// </summary>
        public NewsfeedType NewsfeedType { get; set; }
        /// <summary>
        /// 发布话题的npcid
        /// </summary>
        public int NpcId { get; set; }
        /// <summary>
        ///是否存在选项
        /// </summary>
        public bool IsExistSelect { get; set; }
        /// <summary>
        /// 图片id
        /// </summary>
        public int ImgId { get; set; }
        /// <summary>
        /// 对应文案的id
        /// </summary>
        public string LanguageId { get; set; }

        public List<HistoryItem> HistoryItems { get; set; }
        public void AddHistoryItem(HistoryItem item)
        {
            if (item == null)
            {
                return;
            }
            HistoryItems.Add(item);
        }

        /// <summary>
        /// Updates the display fields in place and keeps SocialId, DialogId and HistoryItems. Any
        /// optional argument left out resets its field to false, 0 or null.
        /// </summary>
        internal void SetData(NewsfeedType newsfeedType, int npcId, bool isSelect = false, int imgId = 0, string languageId = null)
        {
            this.NewsfeedType = newsfeedType;
            this.NpcId = npcId;
            this.IsExistSelect = isSelect;
            this.ImgId = imgId;
            this.LanguageId = languageId;
        }
    }

    /// <summary>
    /// Only CommentsType can change after construction.
    /// </summary>
    public class HistoryItem
    {
        public HistoryItem(int npcid, string languageId, CommentsType type)
        {
            NpcId = npcid;
            LanguageId = languageId;
            CommentsType = type;
        }
        public int NpcId { get; private set; }
        public string LanguageId { get; private set; }
        public CommentsType CommentsType { get; set; }
    }

    /// <summary>
    /// Pairs a dialog with a language id; both are fixed at construction.
    /// </summary>
    public class DialogGroup
    {
        public DialogGroup(DialogInfo info, string languageId)
        {
            this.DialogInfo = info;
            this.LanguageId = languageId;
        }

        public DialogInfo DialogInfo { get; private set; }
        public string LanguageId { get; private set; }
    }
}
