/*
 * Runs a phone-style app form with three tabbed pages (call list, newsfeed and messages) plus one
 * shared popup for picking topics or options. OnInit joins the three toggles into one ToggleGroup.
 * OnOpen subscribes to refresh events, selects the newsfeed tab, and enables the phone and message
 * tabs only when FunctionData reports them unlocked. Each tab callback either fills its nested
 * panel from SocialData or resets and hides it, and m_curPagType stops a repeated selection from
 * rebuilding the same page. Panels take their rows from GameEntry.GOPool and return them on reset,
 * and each newsfeed row loads a PlayMaker FSM template and reacts only to broadcast newsfeed
 * events that carry its own dialogue id.
 */
using GameFramework;
using GameFramework.Event;
using HutongGames.PlayMaker;
using Spine;
using Spine.Unity;
using GarviRio;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Config;
using DalveTec.CustomData;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Language;
using DalveTec.Story.Dialogs;
using DalveTec.Story.Newsfeed;

namespace DalveTec.UI
{
    public class UIApp:UGuiForm
    {
        /// <summary>
        /// Records which page is currently loaded. OnOpen and OnReset write None, so the next
        /// selection of any tab passes the repeat guard in its callback and rebuilds its panel.
        /// </summary>
        public enum PagType
        {
            None,
            Phone,
            Newsfeed,
            Messages
        }
        /// <summary>
        /// Mode of the shared PopoutBox. Newsfeed lists unused topics and inserts the chosen one
        /// into the newsfeed panel. Select lists FSM options and sends the chosen index back as
        /// SelectNewsfeedEventArgs.
        /// </summary>
        public enum MessageType
        {
            Newsfeed,//Tips相关的UI
            Select,//分支选项相关的UI
        }
        #region 头部和toggles
        [UIChildAttribute("img_grey")]
        public Image m_imgBg;
        [UIChildAttribute("btn_back")]
        public Button m_returnBtn;
        [UIChildAttribute("group2", typeof(ToggleGroup))]
        public ToggleGroup m_toggleGroup;
        [UIChildAttribute("tog_phone")]
        public Toggle m_togglePhone;
        [UIChildAttribute("txt_phone")]
        public Text m_txtPhone;
        /// <summary>
        /// The three red-point images share the child name img_red_point2 and differ only by the
        /// numeric argument 0, 1 and 2.
        /// </summary>
        [UIChildAttribute("img_red_point2", 0, typeof(Image))]
        public Image m_redPhonePoint;
        [UIChildAttribute("tog_new")]
        public Toggle m_toggleNewsFeed;
        [UIChildAttribute("txt_new")]
        public Text m_txtoments;
        [UIChildAttribute("img_red_point2", 1, typeof(Image))]
        public Image m_redMomentsPoint;
        [UIChildAttribute("tog_message")]
        public Toggle m_toggleMessage;
        [UIChildAttribute("txt_message")]
        public Text m_txtMessage;
        [UIChildAttribute("img_red_point2", 2, typeof(Image))]
        public Image m_redMessagePoint;
        #endregion

        /// <summary>
        /// A lock image is shown whenever its matching toggle is disabled because that function is
        /// still locked. OnOpen keeps each image and its toggle in opposite states.
        /// </summary>
        [UIChildAttribute("img_lock", 0)]
        private Image m_imgLockPhone;
        [UIChildAttribute("img_lock", 1)]
        private Image m_imgLockMessage;

        

        #region 主页信息
        /// <summary>
        /// The three page panels are shown and filled only by the tab callbacks. None of them loads
        /// data on its own.
        /// </summary>
        [UIChildAttribute("news", 0, typeof(NewsFeedBoxInfo))]
        public NewsFeedBoxInfo m_newsfeedBoxInfo;
        [UIChildAttribute("recents", 0, typeof(PhoneInfo))]
        public PhoneInfo m_phoneInfo;
        [UIChildAttribute("messages", 0, typeof(MessagesInfo))]
        public MessagesInfo m_messagesInfo;
        /// <summary>
        /// One popup instance serves the whole form. It is passed to the newsfeed panel and from
        /// there to each newsfeed row, so whichever caller fills it last decides its mode and
        /// contents.
        /// </summary>
        [UIChildAttribute("moment", 0, typeof(PopoutBox))]
        public PopoutBox m_popoutBoxInfo;
        #endregion

        #region 成员变量
        /// <summary>
        /// Both colors are read once in OnInit from the labels' starting colors. The message
        /// label's starting color becomes the highlight and the phone label's becomes the plain
        /// color, so editing either label in the layout changes the colors of all three tabs.
        /// </summary>
        private Color m_selectColor;
        private Color m_noSelectColor;
        /// <summary>
        /// Guard value for the tab callbacks. A true event for the page already recorded here
        /// returns without rebuilding anything.
        /// </summary>
        private PagType m_curPagType=PagType.None;
        private SocialData m_socialProfile;
        #endregion

       

        #region 界面操作

        /// <summary>
        /// Runs once per form instance. It wires the back button and the three toggles, and it
        /// reads the two label colors before OnOpen overwrites any of them.
        /// </summary>
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_imgBg.raycastTarget = true;
            m_returnBtn.onClick.AddListener(OnReturnCallBack);
            m_selectColor = m_txtMessage.color;
            m_noSelectColor = m_txtPhone.color;
            // With switch-off disallowed, the group keeps one tab selected. Switching tabs raises
            // false on the old toggle and true on the new one, which hides one panel and fills the
            // other.
            m_toggleGroup.allowSwitchOff = false;
            //在左侧列表设置三个toggle的值
            m_togglePhone.image.raycastTarget = true;
            m_toggleNewsFeed.image.raycastTarget = true;
            m_toggleMessage.image.raycastTarget = true;
            // All toggles start off, so the first isOn = true in OnOpen is a real change and
            // raises onValueChanged.
            m_togglePhone.isOn = false;
            m_toggleNewsFeed.isOn = false;
            m_toggleMessage.isOn = false;
            m_togglePhone.group = m_toggleGroup;
            m_toggleNewsFeed.group = m_toggleGroup;
            m_toggleMessage.group = m_toggleGroup;
            m_togglePhone.onValueChanged.AddListener(OnClickPhoneCallBack);
            m_toggleNewsFeed.onValueChanged.AddListener(OnClickNewsfeedCallBack);
            m_toggleMessage.onValueChanged.AddListener(OnClickMessageCallBack);
            // Only the phone and message panels are hidden here. The newsfeed panel's visibility
            // is set by its own callback when OnOpen selects that tab.
            m_phoneInfo.SetActive(false);
            m_messagesInfo.SetActive(false);
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Each subscription here has a matching Unsubscribe in OnClose, so these handlers run
            // only while the form is open.
            GameEntry.Event.Subscribe(UIAppMessageCloseEventArgs.EventID, OnUIAppMessageClose);
            GameEntry.Event.Subscribe(UIAppPhoneCloseEventArgs.EventID, OnUIAppPhoneClose);
            GameEntry.Event.Subscribe(UpdateNewsfeedEventArgs.EventID, OnUpdateNewsfeedCallback);
            m_txtMessage.color = m_noSelectColor;
            m_txtoments.color = m_noSelectColor;
            m_txtPhone.color = m_noSelectColor;
            // Cleared so the newsfeed callback below does not treat the page as already loaded and
            // return early.
            m_curPagType = PagType.None;
            // Setting isOn to true on a toggle that is already on raises no onValueChanged event.
            // In that case the event is invoked by hand so the newsfeed page still gets filled;
            // otherwise assigning isOn raises it.
            if (m_toggleNewsFeed.isOn)
            {
                m_toggleNewsFeed.onValueChanged.Invoke(true);
                
            }
            else
            {
                m_toggleNewsFeed.isOn = true;
            }
            //显示图标
            //邮箱
            m_toggleMessage.enabled= GameEntry.CustomData.GetCustomData<FunctionData>().IsUnlock(FunctionUnlockConfig_Type.message);
            m_imgLockMessage.enabled = !m_toggleMessage.enabled;
            //打电话
            m_togglePhone.enabled = GameEntry.CustomData.GetCustomData<FunctionData>().IsUnlock(FunctionUnlockConfig_Type.telephone);
            m_imgLockPhone.enabled = !m_togglePhone.enabled;
        }

        /// <summary>
        /// Unsubscribes the three refresh events. OnReset then returns every pooled row and clears
        /// the toggles and the page type, so the next OnOpen starts empty.
        /// </summary>
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(UIAppMessageCloseEventArgs.EventID, OnUIAppMessageClose);
            GameEntry.Event.Unsubscribe(UIAppPhoneCloseEventArgs.EventID, OnUIAppPhoneClose);
            GameEntry.Event.Unsubscribe(UpdateNewsfeedEventArgs.EventID, OnUpdateNewsfeedCallback);
            OnReset();
        }

        /// <summary>
        /// Runs when the message form reports it has closed. The list is rebuilt so each row's
        /// preview matches the latest message history.
        /// </summary>
        private void OnUIAppMessageClose(object sender, GameEventArgs e)
        {
            m_messagesInfo.OnReset();
            m_messagesInfo.SetData();
        }

        /// <summary>
        /// Same rebuild for the call list after the phone form closes, so each row's call icon
        /// matches its dialog's event state.
        /// </summary>
        private void OnUIAppPhoneClose(object sender, GameEventArgs e)
        {
            m_phoneInfo.OnReset();
            m_phoneInfo.SetData();
        }

        /// <summary>
        /// Changes the add button only while the newsfeed panel is active and enabled. SetBtnState
        /// makes the button clickable again after PopoutBox disabled it while inserting a new post.
        /// </summary>
        private void OnUpdateNewsfeedCallback(object sender, GameEventArgs e)
        {
            if (m_newsfeedBoxInfo.isActiveAndEnabled)
            {
                m_newsfeedBoxInfo.SetBtnState();
            }
        }

        /// <summary>
        /// 返回游戏
        /// </summary>
        private void OnReturnCallBack()
        {
            // Closing the form runs OnClose, which unsubscribes and resets all panels.
            Close();
        }

        /// <summary>
        /// 切换手机界面
        /// </summary>
        /// <param name="isSelect"></param>
        private void OnClickPhoneCallBack(bool isSelect)
        {
            // The label color follows the toggle state both ways and is set before the repeat
            // guard, so it updates even when no rebuild happens.
            m_txtPhone.color = isSelect ? m_selectColor : m_noSelectColor;
            if (isSelect)
            {
                // A second true for the page already in m_curPagType returns here and keeps the
                // existing rows instead of rebuilding them.
                if (m_curPagType == PagType.Phone)
                {
                    return;
                }
                m_curPagType = PagType.Phone;
                m_phoneInfo.SetActive(isSelect);
                // SetData resets the panel itself before creating rows, so it is safe to call on a
                // panel that is already filled.
                m_phoneInfo.SetData();
            }
            else
            {
                // Rows go back to the pool before the panel is hidden. m_curPagType is left as it
                // is, and the next tab callback overwrites it.
                m_phoneInfo.OnReset();
                m_phoneInfo.SetActive(isSelect);
            }

        }

        /// <summary>
        /// 切换朋友圈界面
        /// </summary>
        /// <param name="isSelect"></param>
        private void OnClickNewsfeedCallBack(bool isSelect)
        {
            m_txtoments.color = isSelect ? m_selectColor : m_noSelectColor;
            if (isSelect)
            {
                if (m_curPagType == PagType.Newsfeed)
                {
                    return;
                }
                m_curPagType = PagType.Newsfeed;
                m_newsfeedBoxInfo.SetActive(isSelect);
                // The load-finished callback passed here does nothing. The panel still calls it
                // once every row reports that its avatar sprite has loaded.
                m_newsfeedBoxInfo.SetData(m_popoutBoxInfo, () => {
                });
            }
            else
            {
                // Leaving the newsfeed tab removes the panel's size-change subscription and
                // returns all newsfeed rows to the pool.
                m_newsfeedBoxInfo.OnReset();
                m_newsfeedBoxInfo.SetActive(isSelect);
            }
        }

        /// <summary>
        /// 切换留言界面
        /// </summary>
        /// <param name="isSelect"></param>
        private void OnClickMessageCallBack(bool isSelect)
        {
            m_txtMessage.color = isSelect ? m_selectColor : m_noSelectColor;
            if (isSelect)
            {
                if (m_curPagType == PagType.Messages)
                {
                    return;
                }
                m_curPagType = PagType.Messages;
                // The message page uses the same show-then-fill order as the phone page. Its
                // SetData also clears any earlier rows first.
                m_messagesInfo.SetActive(isSelect);
                m_messagesInfo.SetData();
            }
            else
            {
                m_messagesInfo.OnReset();
                m_messagesInfo.SetActive(isSelect);
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        private void OnReset()
        {
            // Resets every panel, whether or not it was shown. It then turns all toggles off and
            // clears m_curPagType, so the next OnOpen starts with no page loaded.
            m_newsfeedBoxInfo.OnReset();
            m_phoneInfo.OnReset();
            m_messagesInfo.OnReset();
            m_togglePhone.isOn = false;
            m_toggleNewsFeed.isOn = false;
            m_toggleMessage.isOn = false;
            m_curPagType = PagType.None;
        }
        #endregion


        #region 朋友圈
        /// <summary>
        /// newsfeed界面
        /// </summary>
        public class NewsFeedBoxInfo : MonoBehaviour
        {
            [UIChildAttribute("txt_recents1", 0, typeof(Text))]
            public Text m_txtTitle;
            [UIChildAttribute("newsfeed1", 0, typeof(MomentsItem))]
            public MomentsItem m_momentsItemPrefab;
            [UIChildAttribute("btn_add")]
            public Button m_addMomentBtn;
            [UIChildAttribute("img_red_point2", false)]
            public Image m_redPoint;
            [UIChildAttribute("Content")]
            public RectTransform m_content;
            private SocialData m_socialProfile;
            private PopoutBox m_popoutBoxInfo;
            /// <summary>
            /// Running vertical offset used to stack rows from the top of m_content. It starts at
            /// 10 as top padding, grows by each row's height plus 10, and its final value becomes
            /// the content height.
            /// </summary>
            private int m_contentHight;

            /// <summary>
            /// Rows in display order, topmost first. OnItemSizeChanged lays them out in this order,
            /// and OnReset releases all of them.
            /// </summary>
            private List<MomentsItem> m_momentsItems = new List<MomentsItem>();
            /// <summary>
            /// Gives the template row a top-stretch anchor, a top-left pivot and a zero width
            /// delta. Pooled copies therefore span the content width, and an anchored y of minus
            /// the offset places a row exactly that far below the top.
            /// </summary>
            private void Awake()
            {
                this.BindUIChildren();
                m_addMomentBtn.onClick.AddListener(OnBtnClickCallBack);
                m_content.RectTransform().SetPivotAndStayPosition(new Vector2(0, 1));
                m_momentsItemPrefab.transform.RectTransform().SetAnchorAndStayPosition(new Vector2(0, 1), new Vector2(1, 1));
                m_momentsItemPrefab.transform.RectTransform().SetPivotAndStayPosition(new Vector2(0, 1));
                m_momentsItemPrefab.transform.RectTransform().anchoredPosition = Vector3.zero;
                m_momentsItemPrefab.transform.RectTransform().sizeDelta = new Vector2(0, m_momentsItemPrefab.transform.RectTransform().rect.height);
            }
            
            /// <summary>
            /// Rebuilds the whole list. Earlier rows are released, then one row is made for each
            /// used newsfeed dialog. The dialogs are walked from last to first, so the last entry
            /// in SocialData's list appears at the top.
            /// </summary>
            internal void SetData(PopoutBox boxInfo,Action onLoadFinish)
            {
                OnReset();
                m_addMomentBtn.interactable = true;
                m_popoutBoxInfo = boxInfo;
                m_contentHight = 10;
                m_txtTitle.SetActive(true);
                m_socialProfile = GameEntry.Data.GetData<SocialData>();
                int loadCount = 0;
                #region 加载newsfeed items;
                List<DialogInfo> dialogInfos = m_socialProfile.GetAllUsedNewfeedDialogInfos();
                // Example: with entries A, B and C, where C's row is 200 tall and B's is 150, C is
                // placed at y -10, B at -220 (10 + 200 + 10) and A at -380 (220 + 150 + 10).
                for (int i = dialogInfos.Count-1; i >=0 ; i--)
                {
                    MomentsItem item = GameEntry.GOPool.GetGameObjectByPrefab<MomentsItem>(m_momentsItemPrefab);
                    item.transform.SetParent(m_content.transform);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;
                    item.transform.RectTransform().anchoredPosition = new Vector3(0, -m_contentHight);
                    item.SetActive(true);
                    // Each row calls this lambda when its avatar sprite has finished loading. All
                    // the lambdas share loadCount, so onLoadFinish runs once, when the count
                    // reaches the number of entries.
                    item.SetData(dialogInfos[i],m_popoutBoxInfo,()=>{
                        loadCount++;
                        if(loadCount==dialogInfos.Count)
                        {
                            onLoadFinish?.Invoke();
                        }
                    });
                    m_momentsItems.Add(item);
                    Debug.Log($"Content里面获得的长度{item.GetHight()}");
                    // GetHight can be read right after SetData because a row sums its height
                    // synchronously there. Only the avatar sprite and the FSM template arrive
                    // later.
                    m_contentHight += item.GetHight()+10;
                }
                #endregion
                // The red point shows when at least one topic is still unused. This is the same
                // condition the add button checks before opening the popup.
                m_redPoint.SetActive(m_socialProfile.GetAllUnusedNewfeedDialogInfos().Count > 0);
                m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_contentHight);
                // Sets the content height to the summed offset and scrolls back to the top.
                m_content.anchoredPosition = new Vector2(m_content.anchoredPosition.x, 0);
                // With no entries, no row ever calls back, so the finish callback is invoked here
                // instead.
                if(dialogInfos.Count == 0)
                {
                    onLoadFinish?.Invoke();
                }
                // Subscribed only after the rows exist, because OnItemSizeChanged walks
                // m_momentsItems. OnReset at the start of SetData has already removed the previous
                // subscription.
                GameEntry.Event.Subscribe(NewsfeedItemSizeChangedEventArgs.EventID, OnItemSizeChanged);
            }

            /// <summary>
            /// Re-stacks all rows whenever any row changes height, using each row's current height.
            /// Example: rows 200 and 150 tall go to y -10 and -220, and the content height becomes
            /// 380.
            /// </summary>
            private void OnItemSizeChanged(object sender, GameEventArgs e)
            {
                NewsfeedItemSizeChangedEventArgs args = e as NewsfeedItemSizeChangedEventArgs;
                
                m_contentHight = 10;
                for (int i = 0; i < m_momentsItems.Count; i++)
                {
                    m_momentsItems[i].transform.RectTransform().anchoredPosition = new Vector3(m_momentsItemPrefab.transform.localPosition.x, -m_contentHight, 0);
                    m_contentHight += m_momentsItems[i].GetHight()+10;
                    Debug.Log(m_contentHight+"conten的高度");
                }
                m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_contentHight);
            }

            /// <summary>
            /// Opens the popup in Newsfeed mode only when unused topics exist. Passing this panel
            /// lets the popup insert the chosen topic into it.
            /// </summary>
            private void OnBtnClickCallBack()
            {
                if (m_socialProfile.GetAllUnusedNewfeedDialogInfos().Count > 0)
                {
                    UnityEngine.Debug.Log("打开界面，显示能发朋友圈的话题列表,没有话题的时候直接返回");
                    m_popoutBoxInfo.SetActive(true);
                    m_popoutBoxInfo.SetData(MessageType.Newsfeed,this);
                }
            }

            /// <summary>
            /// Unsubscribes first, so no size event arrives while rows are being released. Each
            /// row's own OnReset also drops its event subscriptions and its FSM before the row goes
            /// back to the pool.
            /// </summary>
            internal void OnReset()
            {
                GameEntry.Event.Unsubscribe(NewsfeedItemSizeChangedEventArgs.EventID, OnItemSizeChanged);
                m_txtTitle.SetActive(false);
                for (int i = 0; i < m_momentsItems.Count; i++)
                {
                    m_momentsItems[i].OnReset();
                    GameEntry.GOPool.ReleaseObject(m_momentsItems[i].gameObject);
                }
                m_momentsItems.Clear();
                // PopoutBox may have disabled the add button after a topic was chosen, so it is
                // enabled again here.
                m_addMomentBtn.interactable = true;
            }

            /// <summary>
            /// Puts a row for the chosen topic at the top. A new list holds the new row first, then
            /// the existing rows, and it replaces m_momentsItems. Only the new row is positioned
            /// here, at y -10. The other rows and the content height move later in
            /// OnItemSizeChanged, which runs when the row's NewNewsfeedInfo fires the size event
            /// after its FSM sends the post.
            /// </summary>
            internal void AddNewNewsfeed(DialogInfo dialogInfo)
            {
                List<MomentsItem> items = new List<MomentsItem>();
                // Reset to the top padding because the new row is placed first.
                m_contentHight = 10;
                MomentsItem item = GameEntry.GOPool.GetGameObjectByPrefab<MomentsItem>(m_momentsItemPrefab);
                item.transform.SetParent(m_content.transform);
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;
                item.transform.RectTransform().anchoredPosition = new Vector2(m_momentsItemPrefab.transform.RectTransform().anchoredPosition.x, -m_contentHight);
                item.SetActive(true);
                // No finish callback is passed for a row added at run time, so nothing waits for
                // its avatar sprite.
                item.SetData(dialogInfo, m_popoutBoxInfo,null);
                items.Add(item);
                m_contentHight += item.GetHight() + 10;
                for (int i = 0; i < m_momentsItems.Count; i++)
                {
                    items.Add(m_momentsItems[i]);
                }
                m_momentsItems.Clear();
                m_momentsItems = items;
                
            }

            /// <summary>
            /// Called by UIApp on UpdateNewsfeedEventArgs while the panel is active.
            /// </summary>
            internal void SetBtnState()
            {
                m_addMomentBtn.interactable = true;
            }
        }
        /// <summary>
        /// 朋友圈item
        /// </summary>
        public class MomentsItem : MonoBehaviour
        {
            #region 布局参数
            /// <summary>
            /// Some layout fields bind the same child twice: once as a RectTransform for
            /// positioning and once as a graphic for content. img_white, txt_talk and img_line2
            /// each appear in two fields.
            /// </summary>
            [UIChildAttribute("head")]
            public RectTransform m_rectHead;
            [UIChildAttribute("img_white")]
            public RectTransform m_rectImg;
            [UIChildAttribute("like")]
            public RectTransform m_rectLike;
            [UIChildAttribute("txt_talk")] 
            public RectTransform m_rectTxt;
            [UIChildAttribute("img_line2")] 
            public RectTransform m_rectLine;
            [UIChildAttribute("img_white")]
            public Image m_imgBg;
            [UIChildAttribute("img_head")]
            public Image m_imgNpc;
            [UIChildAttribute("txt_demand")]
            public Text m_txtName;
            [UIChildAttribute("img_talk2",false)]
            public Image m_noReplySign;
            [UIChildAttribute("img_talk")]
            public Image m_ReplySign;
            [UIChildAttribute("img_red_point2",false)]
            public Image m_ingRedPoint;
            [UIChildAttribute("img_like2",false)]
            public Image m_noImgLike;
            [UIChildAttribute("img_like")]
            public Image m_imgLike;
            [UIChildAttribute("txt_talk")]
            public Text m_desc;
            [UIChildAttribute("img_line2")]
            public Image m_imgLine;
            /// <summary>
            /// Templates for comment rows. Leave comments use the first, and ReplyComments comments
            /// use the second.
            /// </summary>
            [UIChildAttribute("talk", 0, typeof(LeaveMessage))]
            public LeaveMessage m_leaveMessagePrefab;
            [UIChildAttribute("npcreply", 0, typeof(ReplyMessage))]
            public ReplyMessage m_replyMessagePrefab;
            /// <summary>
            /// Filled by SetData. The social record is found by the dialog's socialId, and the
            /// newsfeed record by that social record's dialogue_id. Every event handler compares
            /// the newsfeed record's id with the event's dialog id, so only the matching row reacts
            /// to a broadcast.
            /// </summary>
            private PopoutBox m_popoutBoxInfo;
            private DialogInfo m_dialogInfo;
            private SocialConfig.Record m_socialRecord;
            private NewsfeedConfig.Record m_newsfeedRecord;
            #endregion

            #region 成员变量
            /// <summary>
            /// 每个动态的状态机
            /// </summary>
            private PlayMakerFSM m_fsm;
            /// <summary>
            /// 存储的玩家信息
            /// </summary>
            private SocialData m_socialProfile;
            /// <summary>
            /// 流程是否发生变化
            /// </summary>
            private bool m_isChangeState;
            /// <summary>
            /// 判定该动态是初始化的还是新发送的
            /// </summary>
            private bool m_first;
            /// <summary>
            /// 两个item之间间距
            /// </summary>
            private const int DISTANCE = 15;
            /// <summary>
            /// 每个item距螓首的距离
            /// </summary>
            private const int LEFT_INTERVAL = 40;
            /// <summary>
            /// 选择选项
            /// </summary>
            private string[] m_selects;

            /// <summary>
            /// 记录高度
            /// </summary>
            private float m_hight;
            #endregion

            /// <summary>
            /// Pooled comment rows under this item. OnReset releases them back to the pool.
            /// </summary>
            private List<LeaveMessage> m_leaveMessages = new List<LeaveMessage>();
            private List<ReplyMessage> m_replyMessages = new List<ReplyMessage>();
            private bool m_isShowItem = true;
            private Queue<HistoryItem> m_queue = new Queue<HistoryItem>();

            /// <summary>
            /// Re-anchors the image, like bar, divider, text and both comment-row templates to a
            /// top stretch with a top pivot. Each of them can then be placed with an anchored y
            /// equal to minus the running height m_hight.
            /// </summary>
            private void Awake()
            {
                this.BindUIChildren();
                m_ReplySign.raycastTarget = true;
                m_ReplySign.AddClickListener(OnClickLeaveCallback);
                m_rectHead.SetPivotAndStayPosition(Vector2.up);
                // This y for the head is temporary. Each layout pass moves the head to half of the
                // item's height.
                m_rectHead.anchoredPosition = new Vector2(LEFT_INTERVAL, 275);
                m_rectImg.SetAnchorAndStayPosition(Vector2.up, Vector2.one);
                m_rectImg.SetPivotAndStayPosition(Vector2.up);
                m_rectImg.anchoredPosition = Vector2.zero;
                // A zero width delta under stretched anchors makes the element span the item's
                // width while keeping its current height.
                m_rectImg.sizeDelta=new Vector2(0,Mathf.Abs( m_rectImg.rect.height));
                m_rectLike.SetAnchorAndStayPosition(Vector2.up, Vector2.one);
                m_rectLike.SetPivotAndStayPosition(Vector2.up);
                m_rectLine.SetAnchorAndStayPosition(Vector2.up, Vector2.one);
                m_rectLine.SetPivotAndStayPosition(Vector2.up);
                m_rectLine.anchoredPosition = Vector2.zero;
                m_rectLine.sizeDelta = new Vector2(0, Mathf.Abs(m_rectLine.rect.height));
                m_rectTxt.SetAnchorAndStayPosition(Vector2.up, Vector2.one);
                m_rectTxt.SetPivotAndStayPosition(Vector2.up);
                m_leaveMessagePrefab.transform.RectTransform().SetAnchorAndStayPosition(Vector2.up, Vector2.one);
                m_leaveMessagePrefab.transform.RectTransform().SetPivotAndStayPosition(Vector2.up);
                m_leaveMessagePrefab.transform.RectTransform().anchoredPosition = Vector3.zero;
                m_leaveMessagePrefab.transform.RectTransform().sizeDelta = new Vector2(0, m_leaveMessagePrefab.transform.RectTransform().rect.height);
                m_replyMessagePrefab.transform.RectTransform().SetAnchorAndStayPosition(Vector2.up, Vector2.one);
                m_replyMessagePrefab.transform.RectTransform().SetPivotAndStayPosition(Vector2.up);
                m_replyMessagePrefab.transform.RectTransform().anchoredPosition = Vector3.zero;
                m_replyMessagePrefab.transform.RectTransform().sizeDelta = new Vector2(0, m_replyMessagePrefab.transform.RectTransform().rect.height);
            }

            /// <summary>
            /// 数据初始化
            /// </summary>
            /// <param name="dialogInfo"></param>
            /// <param name="popoutBox"></param>
            /// <param name="onLoadFinished"></param>
            internal void SetData(DialogInfo dialogInfo, PopoutBox popoutBox,Action onLoadFinished)
            {
                // Binds the row to a dialog, subscribes to the newsfeed events, lays out any saved
                // history and starts loading the FSM. A null dialog returns before any of this, so
                // the row gets no subscriptions or FSM and keeps its previous m_hight.
                if (dialogInfo == null)
                {
                    return;
                }
                m_dialogInfo = dialogInfo;
                m_popoutBoxInfo = popoutBox;
                m_socialProfile = GameEntry.Data.GetData<SocialData>();
                m_socialRecord = SocialConfig.FindConfigByid(m_dialogInfo.socialId);
                m_newsfeedRecord = NewsfeedConfig.FindConfigByid(m_socialRecord.dialogue_id);
                // These five events reach every subscribed row. Each handler compares the event's
                // dialog id with m_newsfeedRecord.id and ignores events that do not match. OnReset
                // removes the same five subscriptions.
                GameEntry.Event.Subscribe(InitNewsfeedEventArgs.EventID, OnInitNewsfeedCallback);
                GameEntry.Event.Subscribe(SendNewsfeedEventArgs.EventID, OnSendNewsfeedCallback);
                GameEntry.Event.Subscribe(CommentNewsfeedEventArgs.EventID, CommentNewsfeedCallback);
                GameEntry.Event.Subscribe(ShowSelectNewsfeedEventArgs.EventID, OnShowSelectNewsfeesCallback);
                GameEntry.Event.Subscribe(FinishNewsfeedEventArgs.EventID, OnFinishNewsfeedCallBack);
                // Height restarts at zero because the layout methods add to m_hight instead of
                // assigning it.
                m_hight = 0;
                m_isShowItem = true;

                #region 初始化界面
                // A dialog with no recorded event ids has not started yet. Nothing is laid out
                // now, the row's height stays 0, and the post is drawn only when the FSM fires
                // SendNewsfeedEventArgs.
                if (dialogInfo.eventIds.Count == 0)
                {
                    //如果没有触发的 Id ，就不是第一个
                    m_isChangeState = false;
                    m_first = false;                   
                }
                else
                {
                    // A dialog with event ids is restored from SocialData's history. The post is
                    // laid out first, then one comment row per history item is added below it.
                    // m_first makes the first send or comment event after the FSM resumes act as a
                    // step check instead of adding content a second time.
                    m_isChangeState = true;
                    m_first = true;
                    NewsfeedHistory history = m_socialProfile.FindNewsfeedHistorys(m_dialogInfo.socialId);
                    SetNewNewsfeedInfo(history,onLoadFinished);
                    for (int i = 0; i < history.HistoryItems.Count; i++)
                    {
                        CreateItem(history.HistoryItems[i]);
                    }
                }
                #endregion
                // The FSM template loads asynchronously from the path built from the newsfeed
                // record's resource. Until the callback runs, m_fsm is null and both state checks
                // return false. For a restored dialog, the FSM starts at the last recorded event
                // id, so the story resumes from that state.
                GameEntry.Resource.LoadAsset($"Assets/{m_newsfeedRecord.resource}.asset", typeof(FsmTemplate), new GameFramework.Resource.LoadAssetCallbacks((string assetName, object asset, float duration, object data) =>
                {
                    m_fsm = gameObject.AddComponent<PlayMakerFSM>();
                    m_fsm.SetFsmTemplate(asset as FsmTemplate);
                    if (m_isChangeState)
                    {
                        m_fsm.Fsm.StartState = m_dialogInfo.eventIds[m_dialogInfo.eventIds.Count - 1];
                    }
                }));
                Debug.Log($"item的长度和Hight{m_hight}");
            }

            /// <summary>
            /// Destroying the FSM component stops the dialog. After that, NextSelectState and
            /// CurStateIsSelectState return false, so tapping the reply sign has no further effect.
            /// </summary>
            private void OnFinishNewsfeedCallBack(object sender, GameEventArgs e)
            {
                FinishNewsfeedEventArgs args = e as FinishNewsfeedEventArgs;
                if (m_newsfeedRecord.id != args.DialogId)
                {
                    return;
                }
                Debug.Log("动态结束 SocialId:" + args.DialogId);
                if (m_fsm != null)
                {
                    Destroy(m_fsm);
                }
                m_fsm = null;
            }

            /// <summary>
            /// Keeps the options in m_selects so OnClickLeaveCallback can reopen the same choice if
            /// the popup is dismissed without a pick.
            /// </summary>
            private void OnShowSelectNewsfeesCallback(object sender, GameEventArgs e)
            {
                ShowSelectNewsfeedEventArgs args = e as ShowSelectNewsfeedEventArgs;
                if (args.DialogId != m_newsfeedRecord.id)
                {
                    return;
                }
                Debug.Log("显示选择");
                m_selects = args.Selections;
                m_popoutBoxInfo.SetActive(true);
                m_popoutBoxInfo.SetData(m_dialogInfo,MessageType.Select,m_selects);

            }

            private void CommentNewsfeedCallback(object sender, GameEventArgs e)
            {
                CommentNewsfeedEventArgs args = e as CommentNewsfeedEventArgs;
                if (args.DialogId != m_newsfeedRecord.id)
                {
                    return;
                }
                // For a restored row, the first comment after resuming adds no row. If the next
                // state has no selection, FinishStepNewsfeedEventArgs lets the FSM move on.
                // Otherwise the step waits until the player taps the reply sign.
                if (m_first)
                {
                    m_first = false;
                    //到下一步选择再结束，这一步由两部分组成，1npc的新信息添加2角色的消息
                    //如果有，就发送事件让再执行下一步
                    if (!NextSelectState())
                    {
                        GameEntry.Event.Fire(FinishStepNewsfeedEventArgs.EventID, new FinishStepNewsfeedEventArgs(m_socialRecord.dialogue_id));
                    }
                    return;
                }
                //如果不是第一次，那npc会发送消息
                Debug.Log("npc发表评论");
                // Later comments become rows. The FSM's active state name is passed on as the
                // event id that UpdateNewfeedEventArgs carries, which requires the FSM to be
                // loaded by now.
                SendMessageToServer(m_fsm.ActiveStateName,args.NpcId,args.LanguageId,args.CommentsType);
            }

            private void OnSendNewsfeedCallback(object sender, GameEventArgs e)
            {
                SendNewsfeedEventArgs args = e as SendNewsfeedEventArgs;
                if (m_newsfeedRecord.id != args.DialogId)
                {
                    return;
                }
                // The same first-event rule as for comments applies here: a restored row does not
                // draw its post again and only checks whether to finish the step. Note that this
                // branch fires the finish event with the newsfeed record's id, while the comment
                // branch uses the social record's dialogue_id.
                Debug.Log("发表新动态SocialId:" + m_dialogInfo.socialId + "话题id：" + m_newsfeedRecord.id);
                //如果新略新建，可能上一步不是选择，所以发送即结束
                if (m_first)
                {
                    //到下一步选择再结束，这一步只有一步，主角发送一个消息
                    if (!NextSelectState())
                    {
                        GameEntry.Event.Fire(FinishStepNewsfeedEventArgs.EventID, new FinishStepNewsfeedEventArgs(m_newsfeedRecord.id));
                    }
                    m_first = false;
                    return;
                }
                // A row that had no history draws its post here.
                NewNewsfeedInfo(args);
            }

            private void OnInitNewsfeedCallback(object sender, GameEventArgs e)
            {
                InitNewsfeedEventArgs args = e as InitNewsfeedEventArgs;
                if (args.DialogId != m_newsfeedRecord.id)
                {
                    return;
                }
                //初始化短消息
                Debug.Log("初始化短消息 ScoialId" + m_dialogInfo.socialId);
            }

            /// <summary>
            /// 发送一个新动态，就插入一个新的动态，不用换状态
            /// </summary>
            /// <param name="args"></param>
            private void NewNewsfeedInfo(SendNewsfeedEventArgs args)
            {
                // Builds a history record from the event and adds it to SocialData, then lays out
                // the post. It fires the update event and then the size-changed event, so the
                // newsfeed panel re-stacks all rows using this row's new height.
                NewsfeedHistory history = new NewsfeedHistory(m_dialogInfo.socialId, args.DialogId, args.NewsfeedType, args.NpcId, args.IsExistSelect, args.ImgId, args.LanguageId);
                m_socialProfile.AddNewsfeedHistorys(history);
                SetNewNewsfeedInfo(history,null);
                GameEntry.Event.Fire(UpdateNewfeedEventArgs.EventID, new UpdateNewfeedEventArgs(m_dialogInfo, EventNewfeedType.SendNewfeed, null));
                Debug.Log("加载新的朋友圈消息");
                GameEntry.Event.Fire(NewsfeedItemSizeChangedEventArgs.EventID, new NewsfeedItemSizeChangedEventArgs(m_socialRecord.dialogue_id, EventNewfeedType.SendNewfeed));
            }

            /// <summary>
            /// Adds the post's layout to m_hight from the top down. First come the head height and
            /// DISTANCE, then the image and/or text, then the like bar, each followed by DISTANCE;
            /// the divider goes at the final offset. Example for Txt with head 100, text 60 and
            /// like bar 40: text at y -115, like bar at -190, divider at -245, item height 245 and
            /// head y 122.5.
            /// </summary>
            private void SetNewNewsfeedInfo(NewsfeedHistory history,Action onFinish)
            {

                RoleConfig.Record npcInfo = RoleConfig.FindConfigByid(history.NpcId);
                // NpcId 0 shows the player's name from UserData. The role record looked up above
                // is still used for the avatar icon in both cases.
                if (history.NpcId == 0)
                {
                    m_txtName.text = GameEntry.Data.GetData<UserData>().name;
                }
                else
                {
                    m_txtName.text = npcInfo.name.GetLanguage();
                }
                // Text shows only for Txt and ImageTxt, and the image only for Image and ImageTxt.
                // A type that matches no case below adds just the head height and DISTANCE.
                m_desc.SetActive(history.NewsfeedType == NewsfeedType.Txt || history.NewsfeedType == NewsfeedType.ImageTxt);
                m_imgBg.SetActive(history.NewsfeedType == NewsfeedType.Image || history.NewsfeedType == NewsfeedType.ImageTxt);
                m_hight +=m_rectHead.rect.height;
                m_hight += DISTANCE;
                switch (history.NewsfeedType)
                {
                    case NewsfeedType.ImageTxt:
                        
                        m_rectImg.anchoredPosition=new Vector2(m_rectImg.anchoredPosition.x,-m_hight);
                        m_imgBg.ChangeSprite(history.ImgId);
                        m_hight += m_rectImg.rect.height;
                        m_hight += DISTANCE;
                        // The text is inset by LEFT_INTERVAL, while the image, like bar and
                        // divider keep their current x.
                        m_rectTxt.anchoredPosition = new Vector2(LEFT_INTERVAL, -m_hight);
                        m_desc.text = LanguageManager.GetLanguage(history.LanguageId, false);
                        m_hight += m_rectTxt.rect.height;
                        m_hight += DISTANCE;
                        m_rectLike.anchoredPosition = new Vector2(m_rectLike.anchoredPosition.x, -m_hight);
                        m_hight += m_rectLike.rect.height;
                        m_hight += DISTANCE;
                        m_rectLine.anchoredPosition = new Vector2(m_rectLine.anchoredPosition.x, -m_hight);
                        break;
                    case NewsfeedType.Image:
                        m_rectImg.anchoredPosition = new Vector2(m_rectImg.anchoredPosition.x, -m_hight);
                        m_imgBg.ChangeSprite(history.ImgId);
                        m_hight += m_rectImg.rect.height;
                        m_hight += DISTANCE;
                        m_rectLike.anchoredPosition = new Vector2(m_rectLike.anchoredPosition.x, -m_hight);
                        m_hight += m_rectLike.rect.height;
                        m_hight += DISTANCE;
                        m_rectLine.anchoredPosition = new Vector2(m_rectLine.anchoredPosition.x, -m_hight);
                        break;
                    case NewsfeedType.Txt:
                        m_rectTxt.anchoredPosition = new Vector2(LEFT_INTERVAL, -m_hight);
                        m_desc.text = LanguageManager.GetLanguage(history.LanguageId, false);
                        m_hight += m_rectTxt.rect.height;
                        m_hight += DISTANCE;
                        m_rectLike.anchoredPosition = new Vector2(m_rectLike.anchoredPosition.x, -m_hight);
                        m_hight += m_rectLike.rect.height;
                        m_hight += DISTANCE;
                        m_rectLine.anchoredPosition = new Vector2(m_rectLine.anchoredPosition.x, -m_hight);
                        break;
                }
                Debug.Log($"计算完毕,{history.NewsfeedType}:{m_hight}");
                transform.RectTransform().sizeDelta = new Vector2(0, m_hight);
                // The head is re-centred vertically on the finished height. The finish callback
                // waits for the avatar sprite to load, and this is the signal that UIApp's
                // newsfeed panel counts before calling its own load-finished callback.
                m_rectHead.anchoredPosition = new Vector2(LEFT_INTERVAL, m_hight / 2);
                //设置图像
                m_imgNpc.ChangeSprite(npcInfo.icon,()=> { onFinish?.Invoke(); });
            }

            /// <summary>
            /// 点击留言响应，向下执行流程
            /// </summary>
            private void OnClickLeaveCallback()
            {
                // Tapping the reply sign does nothing when the social record's role is 0.
                // Otherwise, if the state after the active one offers a selection, the current
                // step is finished so the FSM moves on to it. If instead the active state is
                // itself a selection and options were stored, the popup reopens with those
                // options.
                if(m_socialRecord.role == 0)
                {
                    return;
                }
                //如果是选择后直接回复，就直接让下一步的命令继续执行完成就是等选择的朋友圈
                if (NextSelectState())
                {
                    //到下一步选择再结束，这一步只有一步，主角发送一个消息
                    GameEntry.Event.Fire(FinishStepNewsfeedEventArgs.EventID, new FinishStepNewsfeedEventArgs(m_newsfeedRecord.id));
                }
                else if(CurStateIsSelectState()&&m_selects!=null&& m_selects.Length > 0)
                {
                    m_popoutBoxInfo.SetActive(true);
                    m_popoutBoxInfo.SetData(m_dialogInfo,MessageType.Select,m_selects);
                    Debug.Log("当前就是选择状态");
                }
            }

            /// <summary>
            /// 当前状态是否是选择状态
            /// </summary>
            /// <returns></returns>
            private bool CurStateIsSelectState()
            {
                // Finds the active state's index by name and reports whether any action in that
                // state is a SelectNewsfeedAction. If no name matches, index stays 0 and the first
                // state is checked instead.
                if (m_fsm == null)
                {
                    return false ;
                }
                int index = 0;
                for (int i = 0; i < m_fsm.FsmStates.Length; i++)
                {
                    if (m_fsm.ActiveStateName == m_fsm.FsmStates[i].Name)
                    {
                        index = i;
                        break;
                    }
                }
                for (int j = 0; j < m_fsm.FsmStates[index].Actions.Length; j++)
                {
                    if (m_fsm.FsmStates[index].Actions[j] is SelectNewsfeedAction select)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// 下一个状态是否是选择状态
            /// </summary>
            /// <returns></returns>
            private bool NextSelectState()
            {
                // The next state is the one after the active state in FsmStates array order, not
                // along a transition. Example: with four states and the active one at index 2,
                // only index 3 is checked. If the active state is the last one, the result is
                // false.
                if (m_fsm == null)
                {
                    return false;
                }
                int index = 0;
                for (int i = 0; i < m_fsm.FsmStates.Length; i++)
                {
                    if (m_fsm.ActiveStateName == m_fsm.FsmStates[i].Name)
                    {
                        index = i;
                        break;
                    }
                }
                if (m_fsm.FsmStates.Length > index + 1 && m_fsm.FsmStates[index + 1] != null)
                {
                    for (int j = 0; j < m_fsm.FsmStates[index + 1].Actions.Length; j++)
                    {
                        if (m_fsm.FsmStates[index + 1].Actions[j] is SelectNewsfeedAction select)
                        {
                            //如果下一步有选择，就发送结束
                            return true;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// 创建item
            /// </summary>
            /// <param name="item"></param>
            private void CreateItem(HistoryItem item)
            {
                // Adds one comment row at the current m_hight, then moves the divider, the item
                // height and the head below it. Leave rows are inset by LEFT_INTERVAL and
                // ReplyComments rows by twice that; other comment types add only DISTANCE.
                // Example: at m_hight 245, a Leave row 80 tall is placed at -245, m_hight becomes
                // 340, and the divider moves to -340.
                if(item == null)
                {
                    return;
                }
                if (item.CommentsType == CommentsType.Leave)
                {
                    LeaveMessage leaveMessage = GameEntry.GOPool.GetGameObjectByPrefab<LeaveMessage>(m_leaveMessagePrefab);
                    leaveMessage.transform.SetParent(transform);
                    leaveMessage.transform.localScale = Vector3.one;
                    leaveMessage.transform.localPosition = Vector3.zero;
                    leaveMessage.transform.RectTransform().anchoredPosition = new Vector2(LEFT_INTERVAL, -m_hight);
                    leaveMessage.transform.RectTransform().sizeDelta = new Vector2(0, m_leaveMessagePrefab.transform.RectTransform().rect.height);
                    leaveMessage.SetActive(true);
                    leaveMessage.SetData(item);
                    m_leaveMessages.Add(leaveMessage);
                    m_hight += m_leaveMessagePrefab.transform.RectTransform().rect.height;
                }
                if (item.CommentsType == CommentsType.ReplyComments)
                {
                    ReplyMessage replyMessage = GameEntry.GOPool.GetGameObjectByPrefab<ReplyMessage>(m_replyMessagePrefab);
                    replyMessage.transform.SetParent(transform);
                    replyMessage.transform.localScale = Vector3.one;
                    replyMessage.transform.localPosition = Vector3.zero;
                    replyMessage.transform.RectTransform().anchoredPosition = new Vector2(LEFT_INTERVAL*2, -m_hight);
                    replyMessage.transform.RectTransform().sizeDelta = new Vector2(0, m_leaveMessagePrefab.transform.RectTransform().rect.height);
                    replyMessage.SetActive(true);
                    replyMessage.SetData(item);
                    m_replyMessages.Add(replyMessage);
                    m_hight += m_replyMessagePrefab.transform.RectTransform().rect.height;
                }
                m_hight += DISTANCE;
                m_rectLine.anchoredPosition = new Vector2(m_rectLine.anchoredPosition.x, -m_hight);
                transform.RectTransform().sizeDelta = new Vector2(0, m_hight);
                m_rectHead.anchoredPosition = new Vector2(LEFT_INTERVAL, m_hight / 2);
            }


            /// <summary>
            /// 生成新的item
            /// </summary>
            /// <param name="eventid">状态机名
            /// <param name="npcId"></param>
            /// <param name="languageId"></param>
            /// <param name="type"></param>
            private void SendMessageToServer(string eventid, int npcId, string languageId, CommentsType type)
            {
                // Builds a HistoryItem and adds its row under the post. It then fires
                // UpdateNewfeedEventArgs with eventid and the size-changed event, so the panel
                // re-stacks rows around this row's new height.
                HistoryItem item = new HistoryItem(npcId, languageId, type);
                CreateItem(item);
                GameEntry.Event.Fire(UpdateNewfeedEventArgs.EventID, new UpdateNewfeedEventArgs(m_dialogInfo, EventNewfeedType.LeaveNewfeed, eventid));
                Debug.Log(StringExt.RichColor("玩家回复npc新的朋友圈消息", "white"));
                GameEntry.Event.Fire(NewsfeedItemSizeChangedEventArgs.EventID, new NewsfeedItemSizeChangedEventArgs(m_socialRecord.dialogue_id, EventNewfeedType.LeaveNewfeed));
            }

            /// <summary>
            /// Truncates the float height. The panel stacks rows using this int value, so
            /// fractional heights are dropped.
            /// </summary>
            internal int GetHight()
            {
                return (int)m_hight;
            }

            /// <summary>
            /// Removes all five subscriptions before the row returns to the pool, so a pooled row
            /// stops reacting to events for its old dialog. It also releases the comment rows,
            /// destroys the FSM component and clears the stored options.
            /// </summary>
            internal void OnReset()
            {

                GameEntry.Event.Unsubscribe(InitNewsfeedEventArgs.EventID, OnInitNewsfeedCallback);
                GameEntry.Event.Unsubscribe(SendNewsfeedEventArgs.EventID, OnSendNewsfeedCallback);
                GameEntry.Event.Unsubscribe(CommentNewsfeedEventArgs.EventID, CommentNewsfeedCallback);
                GameEntry.Event.Unsubscribe(ShowSelectNewsfeedEventArgs.EventID, OnShowSelectNewsfeesCallback);
                GameEntry.Event.Unsubscribe(FinishNewsfeedEventArgs.EventID, OnFinishNewsfeedCallBack);
                for (int i = 0; i < m_leaveMessages.Count; i++)
                {
                    GameEntry.GOPool.ReleaseObject(m_leaveMessages[i].gameObject);
                }
                m_leaveMessages.Clear();
                for (int i = 0; i < m_replyMessages.Count; i++)
                {
                    GameEntry.GOPool.ReleaseObject(m_replyMessages[i].gameObject);
                }
                m_replyMessages.Clear();
                m_queue.Clear();

                if (m_fsm!=null)
                {
                    Destroy(m_fsm);
                }
                m_dialogInfo = null;
                m_hight = 0;
                m_fsm = null;
                if (m_selects != null)
                {
                    // Array.Clear empties the entries but keeps the array and its length.
                    Array.Clear(m_selects, 0, m_selects.Length);
                }
                m_socialRecord = null;
                m_newsfeedRecord = null;
            }

        }

        /// <summary>
        /// npc 说话
        /// </summary>
        public class LeaveMessage : MonoBehaviour
        {
            [UIChildAttribute(0)]
            public Text m_txtName;
            [UIChildAttribute(1)]
            public Text m_txtMessage;
            [UIChildAttribute(0)]
            public Image m_imgNpcIcon;


            private void Awake()
            {
                this.BindUIChildren();
            }

            /// <summary>
            /// 设置信息
            /// </summary>
            /// <param name="item"></param>
            internal void SetData(HistoryItem item)
            {
                // A null history item leaves the row's texts and icon unchanged.
                if (item == null)
                {
                    return;
                }
                // A role whose id is 0 shows the player's name from UserData instead of a
                // localized role name. The icon comes from the role record in both cases.
                RoleConfig.Record role = RoleConfig.FindConfigByid(item.NpcId);
                if (role.id == 0)
                {
                    m_txtName.text = GameEntry.Data.GetData<UserData>().name;
                }
                else
                {
                    m_txtName.text = role.name.GetLanguage();
                }
                m_imgNpcIcon.ChangeSprite(role.icon);
                m_txtMessage.text = LanguageManager.GetLanguage(item.LanguageId);
            }
        }
        public class ReplyMessage : MonoBehaviour
        {
            [UIChildAttribute(0)]
            public Text m_txtMessage;
            [UIChildAttribute(0)]
            public Image m_imgNpcIcon;


            private void Awake()
            {
                this.BindUIChildren();
            }

            /// <summary>
            /// 设置信息
            /// </summary>
            /// <param name="item"></param>
            internal void SetData(HistoryItem item)
            {
                if (item == null)
                {
                    return;
                }
                // Reply rows show only the speaker's icon and the message text, with no name.
                RoleConfig.Record role = RoleConfig.FindConfigByid(item.NpcId);
                m_imgNpcIcon.ChangeSprite(role.icon);
                m_txtMessage.text = LanguageManager.GetLanguage(item.LanguageId);
            }
        }
        #endregion

        #region 电话
        /// <summary>
        /// 电话文本框
        /// </summary>
        public class PhoneInfo:MonoBehaviour
        {
            [UIChildAttribute("txt_recents")]
            public Text m_title;
            [UIChildAttribute("Content")]
            public RectTransform m_content;
            [UIChildAttribute("recents1", 0, typeof(PhoneItem))]
            public PhoneItem m_messagesItemPrefab;
            private SocialData m_socialProfile;
            /// <summary>
            /// Running vertical offset for placing call rows inside m_content.
            /// </summary>
            private float m_hight;

            private List<PhoneItem> m_phoneItems = new List<PhoneItem>();

            private void Awake()
            {
                this.BindUIChildren();
                // A top pivot lets the content grow downward when its height is set.
                m_content.SetPivotAndStayPosition(Vector2.up);
            }

            internal void SetData()
            {
                // Clears earlier rows first, so this can be called again on a panel that is
                // already filled.
                OnReset();
                m_title.SetActive(true);
                m_socialProfile = GameEntry.Data.GetData<SocialData>();
                List<DialogInfo> list = m_socialProfile.GetAllPhoneDialogInfos();
                // Rows are 162 tall and placed from 81 downward, each 162 below the last. Example:
                // three dialogs go to y -81, -243 and -405, and the content height becomes 567.
                // Null entries are skipped without leaving a gap.
                m_hight = 81;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] != null)
                    {
                        PhoneItem item = CreateItem(list[i]);
                        item.transform.RectTransform().anchoredPosition = new Vector2(0, -m_hight);
                        m_hight += 162;
                    }
                }
                m_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_hight);
            }

            /// <summary>
            /// 创建item
            /// </summary>
            /// <param name="dialogInfo"></param>
            /// <returns></returns>
            private PhoneItem CreateItem(DialogInfo dialogInfo)
            {
                PhoneItem item = GameEntry.GOPool.GetGameObjectByPrefab<PhoneItem>(m_messagesItemPrefab);
                item.transform.SetParent(m_content.transform);
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;
                // The fixed height of 162 matches the step used in SetData.
                item.transform.RectTransform().sizeDelta = new Vector2(0, 162);
                item.SetActive(true);
                item.SetData(dialogInfo);
                m_phoneItems.Add(item);
                return item;
            }
            internal void OnReset()
            {
                m_title.SetActive(false);
                for (int i = 0; i < m_phoneItems.Count; i++)
                {
                    m_phoneItems[i].OnReset();
                    GameEntry.GOPool.ReleaseObject(m_phoneItems[i].gameObject);
                }
                m_phoneItems.Clear();
                // Scrolls back to the start, so reopening the page shows the first row.
                m_content.anchoredPosition = Vector2.zero;
            }
        }
        /// <summary>
        /// 电话信息
        /// </summary>
        public class PhoneItem :MonoBehaviour
        {
            DialogInfo m_dialogInfo;//有DialogInfo，就有socialInfo，以及detailinfo，剧情id
            [UIChildAttribute("img_white2")]
            public Image m_imgBg;
            [UIChildAttribute("img_head3")]
            public Image m_imgNpc;
            [UIChildAttribute("txt_npcname_recents")]
            public Text m_txtNpcName;
            [UIChildAttribute("txt_topice_recents")]
            public Text m_txtMessageInfo;
            [UIChildAttribute("img_phone_gray",false)]
            public Image m_imgPhone1;
            [UIChildAttribute("img_phone",false)]
            public Image m_imgPhone2;

            private void Awake()
            {
                this.BindUIChildren();
                m_imgBg.raycastTarget = true;
                // The background is set to a fixed width of 750 whatever the row's own width is.
                m_imgBg.rectTransform.sizeDelta = new Vector2(750, m_imgBg.rectTransform.rect.height);
                m_imgBg.AddClickListener(OnBgClickCallBack);
            }

            /// <summary>
            /// 设置信息
            /// </summary>
            /// <param name="info"></param>
            internal void SetData(DialogInfo info)
            {
                if (info == null)
                {
                    return;
                }
                m_dialogInfo = info;
                // The displayed NPC comes from the social record's role, and the topic text from
                // the social record's name.
                SocialConfig.Record socialRecord = SocialConfig.FindConfigByid(m_dialogInfo.socialId);
                RoleConfig.Record npcInfo = RoleConfig.FindConfigByid(socialRecord.role);
                m_imgNpc.ChangeSprite(npcInfo.icon);
                m_txtNpcName.text = npcInfo.name.GetLanguage();
                m_txtMessageInfo.text = socialRecord.name.GetLanguage();
                // Exactly one of the two phone icons is shown, depending on whether the dialog has
                // any recorded event ids.
                m_imgPhone2.SetActive(m_dialogInfo.eventIds.Count==0);
                m_imgPhone1.SetActive(m_dialogInfo.eventIds.Count!=0);
            }

            internal void OnReset()
            {
                m_dialogInfo = null;
            }

            private void OnBgClickCallBack()
            {
                if (m_dialogInfo == null)
                {
                    return;
                }
                // Opens UIAppPhone in Answer mode with this row's dialog. UIApp rebuilds this list
                // when it receives UIAppPhoneCloseEventArgs.
                PhonedialogInfo info = new PhonedialogInfo() { OpenUIType = OpenUIType.Answer, DialogInfo = m_dialogInfo };
                GameEntry.UI.OpenUIForm<UIAppPhone>(info);
            }
        }
        #endregion

        #region 短信
        /// <summary>
        /// 留言框
        /// </summary>
        public class MessagesInfo:MonoBehaviour
        {
            [UIChildAttribute("txt_messages", false)]
            public Text m_title;
            [UIChildAttribute("grid_message")]
            public GridLayoutGroup m_gridLayoutGroup;
            /// <summary>
            /// The grid layout positions each row, so rows are only parented under it and not
            /// placed by hand.
            /// </summary>
            [UIChildAttribute("messages2", 0, typeof(MessagesItem))]
            public MessagesItem m_messagesItemPrefab;
            private SocialData m_socialProfile;

            private List<MessagesItem> m_messagesItems = new List<MessagesItem>();
            private void Awake()
            {
                this.BindUIChildren();
            }

            /// <summary>
            /// 设置数据
            /// </summary>
            internal void SetData()
            {
                // Clears earlier rows before filling, so repeated calls do not duplicate entries.
                OnReset();
                m_socialProfile = GameEntry.Data.GetData<SocialData>();
                List<DialogInfo> list = m_socialProfile.GetAllMessageDialogInfos();
                m_title.SetActive(true);
                for (int i = 0; i < list.Count; i++)
                {
                    MessagesItem item = GameEntry.GOPool.GetGameObjectByPrefab<MessagesItem>(m_messagesItemPrefab);
                    item.transform.SetParent(m_gridLayoutGroup.transform);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;
                    item.SetActive(true);
                    item.SetData(list[i]);
                    m_messagesItems.Add(item);
                }
            }

            /// <summary>
            /// 重置
            /// </summary>
            internal void OnReset()
            {
                m_title.SetActive(false);
                for (int i = 0; i < m_messagesItems.Count; i++)
                {
                    m_messagesItems[i].OnReset();
                    GameEntry.GOPool.ReleaseObject(m_messagesItems[i].gameObject);
                }
                m_messagesItems.Clear();
            }
        }
        /// <summary>
        /// 单个Item
        /// </summary>
        public class MessagesItem:MonoBehaviour
        {
            [UIChildAttribute("img_white2")]
            public Image m_imgBg;
            [UIChildAttribute("img_head3")]
            public Image m_imgNpc;
            [UIChildAttribute("txt_npcname_messgae")]
            public Text m_txtNpcName;
            [UIChildAttribute("txt_topice_message")]
            public Text m_txtMessageInfo;
            [UIChildAttribute("img_red_point1", false)]
            public Image m_imgRedPoint;
            private DialogInfo m_dialogInfo;
            /// <summary>
            /// Maximum number of characters shown in a preview before "..." is added.
            /// </summary>
            const int SHOW_TXT_LENGTH = 30;

            private void Awake()
            {
                this.BindUIChildren();
                m_imgBg.raycastTarget = true;
                m_imgBg.AddClickListener(OnBgBtnClickCallBack);
            }

            /// <summary>
            /// 设置信息
            /// </summary>
            /// <param name="dialogInfo"></param>
            internal void SetData(DialogInfo dialogInfo)
            {
                if (dialogInfo == null)
                {
                    return;
                }
                m_dialogInfo = dialogInfo;
                SocialConfig.Record socialRecord = SocialConfig.FindConfigByid(dialogInfo.socialId);
                MessageConfig.Record newsRecord = MessageConfig.FindConfigByid(socialRecord.dialogue_id);
                // The message record's type field is used as the role id for the sender's name and
                // icon.
                RoleConfig.Record npcInfo = RoleConfig.FindConfigByid(newsRecord.type);
                m_txtNpcName.text = npcInfo.name.GetLanguage();
                m_imgNpc.ChangeSprite(npcInfo.icon);
                // A dialog with no recorded events takes its preview from the FSM template's first
                // state, which has to be loaded. A started dialog takes it from the last saved
                // history item.
                if (m_dialogInfo.eventIds.Count == 0)
                {
                    //使用资源里面的文本可能需要异步
                    //这个TIPS都是又对话角色发送过来的
                    GameEntry.Resource.LoadAsset($"Assets/{newsRecord.resource}.asset", typeof(FsmTemplate), new GameFramework.Resource.LoadAssetCallbacks((string assetName, object asset, float duration, object data) =>
                    {
                        #region
                        PlayMakerFSM fsm = gameObject.AddComponent<PlayMakerFSM>();
                        fsm.SetFsmTemplate(asset as FsmTemplate);
                        // The temporary FSM is disabled so its states do not run. It is used only
                        // to read actions and is destroyed right after.
                        fsm.enabled = false;
                        FsmState state = fsm.FsmStates[0];
                        string txt = null;
                        // The first SelfTalkDialogAction or NpcTalkDialogAction in the first state
                        // supplies the preview text.
                        for (int i = 0; i < state.Actions.Length; i++)
                        {
                            if (state.Actions[i] is SelfTalkDialogAction selfTalk)
                            {
                                txt = LanguageManager.GetLanguage(selfTalk.dialogID);
                                break;
                            }
                            if (state.Actions[i] is NpcTalkDialogAction npcTalk)
                            {
                                txt = LanguageManager.GetLanguage(npcTalk.dialogID);
                                break;
                            }
                        }
                        // Example: a 45-character text shows its first 30 characters followed by
                        // "...".
                        if (txt.Length > SHOW_TXT_LENGTH)
                        {
                            m_txtMessageInfo.text = txt.Substring(0, SHOW_TXT_LENGTH) + "...";
                        }
                        else
                        {
                            m_txtMessageInfo.text = txt;
                        }
                        if (fsm != null)
                        {
                            Destroy(fsm);
                        }
                        fsm = null;
                        #endregion
                    }));
                }
                else
                {
                    // For a started dialog, the preview is the text of the last item in the saved
                    // message history for this socialId.
                    MessageHistory history = GameEntry.Data.GetData<SocialData>().FindMessageHistoryBySocialId(m_dialogInfo.socialId);
                    //如果已经触发过，根据Historyid找到最后一个，提取语言ID，
                    MessageHistoryItem item = history.MessageHistoryItems[history.MessageHistoryItems.Count - 1];
                    string txt = LanguageManager.GetLanguage(item.LanguageId);
                    if (txt.Length > SHOW_TXT_LENGTH)
                    {
                        m_txtMessageInfo.text = txt.Substring(0, SHOW_TXT_LENGTH) + "...";
                    }
                    else
                    {
                        m_txtMessageInfo.text = txt;
                    }
                }
            }


            /// <summary>
            /// 点击Item
            /// </summary>
            private void OnBgBtnClickCallBack()
            {
                if(m_dialogInfo == null)
                {
                    return;
                }
                // Opens UIAppMessage with this row's dialog as user data. UIApp rebuilds the list
                // when it receives UIAppMessageCloseEventArgs.
                GameEntry.UI.OpenUIForm<UIAppMessage>(UIGroup.Default, false, m_dialogInfo);

            }

            /// <summary>
            /// 重置参数
            /// </summary>
            internal void OnReset()
            {
                m_dialogInfo = null;
            }
        }
        #endregion

        #region 弹框
        /// <summary>
        /// 弹出框
        /// </summary>
        public class PopoutBox : MonoBehaviour
        {
            #region 面板组件
            [UIChildAttribute("img_black")]
            public Image m_imgBg;
            [UIChildAttribute("txt_moment")]
            public Text m_txtTitle;
            [UIChildAttribute("Content")]
            public Transform m_content;
            [UIChildAttribute("box", 0, typeof(MomentsMessageItem))]
            public MomentsMessageItem m_momentItemPrefab;
            #endregion

            #region 成员变量
            /// <summary>
            /// 用户信息
            /// </summary>
            private SocialData m_socialProfile;
            /// <summary>
            /// 当前样式
            /// </summary>
            private MessageType m_curmessageType;
            /// <summary>
            /// 每个item的信息
            /// </summary>
            private DialogInfo m_dialogInfo;
            /// <summary>
            /// 每个item的高度
            /// </summary>
            private int hight;
            /// <summary>
            /// The panel that receives a chosen topic in Newsfeed mode. OnReset clears it, and the
            /// click handler falls back to the open UIApp form's panel when it is null.
            /// </summary>
            private NewsFeedBoxInfo m_newsFeedBoxInfo;
            /// <summary>
            /// 展示item列表
            /// </summary>
            private List<MomentsMessageItem> m_list = new List<MomentsMessageItem>();
            /// <summary>
            /// 未触发朋友圈列表
            /// </summary>
            private List<DialogInfo> m_dialogInfos = new List<DialogInfo>();
            #endregion

            /// <summary>
            /// Sets the option template to a top-stretch anchor with a top-left pivot, so each
            /// pooled copy spans the width and is placed by a negative y. A tap on the backdrop
            /// closes the popup.
            /// </summary>
            private void Awake()
            {
                this.BindUIChildren();
                m_momentItemPrefab.transform.RectTransform().SetAnchorAndStayPosition(Vector2.up,Vector2.one);
                m_momentItemPrefab.transform.RectTransform().SetPivotAndStayPosition(new Vector2(0, 1));
                m_momentItemPrefab.transform.RectTransform().anchoredPosition = Vector3.zero;
                m_momentItemPrefab.transform.RectTransform().sizeDelta = new Vector2(0, m_momentItemPrefab.transform.RectTransform().rect.height);
                m_imgBg.raycastTarget = true;
                m_imgBg.AddClickListener(OnBgBtnClickCallBack);
            }

            /// <summary>
            /// Newsfeed mode shows one option per unused topic, labelled with the social record's
            /// name. Each option's index is its position in m_dialogInfos, and OnItemClickCallBack
            /// reads the topic back by that index. Options are stacked ItemWidth + 5 = 91 apart: y
            /// 0, -91, -182.
            /// </summary>
            internal void SetData(MessageType type,NewsFeedBoxInfo newsFeedBoxInfo)
            {
                m_txtTitle.text = "newsfeed_send".GetLanguage();
                hight = 0;
                m_dialogInfos.Clear();
                m_newsFeedBoxInfo = newsFeedBoxInfo;
                m_curmessageType = type;
                m_socialProfile = GameEntry.Data.GetData<SocialData>();
                m_dialogInfos = m_socialProfile.GetAllUnusedNewfeedDialogInfos();
                for (int i = 0; i < m_dialogInfos.Count; i++)
                {
                    SocialConfig.Record socialContent = SocialConfig.FindConfigByid(m_dialogInfos[i].socialId);
                    MomentsMessageItem item = GameEntry.GOPool.GetGameObjectByPrefab<MomentsMessageItem>(m_momentItemPrefab);
                    item.transform.SetParent(m_content);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;
                    item.transform.RectTransform().anchoredPosition = new Vector2(0, -hight);
                    item.transform.RectTransform().sizeDelta = new Vector2(0, m_momentItemPrefab.transform.RectTransform().rect.height);
                    item.SetActive(true);
                    item.MomentsMessageInfo = this;
                    // The handler is added each time a pooled option is filled.
                    // MomentsMessageItem.OnReset clears all handlers on release, so a reused
                    // option does not call several handlers.
                    item.OnSelectItemCallBack += OnItemClickCallBack;
                    item.SetData(socialContent.name, i);
                    hight += item.ItemWidth + 5;
                    m_list.Add(item);
                }
            }

            /// <summary>
            /// Select mode shows one option per language id in selects. The option's position is
            /// sent back unchanged as the selection index.
            /// </summary>
            internal void SetData(DialogInfo dialogInfo,MessageType type,string[] selects)
            {
                m_txtTitle.text = "newsfeed_send".GetLanguage();
                m_dialogInfo = dialogInfo;
                hight = 0;
                m_curmessageType = type;
                Debug.Log("选择列表的长度"+selects.Length);
                for (int i = 0; i < selects.Length; i++)
                {
                    MomentsMessageItem item = GameEntry.GOPool.GetGameObjectByPrefab<MomentsMessageItem>(m_momentItemPrefab);
                    item.transform.SetParent(m_content);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;
                    item.transform.RectTransform().anchoredPosition = new Vector2(0, -hight);
                    item.transform.RectTransform().sizeDelta = new Vector2(0, m_momentItemPrefab.transform.RectTransform().rect.height);
                    item.SetActive(true);
                    item.MomentsMessageInfo = this;
                    item.OnSelectItemCallBack += OnItemClickCallBack;
                    item.SetData(selects[i], i);
                    hight += item.ItemWidth + 5;
                    m_list.Add(item);
                }
            }

            /// <summary>
            /// How the picked index is used depends on the mode. After that, the popup returns its
            /// options to the pool and hides itself.
            /// </summary>
            private void OnItemClickCallBack(int index)
            {
                switch (m_curmessageType)
                {
                    case MessageType.Newsfeed:
                        Debug.Log("发送新话题 index"+index);
                        // The index is the option's position in the list filled by the
                        // Newsfeed-mode SetData.
                        DialogInfo info= m_dialogInfos[index];
                        if (m_newsFeedBoxInfo == null)
                        {
                            // Used when no panel was passed in; it finds the panel on the open
                            // UIApp form.
                            m_newsFeedBoxInfo = GameEntry.UI.GetUIForm<UIApp>().m_newsfeedBoxInfo;
                        }
                        if (info!=null)
                        {
                            // The add button stays disabled until SetBtnState or the panel's
                            // OnReset enables it again.
                            m_newsFeedBoxInfo.m_addMomentBtn.interactable = false;
                            m_newsFeedBoxInfo.AddNewNewsfeed(info);
                        }

                        break;
                    case MessageType.Select:
                        //继续执行游戏流程
                        SocialConfig.Record socialConfig = SocialConfig.FindConfigByid(m_dialogInfo.socialId);
                        // The selection event carries the social record's dialogue_id and the
                        // chosen option's index.
                        GameEntry.Event.Fire(SelectNewsfeedEventArgs.EventID, new SelectNewsfeedEventArgs(socialConfig.dialogue_id, index));
                        UnityEngine.Debug.Log("选择步骤");
                        break;
                }
                OnReset();
                gameObject.SetActive(false);
            }

            /// <summary>
            /// 重置变量
            /// </summary>
            internal void OnReset()
            {
                // Each option's handlers are cleared before it goes back to the pool. The topic
                // list, dialog and target panel are also dropped, so a fresh SetData starts empty.
                for (int i = 0; i < m_list.Count; i++)
                {
                    m_list[i].OnReset();
                    GameEntry.GOPool.ReleaseObject(m_list[i].gameObject);
                }
                m_list.Clear();
                m_dialogInfos.Clear();
                m_dialogInfo = null;
                m_newsFeedBoxInfo = null;
            }

            /// <summary>
            /// A tap on the backdrop closes the popup without a choice. In Select mode, the row
            /// keeps its options in m_selects, so its reply sign can reopen them.
            /// </summary>
            private void OnBgBtnClickCallBack()
            {
                OnReset();
                gameObject.SetActive(false);
            }

        }
        /// <summary>
        /// 弹出框每条的信息
        /// </summary>
        public class MomentsMessageItem : MonoBehaviour
        {
            [UIChildAttribute("btn_purple")]
            private Button m_imgBg;
            [UIChildAttribute("txt_options")]
            private Text m_txtMessage;
            public PopoutBox MomentsMessageInfo { get; set; }
            private int m_index;
            public event Action<int> OnSelectItemCallBack;

            /// <summary>
            /// Fixed value of 86 that PopoutBox uses as the vertical step between options.
            /// </summary>
            public int ItemWidth => 86;
            private void Awake()
            {
                this.BindUIChildren();
                m_imgBg.onClick.AddListener(OnBgClickCallBack);
            }

            internal void SetData(string languageId,int index)
            {
                m_index = index;
                m_txtMessage.text =LanguageManager.GetLanguage(languageId);
            }

            /// <summary>
            /// Reports the index stored by SetData to whichever handlers are attached.
            /// </summary>
            private void OnBgClickCallBack()
            {
                OnSelectItemCallBack?.Invoke(m_index);
            }

            /// <summary>
            /// 重置变量
            /// </summary>
            internal void OnReset()
            {
                // Drops every attached handler, so a pooled option starts with none when it is
                // reused.
                OnSelectItemCallBack = null;
            }
        }
        #endregion
    }
}
