/*
 * Runs a phone-style text chat between the player and a role, driven by a PlayMaker FSM template
 * loaded for each social entry. OnOpen takes a DialogInfo, subscribes to the dialog events and
 * calls SetData, which redraws saved history and loads the FSM asynchronously. When the FSM shows
 * a player or NPC line, the form sends a reply request and queues a MessageHistoryItem; each
 * server response pops the oldest item. Player lines are drawn at once, while NPC lines wait in a
 * second queue that OnUpdate plays one at a time with a typing hint. Both paths fire
 * FinishStepDialogEventArgs so the FSM can move on. The nested classes build the input bar, option
 * and topic lists, chat bubbles and history list, and PanelState records which of these views is
 * current.
 */
using System;
using GameFramework;
using GameFramework.Resource;
using GarviRio;
using DalveTec.Data;
using UnityEngine.UI;
using DalveTec.Common;
using DalveTec.Events;
using DalveTec.Social;
using Config;
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using DalveTec.Language;
using Language = DalveTec.Language.LanguageManager;


namespace DalveTec.UI
{
    /// <summary>
    /// 手机AppMessage
    /// </summary>
    public class UIAppMessage : UGuiForm
    {
        #region 脚球与属性
        /// <summary>
        /// 返回按钮
        /// </summary>
        [UIChild("btn_back")]
        public Button m_returnBtn;
        /// <summary>
        /// 背景Img
        /// </summary>
        [UIChild("img_grey")]
        public Image m_imgBg;
        /// <summary>
        /// 第二层ui
        /// </summary>
        [UIChild("group2")]
        public Transform m_group2;
        /// <summary>
        /// 第二层ui动画1
        /// </summary>
        [UIChild("group2")]
        public Animation m_animation;
        /// <summary>
        /// 第二层ui动画2
        /// </summary>
        [UIChild("img_white3")]
        public Image m_imgBg3;
        /// <summary>
        /// 第二层ui图片
        /// </summary>
        [UIChild("img_white")]
        public Image m_imgBg2;
        /// <summary>
        /// 选项布局
        /// </summary>
        [UIChild("grid_options",false)]
        public GridLayoutGroup m_gridLayoutGroup;
        /// <summary>
        /// 显示对话框
        /// </summary>
        [UIChild("message", typeof(ShowInfoBox))]
        public ShowInfoBox m_showMessageBox;
        /// <summary>
        /// 显示选项对话框
        /// </summary>
        [UIChild("enter", typeof(InputBox))]
        public InputBox m_inputBox;
        /// <summary>
        /// 选项布局
        /// </summary>
        [UIChild("box", 0, false, typeof(SelectItem))]
        public SelectItem m_selectItemPrefab;
        /// <summary>
        /// 话题选项
        /// </summary>
        [UIChild("topics3", 0, false, typeof(TopicInputInfo))]
        public TopicInputInfo m_topicInputInfo;
        /// <summary>
        /// 红点
        /// </summary>
        [UIChild("img_red_point2", 3)]
        public Image m_imgRedHistory;
        /// <summary>
        /// 设置按钮
        /// </summary>
        [UIChild("btn_add")]
        public Button m_npcIconBtn;
        /// <summary>
        /// 历史记录界面
        /// </summary>
        [UIChild("group4", 0, false, typeof(MessageHistoryPanel))]
        public MessageHistoryPanel m_messageHistoryPanel;
        /// <summary>
        /// 对话框显示动画名
        /// </summary>
        private string m_animationClipName = "UIAppMessage_CharInputInfo_Open";
        /// <summary>
        /// 记录grid_option
        /// </summary>
        private List<SelectItem> m_selectItems = new List<SelectItem>();
        /// <summary>
        /// Local position of group2, captured once in OnInit. SetData places the group 406 units
        /// below it, and OnReset moves it back, so repeated opens never add up the offset.
        /// </summary>
        private Vector3 m_group2Transform;
        /// <summary>
        /// 是否是第一次进入
        /// </summary>
        private bool m_first = true;
        /// <summary>
        /// 社交数据
        /// </summary>
        private SocialData m_socialProfile;
        /// <summary>
        /// The conversation that currently drives the FSM. It is set from OnOpen's userData and
        /// replaced only inside the asset-load callbacks that swap in the next topic's FSM. Its
        /// socialId goes into every reply and reward request.
        /// </summary>
        private DialogInfo m_dialogInfo;
        /// <summary>
        /// Looked up from m_dialogInfo.socialId, and its dialogue_id leads to m_messageRecord.
        /// </summary>
        private Config.SocialConfig.Record m_socialRecord;
        /// <summary>
        /// Its type serves as the role id: ShowInfoBox.Init passes it to RoleConfig for the header
        /// name, and it is the key for every unused-message lookup in SocialData.
        /// </summary>
        private Config.MessageConfig.Record m_messageRecord;
        /// <summary>
        /// Kind of the last dialog event received. OnInputClickCallBack opens the options panel
        /// only while this is Select.
        /// </summary>
        private FsmState m_curFsmState;
        /// <summary>
        /// 检测当前信息是否显示完毕
        /// </summary>
        private Queue<MessageHistoryItem> m_historyItems = new Queue<MessageHistoryItem>();
        /// <summary>
        /// PlayMakerFSM component added to this GameObject once a template finishes loading. It
        /// stays null while the load is pending, and OnFinishDialogCallBack and OnReset destroy it
        /// and null it. A null value is how OnInputClickCallBack tells that no conversation is
        /// running.
        /// </summary>
        private PlayMakerFSM m_messageDialogFsm;
        /// <summary>
        /// PanelA is the live chat, PanelB the list of conversations, and PanelC a finished
        /// conversation opened from that list. OnReturnBtnCallBack branches on it, and
        /// OnInputClickCallBack works only in PanelA.
        /// </summary>
        public PanelState m_panelState = PanelState.PanelA;
        /// <summary>
        /// 对话框显示的消息
        /// </summary>
        private DialogInfo m_showDialogInfo;
        /// <summary>
        /// 判断是否有后续状态
        /// </summary>
        private bool m_isChangeState;
        /// <summary>
        /// Gate that lets OnUpdate start only one ShowHistoryItem coroutine at a time. OnUpdate
        /// clears it when it starts one, and the coroutine sets it again when it ends.
        /// </summary>
        private bool m_isShow = true;
        /// <summary>
        /// 记录消息
        /// </summary>
        private Queue<MessageHistoryItem> m_queue = new Queue<MessageHistoryItem>();
        /// <summary>
        /// Handle of the running ShowHistoryItem coroutine, kept so OnReset can stop it.
        /// </summary>
        private Coroutine m_coroutine;
        /// <summary>
        /// True while the options or topics panel is open, meaning the clip last played forward.
        /// PlayAnimation and OnReset set it, and the click handlers read it so the clip is never
        /// played forward or backward twice in a row.
        /// </summary>
        private bool m_animationPlay;
        #endregion


        #region 基础函数
        /// <summary>
        /// One-time wiring of buttons and child widget events. Per-open state is set in OnOpen and
        /// SetData.
        /// </summary>
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // img_white3 is made fully transparent but kept as a raycast target, so it catches
            // taps behind the open options panel. A tap there closes the panel through
            // OnInputBgClickCallBack.
            m_imgBg3.color = Color.clear;
            m_imgBg3.raycastTarget = true;
            UGUIExtend.AddClickListener(m_imgBg3, OnInputBgClickCallBack);
            // Hidden until PlayAnimation(true) shows it alongside the open panel.
            m_imgBg3.SetActive(false);

            m_npcIconBtn.onClick.AddListener(OnIconClickCallBack);
            m_imgBg.raycastTarget = true;
            m_imgBg2.raycastTarget = true;
            m_returnBtn.onClick.AddListener(OnReturnBtnCallBack);
            // Captured here rather than in SetData because SetData moves the group. Reading the
            // position there would compound the 406 offset on each reopen.
            m_group2Transform = m_group2.transform.localPosition;

            // InputBox raises these two events: tapping the bar opens the options, and Send passes
            // the chosen option index.
            m_inputBox.OnInputClickCallBack += OnInputClickCallBack;
            m_inputBox.OnSendClickCallBack += OnInputSendClickCallBack;
            m_topicInputInfo.OnItemClickCallBack += OnBubbleItemCallBack;
        }

        /// <summary>
        /// userData must be a DialogInfo. If it is anything else, the method returns before
        /// subscribing or calling SetData, and the form opens empty.
        /// </summary>
        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            m_dialogInfo = userData as DialogInfo;
            if (m_dialogInfo == null)
                return;
            m_showDialogInfo = m_dialogInfo;
            // These nine subscriptions are mirrored one for one by the unsubscribes in OnClose.
            // Add or remove them in pairs.
            GameEntry.Event.Subscribe(InitDialogEventArgs.EventID,OnInitDialogCallBack);
            GameEntry.Event.Subscribe(ShowNpcTalkDialogEventArgs.EventID, OnShowNpcDialogCallBack);
            GameEntry.Event.Subscribe(HideNpcTalkDialogEventArgs.EventID, OnHideNpcDialogCallBack);
            GameEntry.Event.Subscribe(ShowSelectionDialogEventArgs.EventID, OnShowSelectDialogCallBack);
            GameEntry.Event.Subscribe(HideSelectionDialogEventArgs.EventID, OnHideSelectDialogCallBack);
            GameEntry.Event.Subscribe(ShowSelfTalkDialogEventArgs.EventID, OnShowSelfDialogCallBack);
            GameEntry.Event.Subscribe(HideSelfTalkDialogEventArgs.EventID, OnHideSelfDialogCallBack);
            GameEntry.Event.Subscribe(FinishDialogEventArgs.EventID, OnFinishDialogCallBack);
            GameEntry.Event.Subscribe(UpdataMessageEventArgs.EventID, OnServerResponseCallBack);
            // Builds the chat view from saved data and starts loading the FSM.
            SetData();
        }

        /// <summary>
        /// Redraws the chat from SocialData. It resolves the config chain, resets the red points
        /// and queues, and replays every finished conversation for this socialId, each followed by
        /// a divider line. If the DialogInfo already has event ids, it also draws the in-progress
        /// history and sets m_isChangeState so the FSM resumes rather than starting over. It is
        /// called from OnOpen and again when returning from PanelB, after OnReset has cleared the
        /// widgets.
        /// </summary>
        private void SetData()
        {
            m_socialProfile = GameEntry.Data.GetData<SocialData>();

            // The chain runs socialId to SocialConfig, then dialogue_id to MessageConfig. Both
            // results are used without a null check.
            m_socialRecord = SocialConfig.FindConfigByid(m_dialogInfo.socialId);
            m_messageRecord = MessageConfig.FindConfigByid(m_socialRecord.dialogue_id);

            m_imgRedHistory.SetActive(false);
            m_imgBg3.SetActive(false);
            m_queue.Clear();
            m_historyItems.Clear();
            m_curFsmState = FsmState.Init;
            // Passes the message type as the role id, which sets the header name and restarts the
            // content height at 80.
            m_showMessageBox.Init(m_messageRecord.type);
            m_inputBox.Init();
            // The input bar's red point shows when the role has at least one player-started topic
            // not yet used.
            m_inputBox.m_imgRedPoint.SetActive(m_socialProfile.FindPlayerUnuseMessageByRole(m_messageRecord.type).Count > 0);
            List<MessageHistory> messageHistorys = m_socialProfile.FindFinishMessageHistorysBySocialId(m_dialogInfo.socialId);
            for (int i = 0; i < messageHistorys.Count; i++)
            {
                // Each finished conversation is drawn in full, then closed off by a divider line.
                m_showMessageBox.SetData(messageHistorys[i]);
                m_showMessageBox.SetLine();
            }


            // No recorded event ids means the conversation has not started. The FSM then runs from
            // the template's own start state, and the first events are handled normally.
            if (m_dialogInfo.eventIds.Count == 0)
            {
                m_isChangeState = false;
            }
            else
            {
                // A resumed conversation draws its partial history without a trailing line, so new
                // bubbles continue directly below it.
                var lastMessageHistory = m_socialProfile.FindMessageHistoryBySocialId(m_dialogInfo.socialId);
                m_showMessageBox.SetData(lastMessageHistory);
                m_isChangeState = true;
            }

            // The asset path is "Assets/" + resource + ".asset". The callback runs later, so the
            // dialog events cannot reach this form's FSM logic until it has added the component.
            GameEntry.Resource.LoadAsset($"Assets/{m_messageRecord.resource}.asset", typeof(FsmTemplate), new LoadAssetCallbacks((string assetName, object asset, float duration, object data) => {
                m_messageDialogFsm = gameObject.AddComponent<PlayMakerFSM>();
                m_messageDialogFsm.SetFsmTemplate(asset as FsmTemplate);
                // When resuming, m_first stays true so the first event the FSM sends is swallowed.
                // OnInitDialogCallBack returns early, and the first NpcTalk or SelfTalk event only
                // fires FinishStepDialog, because that step is already shown in the restored
                // history. When not resuming, m_first becomes false.
                m_first = m_isChangeState;
                if (m_isChangeState)
                {
                    // Resumes at the most recent recorded event id. For example, eventIds ["A",
                    // "B"] start the FSM at state "B".
                    m_messageDialogFsm.Fsm.StartState = m_dialogInfo.eventIds[m_dialogInfo.eventIds.Count - 1];
                }
            }));
                  
            // Places group2 406 units below its captured position. OnReset restores the original
            // position.
            m_group2.transform.localPosition = new Vector3(m_group2Transform.x, m_group2Transform.y - 406,0);
        }



        /// <summary>
        /// Removes the event handlers, announces the close with UIAppMessageCloseEventArgs, then
        /// tears down the FSM, the coroutine and the pooled widgets through OnReset.
        /// </summary>
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(InitDialogEventArgs.EventID,OnInitDialogCallBack);
            GameEntry.Event.Unsubscribe(ShowNpcTalkDialogEventArgs.EventID, OnShowNpcDialogCallBack);
            GameEntry.Event.Unsubscribe(HideNpcTalkDialogEventArgs.EventID, OnHideNpcDialogCallBack);
            GameEntry.Event.Unsubscribe(ShowSelectionDialogEventArgs.EventID, OnShowSelectDialogCallBack);
            GameEntry.Event.Unsubscribe(HideSelectionDialogEventArgs.EventID, OnHideSelectDialogCallBack);
            GameEntry.Event.Unsubscribe(ShowSelfTalkDialogEventArgs.EventID, OnShowSelfDialogCallBack);
            GameEntry.Event.Unsubscribe(HideSelfTalkDialogEventArgs.EventID, OnHideSelfDialogCallBack);
            GameEntry.Event.Unsubscribe(FinishDialogEventArgs.EventID, OnFinishDialogCallBack);
            GameEntry.Event.Unsubscribe(UpdataMessageEventArgs.EventID, OnServerResponseCallBack);
            GameEntry.Event.Fire(UIAppMessageCloseEventArgs.EventID, new UIAppMessageCloseEventArgs());
            OnReset();
        }


        /// <summary>
        /// Runs when the FSM reaches its end. A reward is requested only if the DialogInfo was not
        /// already finished. The FSM is destroyed, and the method then looks for the role's next
        /// NPC-started message. If there is none but player-started topics remain, the input bar
        /// shows its sign and reverts to "Reply..."; with m_messageDialogFsm now null, tapping the
        /// bar opens the topic picker. If there is one, its FSM is loaded and becomes the current
        /// conversation.
        /// </summary>
        private void OnFinishDialogCallBack(object sender,GameFramework.Event.GameEventArgs e)
        {
            Debug.Log("当前话题结束");

            // Recorded before the other steps so a click in the meantime does not treat the state
            // as Select.
            m_curFsmState = FsmState.Finish;
            if (m_dialogInfo.dialogState != DialogState.finish)
            {
                SoicalFinishRewardRequest request = new DalveTec.Social.SoicalFinishRewardRequest()
                {
                    socialId =  m_dialogInfo.socialId,
                    socailType = SocialType.message,
                };
                GameEntry.Net.Send(request);
                Debug.Log("请求话题奖励");
            }

            if (m_messageDialogFsm != null)
            {
                // Destroying the component ends the finished FSM. Nulling the field is what later
                // routes input taps to the topic picker.
                UnityEngine.Object.Destroy(m_messageDialogFsm);
                m_messageDialogFsm = null;
            }
           
            var dialog = m_socialProfile.FindMessageUnuseByRole(m_messageRecord.type);
            if (dialog == null)
            {
                var list = m_socialProfile.FindPlayerUnuseMessageByRole(m_messageRecord.type);
                if (list.Count > 0)
                {
                    m_inputBox.SetImgSign(true);
                    m_inputBox.SetInputState(false);
                }
            }
            else
            {
                var record = SocialConfig.FindConfigByid(dialog.socialId);
                var record1 = MessageConfig.FindConfigByid(record.dialogue_id);
                GameEntry.Resource.LoadAsset($"Assets/{record1.resource}.asset", typeof(FsmTemplate), new LoadAssetCallbacks((string assetName, object asset, float duration, object data) => {
                    // State is switched only once the new template has loaded: the old socialId
                    // leaves the active set, the new DialogInfo and config records take its place,
                    // and a divider line separates the two conversations in the log.
                    m_socialProfile.RemoveCurrentOldSocialId(m_dialogInfo);
                    m_dialogInfo = dialog;
                    m_socialRecord = SocialConfig.FindConfigByid(dialog.socialId);
                    m_messageRecord = MessageConfig.FindConfigByid(m_socialRecord.dialogue_id);
                    m_socialProfile.AddMessageActiveSocial(dialog);
                    m_messageDialogFsm = gameObject.AddComponent<PlayMakerFSM>();
                    m_messageDialogFsm.SetFsmTemplate(asset as FsmTemplate);
                    m_showMessageBox.SetLine();
                }));

              
            }
        }

        /// <summary>
        /// Player line done, so the img_gray_down overlay of the input bar is shown again.
        /// </summary>
        private void OnHideSelfDialogCallBack(object sender, GameFramework.Event.GameEventArgs e)
        {
            Debug.Log("玩家发言结束");

            m_inputBox.SetInputState(true);
        }

        /// <summary>
        /// 玩家开始发言
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnShowSelfDialogCallBack(object sender, GameFramework.Event.GameEventArgs e)
        {
            // Marked as SelfTalk even when the event is swallowed on resume, so m_curFsmState
            // always reflects the last event.
            m_curFsmState = FsmState.SelfTalk;
            ShowSelfTalkDialogEventArgs ne = e as ShowSelfTalkDialogEventArgs;
            // On resume this step is already in the restored history. The FSM is told to advance
            // at once, with no request sent and nothing drawn.
            if (m_first)
            {
                m_first = false;
                GameEntry.Event.Fire(FinishStepDialogEventArgs.EventID, new FinishStepDialogEventArgs());
                return;
            }

            Debug.Log("玩家开始发言");
            // The player has sent their pick, so the pooled option items are returned and the grid
            // hidden.
            ClearList();
            m_gridLayoutGroup.SetActive(false);
            // The active state name becomes the event id for the server. The NpcId carried by the
            // event decides how the reply is drawn later: 0 gives a player bubble, and anything
            // else goes through the NPC typing animation.
            ServerRequestCallBack(m_messageDialogFsm.ActiveStateName, ne.NpcId, ne.DialogID);
        }

        private void OnHideSelectDialogCallBack(object sender, GameFramework.Event.GameEventArgs e)
        {
            Debug.Log("隐藏选择");
        }

        /// <summary>
        /// Fills the options grid with one pooled item per selection key. The input bar stays at
        /// "Reply..." until the player taps it, and that tap opens the panel only because
        /// m_curFsmState is now Select. This handler does not check m_first.
        /// </summary>
        private void OnShowSelectDialogCallBack(object sender, GameFramework.Event.GameEventArgs e)
        {
            Debug.Log("显示选择");
            m_curFsmState = FsmState.Select;
            ShowSelectionDialogEventArgs ne = e as ShowSelectionDialogEventArgs;
            m_gridLayoutGroup.SetActive(true);
            CreateSelectItems(ne.Selections);
            m_inputBox.SetInputState(false);
        }
        private void OnHideNpcDialogCallBack(object sender, GameFramework.Event.GameEventArgs e)
        {
            Debug.Log("Npc发言结束");
        }

        /// <summary>
        /// Same flow as OnShowSelfDialogCallBack, except that WaitTime is passed on so the NPC
        /// bubble shows its typing hint for that many seconds before the text appears.
        /// </summary>
        private void OnShowNpcDialogCallBack(object sender, GameFramework.Event.GameEventArgs e)
        {
            m_curFsmState = FsmState.NpcTalk;
            ShowNpcTalkDialogEventArgs ne = e as ShowNpcTalkDialogEventArgs;
            if (m_first)
            {
                m_first = false;
                GameEntry.Event.Fire(FinishStepDialogEventArgs.EventID, new FinishStepDialogEventArgs());
                return;
            }
            Debug.Log("Npc开始发言" + ne.DialogID);
            m_inputBox.SetInputState(true);
            ServerRequestCallBack(m_messageDialogFsm.ActiveStateName, ne.Npc, ne.DialogID, ne.WaitTime);
        }

        /// <summary>
        /// Marks the start of a fresh conversation by adding an empty MessageHistory for this
        /// socialId and role, which later responses fill in. It is skipped while m_first is set,
        /// because a resumed conversation already has its history, and it leaves m_first unchanged.
        /// </summary>
        private void OnInitDialogCallBack(object sender, GameFramework.Event.GameEventArgs e)
        {
            m_curFsmState = FsmState.Init;
            if (m_first)
                return;

            Debug.Log("初始化短信socialId" + m_dialogInfo.socialId);
            // The records are looked up again from m_dialogInfo, which may have been replaced by a
            // topic swap since SetData.
            m_socialRecord = SocialConfig.FindConfigByid(m_dialogInfo.socialId);
            m_messageRecord = MessageConfig.FindConfigByid(m_socialRecord.dialogue_id);

            MessageHistory lm = new MessageHistory(m_socialRecord.id, m_messageRecord.type);
            m_socialProfile.AddMessageHistory(lm);
            m_inputBox.SetInputState(true);

        }

        #region 创建和删除选项
        /// <summary>
        /// Takes one pooled SelectItem per entry and sets its text from the entry's localized
        /// language key. The position i is the option index that is later sent back to the FSM in
        /// SelectDialogEventArgs.
        /// </summary>
        private void CreateSelectItems(string[] strs)
        {
            for (int i = 0; i < strs.Length; i++)
            {
                SelectItem selectItem = GameEntry.GOPool.GetGameObjectByPrefab(m_selectItemPrefab);
                selectItem.transform.SetParent(m_gridLayoutGroup.transform);
                selectItem.transform.localPosition = Vector3.zero;
                selectItem.transform.localScale = Vector3.one;
                selectItem.SetActive(true);
                // Pooled items may come back with the handler already attached. Removing it before
                // adding keeps exactly one subscription, so a click is not reported twice.
                selectItem.OnItemClickCallBack -= OnItemClickCallBack;
                selectItem.OnItemClickCallBack += OnItemClickCallBack;
                selectItem.SetData(i, strs[i].GetLanguage());
                m_selectItems.Add(selectItem);
            }
        }
        /// <summary>
        /// Returns every option item to the pool and empties the list. It is also called by OnReset
        /// and when returning from PanelB.
        /// </summary>
        private void ClearList()
        {
            for (int i = 0; i < m_selectItems.Count; i++)
            {
                GameEntry.GOPool.ReleaseObject(m_selectItems[i].gameObject);
            }
            m_selectItems.Clear();
        }
        #endregion

        #region 点击选项
        /// <summary>
        /// Copies the clicked option into the input bar, which stores the index and enables Send.
        /// </summary>
        private void OnItemClickCallBack(int index, string message)
        {
            m_inputBox.SetData(index, message);
        }
        #endregion

        /// <summary>
        /// Pairs each server reply with the oldest pending request. Requests are queued in
        /// ServerRequestCallBack, so replies are assumed to come back in send order. The red point
        /// is refreshed on every response, even when no request is pending.
        /// </summary>
        private void OnServerResponseCallBack(object sender,GameFramework.Event.GameEventArgs e)
        {
            UpdataMessageEventArgs ne = e as UpdataMessageEventArgs;
            m_inputBox.m_imgRedPoint.SetActive(m_socialProfile.FindPlayerUnuseMessageByRole(m_messageRecord.type).Count > 0);
            Debug.Log("服务器返回成功, 更新历史记录，跳转fsm状态");
            if (m_historyItems.Count > 0)
            {
                var item = m_historyItems.Dequeue();
                // The history is saved under the socialId carried in the response, not under
                // m_dialogInfo.
                m_socialProfile.UpdataMessageHistory(ne.SocialId, item);
                if (item.NpcId == 0)
                {
                    // A player line is drawn at once with its read mark on, and the FSM advances
                    // immediately.
                    m_showMessageBox.CreateCharItemB(item,true);
                    GameEntry.Event.Fire(FinishStepDialogEventArgs.EventID, new FinishStepDialogEventArgs());
                }
                else
                {
                    // NPC lines are deferred to OnUpdate so they appear one by one with their
                    // typing delay.
                    m_queue.Enqueue(item);
                }
            }
        }

        /// <summary>
        /// Starts at most one ShowHistoryItem coroutine at a time. Lines queued meanwhile wait
        /// until m_isShow is set again.
        /// </summary>
        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
           
            if (m_queue.Count > 0 && m_isShow)
            {
                MessageHistoryItem item = m_queue.Dequeue();
                m_coroutine = this.StartCoroutine(ShowHistoryItem(item));
                m_isShow = false;
            }

        }

        /// <summary>
        /// Finds the position of the active state in FsmStates, then reports whether the next state
        /// in array order holds an action whose exact runtime type equals type; subclasses do not
        /// match. For example, with states [S0, S1, S2] and S1 active, only S2's actions are
        /// checked. If the active state is last it returns false, and if no name matches, curIndex
        /// stays 0 and state 1 is checked. It returns false while no FSM exists.
        /// </summary>
        private bool NextSelectState(Type type)
        {
            if (m_messageDialogFsm == null)
                return false;
            int curIndex = 0;
            for (int i = 0; i < m_messageDialogFsm.FsmStates.Length; i++)
            {
                if (m_messageDialogFsm.ActiveStateName == m_messageDialogFsm.FsmStates[i].Name)
                {
                    curIndex = i;
                    break;
                }
            }
         
            if (m_messageDialogFsm.FsmStates.Length > curIndex + 1 && m_messageDialogFsm.FsmStates[curIndex + 1] != null)
            {
                for (int i = 0; i < m_messageDialogFsm.FsmStates[curIndex + 1].Actions.Length; i++)
                {
                    Type t = m_messageDialogFsm.FsmStates[curIndex + 1].Actions[i].GetType();
                    if (t == type)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Draws the NPC bubble in its typing-hint form and waits item.WaitTime seconds. It then
        /// swaps in the real text, grows the content height by the size change, lets the FSM
        /// advance and reopens the gate in OnUpdate. Stopping the coroutine early leaves m_isShow
        /// false; OnReset sets it back to true.
        /// </summary>
        private IEnumerator ShowHistoryItem(MessageHistoryItem item)
        {
            var charItemA = m_showMessageBox.CreateCharItemA(item, false);
            yield return new WaitForSeconds(item.WaitTime);
            charItemA.OnShow();
            // CreateCharItemA already added the hint bubble's height plus 40. This adds the full
            // bubble's height minus 70; for example, a full bubble 150 tall adds 80 more.
            m_showMessageBox.ChangedContentSize(charItemA);
            GameEntry.Event.Fire(FinishStepDialogEventArgs.EventID, new FinishStepDialogEventArgs());
            m_isShow = true;
        }

        /// <summary>
        /// Sends the reply request for the current FSM state and queues a matching
        /// MessageHistoryItem that OnServerResponseCallBack will pop.
        /// </summary>
        private void ServerRequestCallBack(string stateAction,int npcid, string languageId ,float time = 0f)
        {
            Debug.Log("请求服务器" + stateAction);
            // The event id is the state name with outer whitespace trimmed and every space
            // removed. For example, " Npc Talk 3 " becomes "NpcTalk3".
            string eventId = stateAction.Trim().Replace(" ", string.Empty);
            PushMessageReplyRequest request = new DalveTec.Social.PushMessageReplyRequest
            {
                socialId = m_dialogInfo.socialId,
                eventId = eventId
            };
            GameEntry.Net.Send(request);
            // Enqueued after sending, so the queue order matches send order, which the response
            // handler relies on.
            m_historyItems.Enqueue(new MessageHistoryItem(npcid,languageId, eventId,  time));
        }
        #endregion

        #region 点击发送按钮
        /// <summary>
        /// Closes the options panel first, then tells the FSM which option index was sent.
        /// </summary>
        private void OnInputSendClickCallBack(int index)
        {
            OnInputBgClickCallBack();
            GameEntry.Event.Fire(SelectDialogEventArgs.EventID, new SelectDialogEventArgs(index));
        }
        #endregion

        #region 点击或者发送背景
        /// <summary>
        /// Acts only while the panel is open. It plays the clip backward, hides the click catcher
        /// and resets the bar to "Reply...".
        /// </summary>
        private void OnInputBgClickCallBack()
        {
            if (m_animationPlay)
            {
                PlayAnimation(false);
                m_imgBg3.SetActive(false);
                m_inputBox.OnReset(false);
            }
        }
        #endregion

        #region 显示对话框
        /// <summary>
        /// Works only in PanelA. While an FSM runs, the tap opens the options panel only during a
        /// Select step. After a conversation has finished and the FSM is gone, the tap opens the
        /// topic picker filled with the role's unused player-started topics instead, provided there
        /// are any.
        /// </summary>
        private void OnInputClickCallBack()
        {
            if (m_panelState != PanelState.PanelA)
                return;
            if (m_messageDialogFsm != null)
            {
                if (m_curFsmState == FsmState.Select && m_animationPlay == false)
                {
                    PlayAnimation(true);
                }
            }
            else
            {
                var list = m_socialProfile.FindPlayerUnuseMessageByRole(m_messageRecord.type);
                if (list.Count > 0 && m_animationPlay == false)
                {
                    PlayAnimation(true);
                    m_topicInputInfo.SetActive(true);
                    m_topicInputInfo.OnReset();
                    m_topicInputInfo.SetData(list);
                }
            }
        }
        #endregion

        /// <summary>
        /// The player picked a topic from the picker. The sign is cleared, the panel and topic list
        /// are closed, and the topic's FSM template is loaded. When it arrives, the active socialId
        /// and records are switched, a new FSM component is added and a divider line is drawn.
        /// </summary>
        private void OnBubbleItemCallBack(DialogInfo dialogInfo)
        {
            m_inputBox.SetImgSign(false);
            PlayAnimation(false);
            m_topicInputInfo.OnReset();
            m_topicInputInfo.SetActive(false);
            var record = SocialConfig.FindConfigByid(dialogInfo.socialId);
            var record1 = MessageConfig.FindConfigByid(record.dialogue_id);
            GameEntry.Resource.LoadAsset($"Assets/{record1.resource}.asset", typeof(FsmTemplate), new LoadAssetCallbacks((string assetName, object asset, float duration, object data) => {
                m_socialProfile.RemoveCurrentOldSocialId(m_dialogInfo);
                m_dialogInfo = dialogInfo;
                m_socialRecord = SocialConfig.FindConfigByid(dialogInfo.socialId);
                m_messageRecord = MessageConfig.FindConfigByid(m_socialRecord.dialogue_id);
                m_socialProfile.AddMessageActiveSocial(dialogInfo);
                m_messageDialogFsm = gameObject.AddComponent<PlayMakerFSM>();
                m_messageDialogFsm.SetFsmTemplate(asset as FsmTemplate);
                m_showMessageBox.SetLine();
            }));

        }


        #region 点击输入栏或者点击发送

        /// <summary>
        /// Plays the single open clip forward to open the panel and backward to close it. A forward
        /// play that finds the clip at its end rewinds it to 0, and a backward play that finds it
        /// at 0 jumps to the end so speed -1 has room to run. When the log content is taller than
        /// 850, opening adds 400 to its height and to its y position, and closing subtracts 400
        /// from both; for example, height 1000 becomes 1400 with y raised by 400. The scroll rect
        /// is disabled while this happens.
        /// </summary>
        private void PlayAnimation(bool play)
        {
            if (play)
            {
                if (m_animation[m_animationClipName].time == m_animation[m_animationClipName].length)
                {
                    m_animation[m_animationClipName].time = 0;
                }
                m_animation[m_animationClipName].speed = 1f;
                m_animation.Play(m_animationClipName);
                if (m_showMessageBox.m_content.sizeDelta.y > 850)
                {
                    m_showMessageBox.m_scrollRect.enabled = false;
                    m_showMessageBox.m_content.sizeDelta = new Vector2(m_showMessageBox.m_content.sizeDelta.x, m_showMessageBox.m_content.sizeDelta.y + 400);
                    m_showMessageBox.m_content.anchoredPosition = new Vector2(m_showMessageBox.m_content.anchoredPosition.x, m_showMessageBox.m_content.anchoredPosition.y + 400f);
                }
            }
            else
            {
                if (m_animation[m_animationClipName].time == 0)
                {
                    m_animation[m_animationClipName].time = m_animation[m_animationClipName].length;
                }
                m_animation[m_animationClipName].speed = -1f;
                m_animation.Play(m_animationClipName);

                if (m_showMessageBox.m_content.sizeDelta.y > 850)
                {
                    m_showMessageBox.m_scrollRect.enabled = false;
                    m_showMessageBox.m_content.sizeDelta = new Vector2(m_showMessageBox.m_content.sizeDelta.x, m_showMessageBox.m_content.sizeDelta.y - 400);
                    m_showMessageBox.m_content.anchoredPosition = new Vector2(m_showMessageBox.m_content.anchoredPosition.x, m_showMessageBox.m_content.anchoredPosition.y - 400f);
                }
            }
           
            // Shows the transparent click catcher exactly while the panel is open.
            m_imgBg3.SetActive(play);
            m_animationPlay = play;
            // Re-enabled in every case, including when the height step was skipped.
            m_showMessageBox.m_scrollRect.enabled = true;

        }
        #endregion

        #region 点击设置按钮
        /// <summary>
        /// Switches to PanelB, the conversation list. An open panel is closed first, the icon
        /// button is hidden and the list is filled for the current conversation's role. Going back
        /// from PanelC also comes through here.
        /// </summary>
        private void OnIconClickCallBack()
        {
            m_panelState = PanelState.PanelB;

            if (m_animationPlay != false)
            {
                PlayAnimation(false);
            }
            m_npcIconBtn.SetActive(false);
            m_messageHistoryPanel.SetActive(true);
            m_messageHistoryPanel.SetData(m_dialogInfo);
        }

        /// <summary>
        /// In PanelA the form closes. In PanelB the history list is emptied and the chat is rebuilt
        /// from scratch: OnReset, then SetData, which reloads the FSM. In PanelC the view returns
        /// to the list.
        /// </summary>
        private void OnReturnBtnCallBack()
        {
            switch (m_panelState)
            {
                case PanelState.PanelA:
                    Close();
                    break;
                case PanelState.PanelB:
                    m_messageHistoryPanel.OnReset();
                    m_messageHistoryPanel.SetActive(false);
                    m_showMessageBox.OnReset();
                    ClearList();
                    // OnReset must run before SetData: it destroys the old FSM, empties the queues
                    // and sets m_first back to true before the new load.
                    OnReset();
                    SetData();
                    m_panelState = PanelState.PanelA;
                    m_npcIconBtn.SetActive(true);
                    break;
                case PanelState.PanelC:
                    OnIconClickCallBack();
                    break;
            }
        }
       

        /// <summary>
        /// Called by a MessagePanelItem for a finished conversation. It switches to PanelC and
        /// replaces the log with that conversation's saved history. The input bar is cleared, with
        /// its send button disabled and the img_gray_down overlay shown.
        /// </summary>
        internal void OnHistoryItemCallback(DialogInfo info)
        {
            m_panelState = PanelState.PanelC;
            m_showMessageBox.OnReset();
            m_inputBox.Init();
            m_inputBox.SetImgSign(false);
            m_inputBox.SetInputState(true);
            MessageHistory messageHistory = m_socialProfile.FindMessageHistoryBySocialId(info.socialId);
            m_showMessageBox.SetData(messageHistory);

            m_messageHistoryPanel.OnReset();
            m_messageHistoryPanel.SetActive(false);
        }
        #endregion

        /// <summary>
        /// Returns the form to a blank state: no FSM, no running coroutine, empty queues, m_first
        /// set to true, PanelA, group2 back at its captured position, and pooled bubbles and
        /// options released. OnClose and the PanelB branch of the back button rely on it.
        /// </summary>
        private void OnReset()
        {
            if (m_messageDialogFsm != null)
            {
                UnityEngine.Object.Destroy(m_messageDialogFsm);
                m_messageDialogFsm = null;
            }
            if (m_coroutine != null)
            {
                this.StopCoroutine(m_coroutine);
                m_coroutine = null;
            }
            m_historyItems.Clear();
            m_queue.Clear();
            m_first = true;
            m_panelState = PanelState.PanelA;
            m_group2.transform.localPosition = m_group2Transform;
            m_showMessageBox.OnReset();
            m_inputBox.OnReset();
            ClearList();
            m_isChangeState = false;
            m_isShow = true;
            m_imgBg3.SetActive(false);
            m_animationPlay = false;
        }

        #region 枚举定义
        /// <summary>
        /// Kind of the last dialog event received from the FSM.
        /// </summary>
        public enum FsmState
        {
            Init,
            NpcTalk,
            Select,
            SelfTalk,
            Finish
        }

        /// <summary>
        /// Topic picker tab. In TopicInputInfo.CreateItemByType, Plot shows dialogue_type 1 and
        /// Daily shows dialogue_type 2, while None means no tab has been built yet.
        /// </summary>
        public enum PagType
        {
            None,
            Daily,
            Plot,
        }

        /// <summary>
        /// Which view the phone screen shows. The meaning of each value is noted on m_panelState.
        /// </summary>
        public enum PanelState
        {
            PanelA,
            PanelB,
            PanelC,
        }
        #endregion

        #region 内部类
        /// <summary>
        /// Bottom input bar. Its Send button stays disabled until SetData supplies a chosen option.
        /// A tap on the bar raises OnInputClickCallBack, and Send raises OnSendClickCallBack with
        /// the stored option index.
        /// </summary>
        public class InputBox : MonoBehaviour
        {
            [UIChild("img_white_down")]
            public Image m_imgBg;
            [UIChild("img_gray_down")]
            public Image m_imgBg2;
            [UIChild("txt_options3")]
            public Text m_txtMessage;
            [UIChild("btn_enter")]
            public Button m_sendBtn;
            /// <summary>
            /// 是否未读状态
            /// </summary>
            [UIChild("img_topic")]
            public Image m_imgNoSign;
            /// <summary>
            /// 是否未读状态
            /// </summary>
            [UIChild("img_topic2", false)]
            public Image m_imgSign;
            [UIChild("img_red_point2")]
            public Image m_imgRedPoint;
            /// <summary>
            /// 点击的选项
            /// </summary>
            private int m_index;
            /// <summary>
            /// 点击输入框
            /// </summary>
            public event Action OnInputClickCallBack;
            /// <summary>
            /// 点击发送
            /// </summary>
            public event Action<int> OnSendClickCallBack;

            private void Awake()
            {
                // Fills the UIChild fields, so it must run before any of them is used below.
                MonoBehaviourEx.BindUIChildren(this);
               
                //点击输入栏
                m_imgBg.raycastTarget = true;
                UGUIExtend.AddClickListener(m_imgBg, OnBgClickCallBack);
                //点击发送
                m_sendBtn.onClick.AddListener(OnSendBtnClickCallBack);
                // Starts disabled, so nothing can be sent before an option is chosen.
                m_sendBtn.interactable = false;

            }

            internal void Init()
            {
                m_txtMessage.text = string.Empty;
                m_sendBtn.interactable = false;
            }

            /// <summary>
            /// Shows or hides the img_topic2 sign, which the parent turns on when player-started
            /// topics are waiting.
            /// </summary>
            internal void SetImgSign(bool isSend)
            {
                m_imgSign.SetActive(isSend);
            }

            /// <summary>
            /// Stores the option index, enables Send and shows the text cut to 25 characters plus
            /// "...". For example, a 30-character option shows its first 25 characters followed by
            /// "...", 28 in all. The length counts UTF-16 units.
            /// </summary>
            internal void SetData(int i, string message)
            {
                m_index = i;
                m_sendBtn.interactable = true;
                if (message.Length > 25)
                {
                    message = message.Substring(0, 25) + "...";
                }
                m_txtMessage.text = message;
            }

            /// <summary>
            /// Toggles the img_gray_down overlay. Passing false also resets the text to "Reply...",
            /// which replaces any chosen option's text.
            /// </summary>
            internal void SetInputState(bool isShow)
            {
                m_imgBg2.SetActive(isShow);
                if (!isShow)
                {
                    m_txtMessage.text = "Reply...";
                }
            }

            private void OnBgClickCallBack()
            {
                if (OnInputClickCallBack == null)
                    return;
                OnInputClickCallBack();
            }
            /// <summary>
            /// Reports the stored index, then clears the text and disables Send, so one choice
            /// cannot be sent twice.
            /// </summary>
            private void OnSendBtnClickCallBack()
            {
                if (OnSendClickCallBack != null)
                    OnSendClickCallBack(m_index);
                m_txtMessage.text = string.Empty;
                m_sendBtn.interactable = false;
            }

            /// <summary>
            /// Always disables Send. The default clears the text; passing false leaves "Reply..."
            /// instead, which is what closing the options panel uses.
            /// </summary>
            internal void OnReset(bool resetStart = true)
            {
                m_sendBtn.interactable = false;
                m_txtMessage.text = string.Empty;
                if (!resetStart)
                {
                    m_txtMessage.text = "Reply...";
                }
            }
        }
        /// <summary>
        /// Topic picker with two tabs, Plot and Daily, in one toggle group. Each tab rebuilds the
        /// bubble list from the DialogInfos whose SocialConfig dialogue_type matches the tab.
        /// SetData always opens on the Plot tab, and a bubble click is passed up as
        /// OnItemClickCallBack.
        /// </summary>
        public class TopicInputInfo : MonoBehaviour
        {
            #region 属性和变量
            [UIChild("topics2", typeof(ToggleGroup))]
            public ToggleGroup m_toggleGroup;
            [UIChild("tog_daily")]
            public Toggle m_toggleDaily;
            [UIChild("tog_plot")]
            public Toggle m_togglePlot;
            [UIChild("txt_daily")]
            public Text m_txtDaily;
            [UIChild("txt_plot")]
            public Text m_txtPlot;
            [UIChild("img_red_point2", false)]
            public Image m_imgRedPoint;
            [UIChild("Content")]
            public RectTransform m_content;
            [UIChild("bubble", 0, false, typeof(BubbleItem))]
            public BubbleItem m_BubbleItemPrefab;


            /// <summary>
            /// The tab whose list is currently built. The tab callbacks skip the rebuild while it
            /// already matches.
            /// </summary>
            private PagType m_curPagType;
            private List<BubbleItem> m_bubbleItemItems = new List<BubbleItem>();
            private List<DialogInfo> m_dialogInfos = new List<DialogInfo>();
            private Color m_selectColor;
            private Color m_noSelectColor;
            /// <summary>
            /// 选项点击事件
            /// </summary>
            public event Action<DialogInfo> OnItemClickCallBack;
            #endregion

            private void Awake()
            {
                MonoBehaviourEx.BindUIChildren(this);
                // Anchors and pivot are moved to the top-left so that CreateItemByType can stack
                // items by a negative y offset from the top of the content.
                m_BubbleItemPrefab.transform.RectTransform().anchorMax = new Vector2(0,1);
                m_BubbleItemPrefab.transform.RectTransform().anchorMin = new Vector2(0, 1);
                m_BubbleItemPrefab.transform.RectTransform().pivot = new Vector2(0, 1);
                // The colours are taken from the texts' initial look: the Plot text's colour is
                // treated as selected and the Daily text's colour as unselected.
                m_selectColor = m_txtPlot.color;
                m_noSelectColor = m_txtDaily.color;
                // With switch-off disabled, once one tab is on, clicking it again cannot leave
                // both tabs off.
                m_toggleGroup.allowSwitchOff = false;
                m_toggleDaily.image.raycastTarget = true;
                m_togglePlot.image.raycastTarget = true;
                m_toggleDaily.isOn = false;
                m_togglePlot.isOn = false;
                m_toggleDaily.group = m_toggleGroup;
                m_togglePlot.group = m_toggleGroup;
                m_toggleDaily.onValueChanged.AddListener(OnDailyCallBack);
                m_togglePlot.onValueChanged.AddListener(OnPlotCallBack);
            }
            /// <summary>
            /// Shows the given topics on the Plot tab. m_curPagType is reset to None so the Plot
            /// callback rebuilds even if Plot was the last tab shown.
            /// </summary>
            internal void SetData(List<DialogInfo> dialogInfos)
            {
                m_txtPlot.color = m_noSelectColor;
                m_txtDaily.color = m_noSelectColor;
                m_dialogInfos = dialogInfos;
                m_imgRedPoint.SetActive(false);
                m_curPagType = PagType.None;
                // Setting isOn to true on a toggle that is already on raises no onValueChanged, so
                // the callback is invoked by hand in that case.
                if (m_togglePlot.isOn)
                {
                    m_togglePlot.onValueChanged.Invoke(true);
                }
                else
                {
                    m_togglePlot.isOn = true;
                }
            }

            private void ClearList()
            {
                for (int i = 0; i < m_bubbleItemItems.Count; i++)
                {
                    m_bubbleItemItems[i].OnReset();
                    GameEntry.GOPool.ReleaseObject(m_bubbleItemItems[i].gameObject);
                }
                m_bubbleItemItems.Clear();
            }

            /// <summary>
            /// 初始化top3个列表  
            /// </summary>
            /// <param name="type"></param>
            private void CreateItemByType(int type)
            {
                // Bubbles are stacked top-down by a fixed step of ItemHight (107). For example,
                // three matching topics sit at y 0, -107 and -214, and the content height becomes
                // 321. Entries with no SocialConfig record are skipped.
                ClearList();
                int allhight = 0;
                for (int i = 0; i < m_dialogInfos.Count; i++)
                {
                    var record = SocialConfig.FindConfigByid(m_dialogInfos[i].socialId);
                    if (record != null && type == record.dialogue_type)
                    {
                        BubbleItem item = GameEntry.GOPool.GetGameObjectByPrefab(m_BubbleItemPrefab);
                        item.transform.SetParent(m_content.transform);
                        item.transform.localPosition = new Vector3(m_BubbleItemPrefab.transform.localPosition.x, -allhight, 0);
                        item.transform.localScale = Vector3.one;
                        item.SetActive(true);
                        item.OnBubbleItemClickCallBack -= OnBubbleClickCallBasck;
                        item.OnBubbleItemClickCallBack += OnBubbleClickCallBasck;
                        item.SetData(m_dialogInfos[i], m_curPagType);
                        m_bubbleItemItems.Add(item);
                        allhight += item.ItemHight;
                    }
                }
                // Content height is set to the stack total so the scroll range fits the list
                // exactly, or 0 when nothing matches.
                m_content.sizeDelta = new Vector2(m_content.sizeDelta.x, allhight);
            }
            
            private void OnBubbleClickCallBasck(DialogInfo dialogInfo)
            {
                if (OnItemClickCallBack == null)
                    return;
                OnItemClickCallBack(dialogInfo);
            }

            /// <summary>
            /// The text colour follows the toggle both ways. The list is rebuilt only when Daily
            /// turns on and was not already the built tab, and the red point is hidden then.
            /// </summary>
            private void OnDailyCallBack(bool isSelect)
            {
                m_txtDaily.color = isSelect ? m_selectColor : m_noSelectColor;
                if (isSelect)
                {
                    if (m_curPagType == PagType.Daily)
                        return;
                    CreateItemByType(2);
                    m_curPagType = PagType.Daily;
                    m_imgRedPoint.SetActive(false);
                }
            }

            /// <summary>
            /// Same as the Daily callback, for dialogue_type 1 and without the red point.
            /// </summary>
            private void OnPlotCallBack(bool isSelect)
            {
                m_txtPlot.color = isSelect ? m_selectColor : m_noSelectColor;
                if (isSelect)
                {
                    if (m_curPagType == PagType.Plot)
                        return;
                    CreateItemByType(1);
                    m_curPagType = PagType.Plot;
                }
            }

            /// <summary>
            /// Returns every bubble to the pool and clears the topic list, leaving no tab marked as
            /// built.
            /// </summary>
            internal void OnReset()
            {
                for (int i = 0; i < m_bubbleItemItems.Count; i++)
                {
                    m_bubbleItemItems[i].OnReset();
                    GameEntry.GOPool.ReleaseObject(m_bubbleItemItems[i].gameObject);
                }
                m_bubbleItemItems.Clear();

                m_dialogInfos.Clear();
                m_curPagType = PagType.None;
            }
        }
        /// <summary>
        /// One answer option in the options grid. A click on its background reports the option
        /// index and the localized text set by SetData.
        /// </summary>
        public class SelectItem : MonoBehaviour
        {
            #region 属性和变量
            [UIChild("img_purple_box")]
            public Image m_imgBg;
            [UIChild("txt_options")]
            public Text m_txtMessage;

            private string m_message;
            private int m_index;
            /// <summary>
            /// 选项点击事件
            /// </summary>
            public event Action<int, string> OnItemClickCallBack;
            #endregion

            private void Awake()
            {
                MonoBehaviourEx.BindUIChildren(this);
                m_imgBg.raycastTarget = true;
                UGUIExtend.AddClickListener(m_imgBg, OnBgClickCallBack);
            }
            internal void SetData(int index,string message)
            {
                m_index = index;
                m_message = message;
                m_txtMessage.text = m_message;
            }

            private void OnBgClickCallBack()
            {
                if (OnItemClickCallBack == null)
                    return;
                OnItemClickCallBack(m_index, m_message);
            }
            /// <summary>
            /// Only the text is cleared. The index is overwritten by the next SetData.
            /// </summary>
            internal void OnReset()
            {
                m_message = null;
            }
        }
        /// <summary>
        /// One topic entry in the picker. A click reports its DialogInfo only after SetData has
        /// stored one.
        /// </summary>
        public class BubbleItem : MonoBehaviour
        {
            #region 属性和变量
            [UIChild("img_white2")]
            public Image m_imgBg;
            [UIChild("img_bubble")]
            public Image m_imgIcon;
            [UIChild("img_red_point2")]
            public Image m_imgRedPoint;
            [UIChild("txt_options2")]
            public Text m_txtMessage;

            private DialogInfo m_dialogInfo;
            public event Action<DialogInfo> OnBubbleItemClickCallBack;
            #endregion

            /// <summary>
            /// Fixed row height that TopicInputInfo uses as its stacking step.
            /// </summary>
            public int ItemHight { get { return 107; } }

            private void Awake()
            {
                MonoBehaviourEx.BindUIChildren(this);
                m_imgBg.raycastTarget = true;
                UGUIExtend.AddClickListener(m_imgBg, OnBgClickCallBack);
            }

            /// <summary>
            /// A null dialogInfo leaves the item showing whatever it had before. Otherwise the
            /// label is the localized SocialConfig name and the red point is hidden.
            /// </summary>
            public void SetData(DialogInfo dialogInfo, PagType type)
            {
                if (dialogInfo == null)
                    return;
               
                m_dialogInfo = dialogInfo;
                var record = SocialConfig.FindConfigByid(dialogInfo.socialId);
                m_txtMessage.text = record.name.GetLanguage();
                m_imgRedPoint.SetActive(false);
            }
            private void OnBgClickCallBack()
            {
                if (m_dialogInfo != null)
                {
                    if (OnBubbleItemClickCallBack != null)
                    {
                        OnBubbleItemClickCallBack(m_dialogInfo);
                    }
                }
            }

            internal void OnReset()
            {
                m_dialogInfo = null;
            }
        }
        /// <summary>
        /// Chat log. Bubbles and divider lines are placed by hand below a running height,
        /// m_contentHight, which starts at 80. After each addition the content is resized to that
        /// height and scrolled by SetContentPos. Every object comes from GOPool and is released in
        /// OnReset.
        /// </summary>
        public class ShowInfoBox : MonoBehaviour
        {
            [UIChild("sv_message")]
            public ScrollRect m_scrollRect;
            [UIChild("Content")]
            public RectTransform m_content;
            [UIChild("npc", 0, false, typeof(CharItemA))]
            public CharItemA m_charItemAPerfab;
            [UIChild("my", 0, false, typeof(CharItemB))]
            public CharItemB m_charItemBPerfab;
            [UIChild("txt_name")]
            public Text m_txtName;
            [UIChild("img_line2", false)]
            public Image m_imglinePrefab;

            private int m_contentHight;
            private List<CharItemA> m_charItemAs = new List<CharItemA>();
            private List<CharItemB> m_charItemBs = new List<CharItemB>();
            private List<GameObject> m_imglines = new List<GameObject>();

            private void Awake()
            {
                MonoBehaviourEx.BindUIChildren(this);
                // With the pivot at the top, anchoredPosition.y is the scroll offset measured from
                // the top of the content.
                m_content.RectTransform().SetPivotAndStayPosition(Vector2.up);
                m_charItemAPerfab.transform.RectTransform().SetAnchorAndStayPosition(Vector2.up, Vector2.one);
                m_charItemAPerfab.transform.RectTransform().SetPivotAndStayPosition(Vector2.up);
                m_charItemAPerfab.transform.RectTransform().anchoredPosition = Vector3.zero;
                // The prefabs are anchored along the top edge and stretched to the content width.
                // A width delta of 0 means full width, and the current height is kept.
                m_charItemAPerfab.transform.RectTransform().sizeDelta = new Vector2(0, m_charItemAPerfab.transform.RectTransform().rect.height);


                m_charItemBPerfab.transform.RectTransform().SetAnchorAndStayPosition(Vector2.up, Vector2.one);
                m_charItemBPerfab.transform.RectTransform().SetPivotAndStayPosition(Vector2.up);
                m_charItemBPerfab.transform.RectTransform().anchoredPosition = Vector3.zero;
                m_charItemBPerfab.transform.RectTransform().sizeDelta = new Vector2(0, m_charItemAPerfab.transform.RectTransform().rect.height);

                m_imglinePrefab.transform.RectTransform().SetAnchorAndStayPosition(Vector2.up, Vector2.one);
                m_imglinePrefab.transform.RectTransform().SetPivotAndStayPosition(Vector2.up);
                m_imglinePrefab.transform.RectTransform().anchoredPosition = Vector2.zero;
                m_imglinePrefab.transform.RectTransform().sizeDelta = new Vector2(0, Mathf.Abs(m_imglinePrefab.transform.RectTransform().rect.height));
            }
           
            /// <summary>
            /// Resets the running height to 80 and shows the role's localized name, looked up by id
            /// in RoleConfig.
            /// </summary>
            internal void Init(int npcNameId)
            {
                m_contentHight = 80;
                var record = RoleConfig.FindConfigByid(npcNameId);
                m_txtName.text = record.name.GetLanguage();
            }

            /// <summary>
            /// Replays a saved history in order. NpcId 0 draws a player bubble; any other id draws
            /// a fully shown NPC bubble with no typing delay.
            /// </summary>
            internal void SetData(MessageHistory history)
            {
                for (int i = 0; i < history.MessageHistoryItems.Count; i++)
                {
                    if (history.MessageHistoryItems[i].NpcId == 0)
                    {
                        CreateCharItemB(history.MessageHistoryItems[i]);
                    }
                    else
                    {
                        CreateCharItemA(history.MessageHistoryItems[i]);
                    }
                }
            }

            internal void SetLine()
            {
                CreateLine();
            }

            /// <summary>
            /// Sets the content height to the running total, then scrolls. Above 1093 (1100 - 7)
            /// the content is moved up by the excess: a height of 1500 gives y 407, while 900 gives
            /// y 0, which keeps the content at the top.
            /// </summary>
            private void SetContentPos()
            {
                m_content.sizeDelta = new Vector2(m_content.sizeDelta.x, m_contentHight);
                if (m_contentHight > 1100 - 7)
                {
                    m_content.anchoredPosition = new Vector2(m_content.anchoredPosition.x, m_contentHight - 1100 + 7);
                }
                else
                {
                    m_content.anchoredPosition = Vector2.zero;
                }
            }

            /// <summary>
            /// Draws an NPC bubble at the current bottom and advances the height by the bubble
            /// height plus a 40 gap. With isStart false, the bubble shows the typing hint and later
            /// needs OnShow and ChangedContentSize.
            /// </summary>
            internal CharItemA CreateCharItemA(MessageHistoryItem item,bool isStart = true)
            {
                CharItemA charItem = GameEntry.GOPool.GetGameObjectByPrefab(m_charItemAPerfab);
                charItem.transform.SetParent(m_content.transform);
                charItem.transform.localScale = Vector3.one;
                charItem.transform.localPosition = Vector3.zero;
              
                charItem.transform.RectTransform().anchoredPosition = new Vector3(0, -m_contentHight);
                // The height is taken from the CharItemB prefab. SetData then sizes the bubble
                // background that GetHight reads.
                charItem.transform.RectTransform().sizeDelta = new Vector3(0, m_charItemBPerfab.transform.RectTransform().rect.height);
                charItem.SetActive(true);
                charItem.SetData(item, isStart);
                m_contentHight += (charItem.GetHight() + 40);
                m_charItemAs.Add(charItem);
                // An NPC reply marks the latest player bubble as read.
                if (m_charItemBs.Count > 0)
                {
                    m_charItemBs[m_charItemBs.Count - 1].SetDataReadSgin(true);
                }
                SetContentPos();
                return charItem;
            }

            /// <summary>
            /// Adds the growth of a bubble revealed after its typing hint, less 70, then rescrolls.
            /// </summary>
            internal void ChangedContentSize(CharItemA itemA)
            {
                m_contentHight += (itemA.GetHight() - 60 - 10);
                SetContentPos();
            }

            /// <summary>
            /// Draws a player bubble at the current bottom, advancing the height by the bubble
            /// height plus 40. sgin sets the read mark: OnServerResponseCallBack passes true, while
            /// history replay leaves it false until an NPC bubble follows.
            /// </summary>
            internal void CreateCharItemB(MessageHistoryItem item,bool sgin = false)
            {
                CharItemB charItem = GameEntry.GOPool.GetGameObjectByPrefab(m_charItemBPerfab);
                charItem.transform.SetParent(m_content.transform);
                charItem.transform.localScale = Vector3.one;
                charItem.transform.localPosition = Vector3.zero;
                charItem.transform.RectTransform().anchoredPosition = new Vector3(0,-m_contentHight);
                charItem.transform.RectTransform().sizeDelta = new Vector3(0, m_charItemBPerfab.transform.RectTransform().rect.height);
                charItem.SetActive(true);
                charItem.SetData(item);
                charItem.SetDataReadSgin(sgin);
                m_contentHight += (charItem.GetHight() + 40);
                m_charItemBs.Add(charItem);
                SetContentPos();
            }

            /// <summary>
            /// Adds a divider with 80 units of space above and below it. For example, a running
            /// height of 300 puts the line at y -380 and leaves the height at 460. The parameter is
            /// not read.
            /// </summary>
            internal void CreateLine(bool v = true)
            {
                m_contentHight += 80;
                GameObject line = GameEntry.GOPool.GetGameObjectByPrefab(m_imglinePrefab.gameObject);
                line.transform.SetParent(m_content.transform);
                line.transform.localScale = Vector3.one;
                line.transform.localPosition = new Vector3(0, -m_contentHight, 0);
                line.transform.RectTransform().sizeDelta = new Vector2(0, 2);
                line.SetActive(true);
                m_contentHight += 80;
                m_imglines.Add(line);
                SetContentPos();
            }

            /// <summary>
            /// Releases every line and bubble back to the pool, zeroes the content size and
            /// restarts the running height at 80, matching Init.
            /// </summary>
            internal void OnReset()
            {
                for (int i = 0; i < m_imglines.Count; i++)
                {
                    GameEntry.GOPool.ReleaseObject(m_imglines[i].gameObject);
                }
                m_imglines.Clear();

                for (int i = 0; i < m_charItemAs.Count; i++)
                {
                    GameEntry.GOPool.ReleaseObject(m_charItemAs[i].gameObject);
                }
                m_charItemAs.Clear();

                for (int i = 0; i < m_charItemBs.Count; i++)
                {
                    GameEntry.GOPool.ReleaseObject(m_charItemBs[i].gameObject);
                }
                m_charItemBs.Clear();
                m_content.sizeDelta = Vector2.zero;
                m_contentHight = 80;
            }
           
        }

        /// <summary>
        /// npc自动生成出的信息
        /// </summary>
        public class CharItemA : MonoBehaviour
        {
            [UIChild("img_npc_head")]
            public Image m_imgIcon;
            [UIChild("img_npc_box")]
            public Image m_imgBg;
            [UIChild("img_npc_arrrow")]
            public Image m_imgSign;
            [UIChild("txt_npcspeak")]
            public Text m_txtMassage;
            [UIChild("txt_npcspeak",typeof(ContentSizeFitter))]
            public ContentSizeFitter m_contentSizeFitter;

            private string m_hint;
            private string m_message;
            /// <summary>
            /// Measured text height at or below this value is laid out as one line; anything taller
            /// is laid out as wrapped text of width m_txtWidth.
            /// </summary>
            private float m_txtHight = 31;
            private float m_txtWidth = 413.6f;
            private bool m_playAnimation;
            private float m_time;
            /// <summary>
            /// Interval in seconds between steps of the typing dots.
            /// </summary>
            private float m_configTime = 0.2f;
            /// <summary>
            /// Dot count for the typing hint, cycling 1, 2, 3. It is not reset by SetData, so a
            /// pooled bubble continues from its last value.
            /// </summary>
            private int  m_count = 1;



            private void Awake()
            {
                MonoBehaviourEx.BindUIChildren(this);
                m_imgBg.rectTransform.SetPivotAndStayPosition(Vector2.up);
                m_txtMassage.rectTransform.SetPivotAndStayPosition(Vector2.up);
                m_contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            }

            /// <summary>
            /// Restores the icon position, stops any running animation and resolves the role icon
            /// from RoleConfig by NpcId. With isShow true, the bubble is sized to the real message.
            /// Otherwise it is sized to the localized "message_reply" hint plus "..." and the dot
            /// animation starts; the real text stays in m_message for OnShow.
            /// </summary>
            internal void SetData(MessageHistoryItem item,bool isShow = true)
            {
                m_imgIcon.rectTransform.anchoredPosition = new Vector2(57, 0);
                m_playAnimation = false;
                m_time = 0;
                m_txtMassage.text = string.Empty;
                m_message = item.LanguageId.GetLanguage();
                var record = RoleConfig.FindConfigByid(item.NpcId);
                m_imgIcon.ChangeSprite(record.icon);
                m_contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                m_contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                m_txtMassage.rectTransform.sizeDelta = new Vector2(m_txtWidth, m_txtHight);
                if (isShow)
                {
                    SetImgSize(m_message);
                }
                else
                {
                    m_hint = "message_reply".GetLanguage();
                    SetImgSize(m_hint + "...");
                    m_playAnimation = true;
                    m_time = 0;
                }
            }

            /// <summary>
            /// Sizes the bubble around the text. The preferred height is measured at the fixed
            /// width of 413.6. If it exceeds 31, the text wraps and the bubble is 473.6 wide and
            /// the height plus 40 tall; a measured height of 62 gives 473.6 by 102. Otherwise the
            /// preferred width is measured instead and the bubble is that width plus 60 wide. A
            /// one-line text 200 wide and 28 tall gives a 260 by 68 bubble. Afterwards the fitter
            /// modes and text size are restored for the next measurement.
            /// </summary>
            private void SetImgSize(string str)
            {
                m_txtMassage.text = str;
                var hight = m_txtMassage.rectTransform.GetPreferredSize(m_contentSizeFitter).y;
                Debug.Log("y==" + hight + "默认长度：" + m_txtHight);

                if (hight > m_txtHight)
                {
                    m_imgBg.rectTransform.sizeDelta = new Vector2(m_txtWidth + 60, hight + 40);
                }
                else
                {
                    m_contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
                    m_contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                    var width = m_txtMassage.rectTransform.GetPreferredSize(m_contentSizeFitter).x + 60;
                    Debug.Log("x==" + width);
                    m_imgBg.rectTransform.sizeDelta = new Vector2(width, hight + 40);

                    m_contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                    m_contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

                    m_txtMassage.rectTransform.sizeDelta = new Vector2(m_txtWidth, m_txtHight);
                }
            }
            /// <summary>
            /// Ends the typing hint and resizes the bubble for the real message. ChangedContentSize
            /// must follow so the log height matches.
            /// </summary>
            internal void OnShow()
            {
                m_playAnimation = false;
                m_time = 0;
                SetImgSize(m_message);
            }

            /// <summary>
            /// While the hint is active, every 0.2 seconds the text shows the hint followed by 1, 2
            /// or 3 dots, cycling back to 1 after 3.
            /// </summary>
            private void Update()
            {
                if (m_playAnimation == true)
                {
                    m_time += Time.deltaTime;
                    if (m_time > m_configTime)
                    {
                        m_time = 0;
                        SetTxtMessageValue(m_count + m_hint.Length);
                        m_count++;
                        if (m_count > 3)
                        {
                            m_count = 1;
                        }
                    }
                }
            }
            /// <summary>
            /// PadRight pads to a total length. For example, a 5-character hint with a length of 7
            /// gets two dots.
            /// </summary>
            private void SetTxtMessageValue(int m_stringCount)
            {
                m_txtMassage.text = m_hint.PadRight(m_stringCount, '.');
            }

            /// <summary>
            /// The bubble background height, truncated to int, which ShowInfoBox uses to advance
            /// its running height.
            /// </summary>
            internal int GetHight()
            {
                return (int)m_imgBg.rectTransform.sizeDelta.y;
            }
        }

        /// <summary>
        /// 玩家输入的信息
        /// </summary>
        public class CharItemB : MonoBehaviour
        {
            [UIChild("img_my_box")]
            public Image m_imgBg;
            [UIChild("img_my_arrow")]
            public Image m_imgSign;
            [UIChild("txt_npcspeak2")]
            public Text m_txtMassage;
            [UIChild("txt_npcspeak2", typeof(ContentSizeFitter))]
            public ContentSizeFitter m_contentSizeFitter;
            [UIChild("img_good1", false)]
            public Image m_imgReadSign;
            [UIChild("img_good2", false)]
            public Image m_imgNoReadSign;
            private float m_txtHight = 33;
            private float m_txtWidth = 414;
            private void Awake()
            {
                MonoBehaviourEx.BindUIChildren(this);
                m_imgBg.rectTransform.SetPivotAndStayPosition(Vector2.up);
                m_txtMassage.rectTransform.SetPivotAndStayPosition(Vector2.up);
                m_contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            }

            internal void SetData(MessageHistoryItem item)
            {
                m_contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                m_contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                // Fixed positions are set on every SetData because SetImgSize may move the
                // background for one-line text.
                m_imgBg.rectTransform.anchoredPosition = new Vector2(-506, 40);
               m_txtMassage.rectTransform.anchoredPosition = new Vector2(-462, 20);
                SetImgSize(item.LanguageId.GetLanguage());
                SetDataReadSgin(false);
            }

            /// <summary>
            /// Same measuring scheme as CharItemA, with a width of 414 and a threshold of 33.
            /// Wrapped text is aligned to the lower left. One-line text is aligned to the lower
            /// right, and its background is pivoted at the bottom-right corner and placed at (207,
            /// -33).
            /// </summary>
            private void SetImgSize(string str)
            {
                m_txtMassage.text = str;
                m_txtMassage.alignment = TextAnchor.LowerLeft;
                var hight = m_txtMassage.rectTransform.GetPreferredSize(m_contentSizeFitter).y;
                Debug.Log("y==" + hight + "默认长度：" + m_txtHight);

                if (hight > m_txtHight)
                {
                    m_imgBg.rectTransform.sizeDelta = new Vector2(m_txtWidth + 60, hight + 40);
                }
                else
                {
                    m_txtMassage.alignment = TextAnchor.LowerRight;
                    m_contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
                    m_contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                    var width = m_txtMassage.rectTransform.GetPreferredSize(m_contentSizeFitter).x + 60;
                    Debug.Log("x==" + width);
                    m_imgBg.rectTransform.pivot = new Vector2(1, 0);
                    m_imgBg.rectTransform.anchoredPosition = new Vector2(207, -33);
                    m_imgBg.rectTransform.sizeDelta = new Vector2(width, hight + 40);

                    m_contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                    m_contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

                    m_txtMassage.rectTransform.sizeDelta = new Vector2(m_txtWidth, m_txtHight);
                }
            }

            /// <summary>
            /// Forces an immediate layout rebuild of the text so the values are current, then
            /// measures each axis: the minimum size when that axis's fitter mode is MinSize,
            /// otherwise the preferred size.
            /// </summary>
            public Vector2 GetPreferredSize()
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(m_txtMassage.rectTransform);
                return new Vector2(HandleSelfFittingAlongAxis(0), HandleSelfFittingAlongAxis(1));
            }
            private float HandleSelfFittingAlongAxis(int axis)
            {
                ContentSizeFitter.FitMode fitting = (axis == 0 ? m_contentSizeFitter.horizontalFit : m_contentSizeFitter.verticalFit);
                if (fitting == ContentSizeFitter.FitMode.MinSize)
                    return LayoutUtility.GetMinSize(m_txtMassage.rectTransform, axis);
                else
                    return LayoutUtility.GetPreferredSize(m_txtMassage.rectTransform, axis);
            }

            /// <summary>
            /// Exactly one of the two marks shows: img_good1 when read, img_good2 when not.
            /// </summary>
            internal void SetDataReadSgin(bool isRead)
            {
                m_imgReadSign.SetActive(isRead);
                m_imgNoReadSign.SetActive(!isRead);
            }

            internal int GetHight()
            {
                return (int)m_imgBg.rectTransform.sizeDelta.y;
            }
        }
  
        /// <summary>
        /// Conversation list for PanelB. It holds one pooled MessagePanelItem per SocialConfig
        /// record whose type is 2 and whose MessageConfig type equals that of the current
        /// conversation, in SocialConfig order.
        /// </summary>
        public class MessageHistoryPanel : MonoBehaviour
        {
            [UIChild("img_grey")]
            public Image m_imgBg;

            [UIChild("history1", 0, false, typeof(MessagePanelItem))]
            public MessagePanelItem m_prefabMessagePanelItem;
            [UIChild("Content")]
            public RectTransform m_content;
            [UIChild("grid_history")]
            public GridLayoutGroup m_gridLayoutGroup;

            private List<MessagePanelItem> m_messagePanelItems = new List<MessagePanelItem>();

            private void Awake()
            {
                MonoBehaviourEx.BindUIChildren(this);
                m_imgBg.raycastTarget = true;
                m_content.SetPivotAndStayPosition(Vector2.up);
            }


            /// <summary>
            /// The current conversation's MessageConfig type selects the role. A null info leaves
            /// the list unchanged.
            /// </summary>
            internal void SetData(DialogInfo info)
            {
                if (info == null)
                    return;
                var record = SocialConfig.FindConfigByid(info.socialId);

                var messageRecord = MessageConfig.FindConfigByid(record.dialogue_id);

                Debug.Log(string.Empty);
                // Null records and records whose type is not 2 are skipped before their
                // MessageConfig is looked up.
                for (int i = 0; i < SocialConfig.Records.Count; i++)
                {
                    if (SocialConfig.Records[i] != null)
                    {
                        if (SocialConfig.Records[i].type == 2)
                        {
                            var type = MessageConfig.FindConfigByid(SocialConfig.Records[i].dialogue_id);
                            if (type.type == messageRecord.type)
                            {
                                CreateItem(SocialConfig.Records[i]);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Placed at zero under the grid, which then positions each item itself.
            /// </summary>
            private void CreateItem(Config.SocialConfig.Record record)
            {
                MessagePanelItem item = GameEntry.GOPool.GetGameObjectByPrefab(m_prefabMessagePanelItem);
                item.transform.SetParent(m_gridLayoutGroup.transform);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.SetActive(true);
                item.SetData(record);
                m_messagePanelItems.Add(item);
            }

            /// <summary>
            /// Clears each item's data before returning it to the pool, so a reused item cannot
            /// open a stale conversation.
            /// </summary>
            internal void OnReset()
            {
                for (int i = 0; i < m_messagePanelItems.Count; i++)
                {
                    m_messagePanelItems[i].OnReset();
                    GameEntry.GOPool.ReleaseObject(m_messagePanelItems[i].gameObject);
                }
                m_messagePanelItems.Clear();
            }
        }
        /// <summary>
        /// One entry in the conversation list. Both lock images are shown unless the player's
        /// DialogInfo for the record exists and is finished. Only then does a click open that
        /// conversation in PanelC.
        /// </summary>
        public class MessagePanelItem : MonoBehaviour
        {
            #region 属性和变量
            [UIChild("img_history_box")]
            public Image m_imgBg;
            [UIChild("txt_history")]
            public Text m_txtHistory;
            [UIChild("img_history_lock")]
            public Image m_imgLockBg;
            [UIChild("img_history_unlock")]
            public Image m_imgLock2;
            #endregion

            public SocialData m_socialData;
            private DialogInfo m_dialogInfo;
            private Config.SocialConfig.Record m_socialConfig;

            private void Awake()
            {
                MonoBehaviourEx.BindUIChildren(this);
                UGUIExtend.AddClickListener(m_imgBg, OnBgClickCallback);
            }

            internal void SetData(Config.SocialConfig.Record socialConfig)
            {
                m_socialData = GameEntry.Data.GetData<SocialData>();
                m_socialConfig = socialConfig;
                m_txtHistory.text = m_socialConfig.name.GetLanguage();
                // May be null when the player has no DialogInfo for this record yet, which keeps
                // the entry locked.
                m_dialogInfo = m_socialData.GetMessageDialogInfoBySocialId(m_socialConfig.id);

                m_imgLock2.transform.localPosition = Vector3.zero;//保险起见一下
                if (m_dialogInfo != null && m_dialogInfo.dialogState == DialogState.finish)
                {
                    m_imgLockBg.SetActive(false);
                    m_imgLock2.SetActive(false);
                }
                else
                {
                    m_imgLockBg.SetActive(true);
                    m_imgLock2.SetActive(true);
                }
            }

            /// <summary>
            /// 获取历史信息
            /// </summary>
            public void OnBgClickCallback()
            {
                // Reaches the open UIAppMessage form through the UI component and hands it the
                // finished conversation.
                if (m_dialogInfo != null && m_dialogInfo.dialogState == DialogState.finish)
                {
                    UIAppMessage uIAppMessage = UIExt.GetUIForm<UIAppMessage>(GameEntry.UI);
                    uIAppMessage.OnHistoryItemCallback(m_dialogInfo);
                }
            }

            /// <summary>
            /// Clearing m_dialogInfo makes clicks on a released item do nothing until SetData runs
            /// again.
            /// </summary>
            internal void OnReset()
            {
                m_dialogInfo = null;
                m_socialConfig = null;
            }
        }
        #endregion
    }
}
