/*
 * Turns new messages, calls and newsfeed posts into SocialData records, popup tips and server
 * progress. Start subscribes to the three obtain events, so they are heard before Init. Messages
 * and calls that arrive earlier wait in m_pendingDialogs until Init replays them in order. Init
 * and Clean pair up the newsfeed handlers, while Clean leaves the Start subscriptions active.
 * Newsfeed comments wait per dialogue id until the post's LeaveNewfeed update files them, and
 * every update sends a PushNewsfeedReplyRequest.
 */
using System.Collections.Generic;
using GameFramework.Event;
using GarviRio;
using UnityGameFramework.Runtime;
using Config;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.UI;

namespace DalveTec.Social
{
    /// <summary>
    /// 社交（手机）模块
    /// 新短信：同一角色没有进行中的短信时设为进行中；新短信和来电都弹出提示 UIAppTips（一次一个，不打断聊天和通话）
    /// 动态：每一步推送进度 Social/pushNewsfeedReply，评论记入历史，服务器确认后继续下一步
    /// </summary>
    public class SocialComponent : GameFrameworkComponent
    {
        /// <summary>
        /// Guards Init against subscribing twice and tells OnNewDialog whether to park a dialog or
        /// handle it now.
        /// </summary>
        private bool m_isInit;
        /// <summary>
        /// 进主界面前（登录同步时）得到的新短信(true)和来电(false)，Init 时再处理
        /// </summary>
        private readonly List<KeyValuePair<bool, DialogInfo>> m_pendingDialogs = new List<KeyValuePair<bool, DialogInfo>>();
        private readonly Queue<DialogInfo> m_tips = new Queue<DialogInfo>();
        /// <summary>
        /// 每个动态最近的一条评论：动态id -> 评论
        /// </summary>
        private readonly Dictionary<int, HistoryItem> m_lastComments = new Dictionary<int, HistoryItem>();

        private void Start()
        {
            // 登录时的 Social/sync 在 Init 之前就发出新话题事件
            GameEntry.Event.Subscribe(ObtainMessageDialogEventArgs.EventID, OnObtainMessageDialog);
            GameEntry.Event.Subscribe(ObtainPhoneDialogEventArgs.EventID, OnObtainPhoneDialog);
            GameEntry.Event.Subscribe(ObtainNewfeedDialogEventArgs.EventID, OnObtainNewfeedDialog);
        }

        public void Init()
        {
            if (m_isInit)
            {
                return;
            }

            GameEntry.Event.Subscribe(SendNewsfeedEventArgs.EventID, OnSendNewsfeed);
            GameEntry.Event.Subscribe(CommentNewsfeedEventArgs.EventID, OnCommentNewsfeed);
            GameEntry.Event.Subscribe(UpdateNewfeedEventArgs.EventID, OnUpdateNewfeed);
            GameEntry.Event.Subscribe(UpdateNewsfeedEventArgs.EventID, OnUpdateNewsfeed);
            // Set before the replay so OnNewDialog handles each parked dialog. Otherwise it would
            // append the dialog again to the list being looped over, and the loop would never end.
            m_isInit = true;
            for (int i = 0; i < m_pendingDialogs.Count; i++)
            {
                OnNewDialog(m_pendingDialogs[i].Key, m_pendingDialogs[i].Value);
            }
            m_pendingDialogs.Clear();
        }

        public void Clean()
        {
            // Parked and queued dialogs are dropped even if Init never ran. Later obtain events
            // still arrive through the Start subscriptions and are parked until the next Init.
            m_pendingDialogs.Clear();
            m_tips.Clear();
            m_lastComments.Clear();
            if (!m_isInit)
            {
                return;
            }

            GameEntry.Event.Unsubscribe(SendNewsfeedEventArgs.EventID, OnSendNewsfeed);
            GameEntry.Event.Unsubscribe(CommentNewsfeedEventArgs.EventID, OnCommentNewsfeed);
            GameEntry.Event.Unsubscribe(UpdateNewfeedEventArgs.EventID, OnUpdateNewfeed);
            GameEntry.Event.Unsubscribe(UpdateNewsfeedEventArgs.EventID, OnUpdateNewsfeed);
            m_isInit = false;
        }

        private void Update()
        {
            // 正在聊天或通话时先不弹
            if (m_tips.Count == 0 || GameEntry.UI.IsUIOpened<UIAppMessage>() || GameEntry.UI.IsUIOpened<UIAppPhone>())
            {
                return;
            }
            string path = UIExt.GetUIAssetPath(typeof(UIAppTips).Name);
            // Checking by asset path for an open or loading UIAppTips keeps a second tip from
            // being requested while the first still loads.
            if (GameEntry.UI.HasUIForm(path) || GameEntry.UI.IsLoadingUIForm(path))
            {
                return;
            }
            // A tip leaves the queue only here, so it waits while a chat, a call or another tip is
            // showing.
            UIExt.OpenUIForm<UIAppTips>(GameEntry.UI, UIGroup.Popup, false, m_tips.Dequeue());
        }

        private void OnObtainMessageDialog(object sender, GameEventArgs e)
        {
            ObtainMessageDialogEventArgs args = e as ObtainMessageDialogEventArgs;
            // True marks a message and false marks a call; only messages touch SocialData.
            OnNewDialog(true, args.DialogInfo);
        }

        private void OnObtainPhoneDialog(object sender, GameEventArgs e)
        {
            ObtainPhoneDialogEventArgs args = e as ObtainPhoneDialogEventArgs;
            OnNewDialog(false, args.DialogInfo);
        }

        /// <summary>
        /// NPC 的新动态记入动态历史，朋友圈才会列出
        /// </summary>
        private void OnObtainNewfeedDialog(object sender, GameEventArgs e)
        {
            DialogInfo info = (e as ObtainNewfeedDialogEventArgs).DialogInfo;
            // Runs at once even before Init, storing the social id together with the dialogue_id
            // of its SocialConfig record.
            GameEntry.Data.GetData<SocialData>().AddNewsfeedHistorys(new NewsfeedHistory(info.socialId, SocialConfig.FindConfigByid(info.socialId).dialogue_id));
        }

        private void OnNewDialog(bool isMessage, DialogInfo info)
        {
            if (!m_isInit)
            {
                // Before Init, the dialog waits with its kind, and no tip is queued yet.
                m_pendingDialogs.Add(new KeyValuePair<bool, DialogInfo>(isMessage, info));
                return;
            }
            if (isMessage)
            {
                SocialData socialData = GameEntry.Data.GetData<SocialData>();
                // Whether or not the message becomes active here, its tip is still queued below.
                if (!socialData.IsExitDialog(info.socialId))
                {
                    socialData.AddMessageActiveSocial(info);
                }
            }
            ShowTips(info);
        }

        private void ShowTips(DialogInfo info)
        {
            m_tips.Enqueue(info);
        }

        /// <summary>
        /// 动态发表时补全它的动态历史（NPC 的动态获得时已记入）
        /// </summary>
        private void OnSendNewsfeed(object sender, GameEventArgs e)
        {
            SendNewsfeedEventArgs args = e as SendNewsfeedEventArgs;
            // Finds the post's social id by looking up its dialogue id among newsfeed-type
            // SocialConfig records, then fills in that history entry.
            int socialId = SocialConfig.FindConfigBytypedialogue_id((int)SocialType.newsfeed, args.DialogId).id;
            GameEntry.Data.GetData<SocialData>().SetNewsfeedHistory(socialId, args.NewsfeedType, args.NpcId, args.IsExistSelect, args.ImgId, args.LanguageId);
        }

        private void OnCommentNewsfeed(object sender, GameEventArgs e)
        {
            CommentNewsfeedEventArgs args = e as CommentNewsfeedEventArgs;
            // Keeps only the newest comment per dialogue id, so an earlier one not yet filed by a
            // LeaveNewfeed update is overwritten and lost.
            m_lastComments[args.DialogId] = new HistoryItem(args.NpcId, args.LanguageId, args.CommentsType);
        }

        /// <summary>
        /// 动态发表或有了新评论
        /// </summary>
        private void OnUpdateNewfeed(object sender, GameEventArgs e)
        {
            UpdateNewfeedEventArgs args = e as UpdateNewfeedEventArgs;
            int socialId = args.NewDialogInfo.socialId;
            if (args.CurEventNewfeedType == EventNewfeedType.LeaveNewfeed)
            {
                // The dialogue id from SocialConfig matches the key that OnCommentNewsfeed stored,
                // linking this update to its pending comment.
                int dialogId = SocialConfig.FindConfigByid(socialId).dialogue_id;
                HistoryItem item;
                if (m_lastComments.TryGetValue(dialogId, out item))
                {
                    m_lastComments.Remove(dialogId);
                    GameEntry.Data.GetData<SocialData>().AddNewefeedHistoryItem(socialId, item);
                }
            }
            // Progress is sent for send and leave updates alike, with CurFsmState as the eventId.
            GameEntry.Net.Send(new PushNewsfeedReplyRequest() { socialId = socialId, eventId = args.CurFsmState });
        }

        /// <summary>
        /// 服务器记下动态进度后，动态继续下一步
        /// </summary>
        private void OnUpdateNewsfeed(object sender, GameEventArgs e)
        {
            UpdateNewsfeedEventArgs args = e as UpdateNewsfeedEventArgs;
            SocialConfig.Record record = SocialConfig.FindConfigByid(args.SocialId);
            // The dialogue id from the confirmed social id's record tells the post which dialogue
            // continues.
            GameEntry.Event.Fire(FinishStepNewsfeedEventArgs.EventID, new FinishStepNewsfeedEventArgs(record.dialogue_id));
        }
    }
}
