/*
 * Runs a card-draw screen in which the player buys a round, the server answers with a list of
 * boxes shown as three bubbles, the player spends one chance at a time to open a bubble and reveal
 * its reward, and the round ends with Done or Back. The purchase handlers check the busy flags,
 * send a request and set m_isBuyIng. The three subscribed response handlers write the server's
 * answer into the shared user and item data, clear that flag and call RefreshDrawCard, which
 * redraws every widget from that data. The nested DropLibraryView builds a slide-up list of the
 * pool's cards grouped by grade from config. BubbleGroup owns the bubble items, their fly-in
 * tweens and when they accept clicks. A scheduler drives the free-draw countdown while no round is
 * active.
 */
using System;
using System.Collections.Generic;
using DalveTec.Language;
using GameFramework.Event;
using DalveTec.Card;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DalveTec.UI
{
    /// <summary>
    /// OnInit runs once to bind widgets and listeners. OnOpen subscribes to the responses and
    /// redraws, and OnClose undoes the subscriptions, timer and sub-views so the next OnOpen starts
    /// from the data again.
    /// </summary>
    public class UIlottery : UGuiForm
    {
        [UIChild("back")]
        public UnityEngine.UI.Button m_backButton;//返回
        [UIChild("diamond")]
        public UnityEngine.UI.Button m_buyDiamondBtn;
        [UIChild("txt_number")]
        public UnityEngine.UI.Text m_diamondNum;

        [UIChild("img_basemap")]
        public UnityEngine.UI.Image m_bg;
        [UIChild("img_basemap_blurry")]
        public UnityEngine.UI.Image m_bgBlur;

        [UIChild("group5")]
        public UnityEngine.RectTransform m_buyBtnGroup;
        [UIChild("txt_diamond_big_number")]
        public UnityEngine.UI.Text m_buyNeed;//所需钻石
        [UIChild("memoriesbig")]
        public UnityEngine.UI.Button m_buyBtn;
        [UIChild("time")]
        public UnityEngine.RectTransform m_freeBuyTimeTr;
        [UIChild("txt_time")]
        public UnityEngine.UI.Text m_freeBuyTime;//免费获得倒计时

        [UIChild("group6")]
        public UnityEngine.RectTransform m_buyOverBtnGroup;
        [UIChild("diamond2")]
        public UnityEngine.RectTransform m_buyOverBtnNeedTr;
        [UIChild("txt_diamond_big_number2")]
        public UnityEngine.UI.Text m_buyOverBuyCountNeed;//所需记忆碎片
        [UIChild("memories")]
        public UnityEngine.UI.Button m_buyOverBuyCountBtn;//购买记忆碎片
        [UIChild("done")]
        public UnityEngine.UI.Button m_buyOverDoneBtn;//结束

        //抽卡信息提示
        [UIChild("group4")]
        public UnityEngine.RectTransform m_viewStateInfoTextTr;
        [UIChild("txt_instructions")]
        public UnityEngine.UI.Text m_viewStateInfoText;

        [UIChild("group3", typeof(DropLibraryView))]
        public DropLibraryView m_dropLibraryView;

        [UIChild("group2", typeof(BubbleGroup))]
        public BubbleGroup m_bubbleGroupView;

        /// <summary>
        /// Set when a purchase or sync request is sent and cleared by every response handler and by
        /// OnClose. While it is set, the buy, chance, choose, done and back handlers refuse with a
        /// network-delay tip.
        /// </summary>
        private bool m_isBuyIng;
        /// <summary>
        /// Set by OnClickChoosing as soon as a bubble is tapped, and cleared at the top of
        /// OnClickChoose once the bubble's click effect has finished, so the other buttons are
        /// blocked while that effect plays.
        /// </summary>
        private bool m_isChooseIng;
        /// <summary>
        /// True while BubbleGroup.PlayResetBubble runs after Done; RefreshButton keeps the buy
        /// button disabled for that time, and the effect's callback clears it.
        /// </summary>
        private bool m_isPlayEndEffect;

        /// <summary>
        /// Free-draw countdown scheduler. It is non-null only while running, because
        /// RefreshFreeTime and OnClose null it after stopping, so RefreshDrawCard never starts a
        /// second one.
        /// </summary>
        private DalveTec.Schedule.Scheduler m_timer;
        /// <summary>
        /// Fade of the blurred background. It is kept alive after finishing so that each
        /// RefreshDrawCard can replay it forward when a round is active or backward when none is.
        /// </summary>
        private DG.Tweening.Tweener m_bgRulerTweener;
        /// <summary>
        /// Memory config record 1, reloaded on every refresh. Its price list is indexed by the
        /// number of boxes already chosen, free_time counts minutes, and itemid identifies the
        /// chance item in purchase responses.
        /// </summary>
        private Config.MemoryConfig.Record m_lotteryMemoryConfig;
        /// <summary>
        /// Shared user data. drawCardInfo holds the current round's boxes and is null or empty when
        /// no round is active; m_cardPropCount is the number of unspent chances.
        /// </summary>
        private DalveTec.Data.UserData m_userProfile;

        /// <summary>
        /// Builds everything that lives for the form's whole life: bound widgets, the reusable
        /// background fade, the bubble callbacks and the button listeners. Per-open state is set up
        /// in OnOpen instead.
        /// </summary>
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);

            this.BindUIChildren();

            this.m_buyDiamondBtn.SetActive(false);

            this.m_bg.raycastTarget = true;
            // The blur starts almost transparent. The tween created next fades it to alpha 1 over
            // 0.5 s, and playing that tween backwards returns it to this starting alpha.
            this.m_bgBlur.Alpha(0.01f);
            this.m_bgRulerTweener = this.m_bgBlur.DOFade(1f, 0.5f);
            this.m_bgRulerTweener.Pause();
            // Without disabling auto-kill, the tween would be destroyed after its first completion
            // and later PlayForward and PlayBackwards calls would do nothing; OnDestroy kills it
            // explicitly instead.
            this.m_bgRulerTweener.SetAutoKill(false);

            // Tapping a bubble first calls OnClickChoosing to block other input, then calls
            // OnClickChoose with that bubble's box once its click effect finishes.
            this.m_bubbleGroupView.actionOnClickChoose = OnClickChoose;
            this.m_bubbleGroupView.actionOnClickChooseIng = OnClickChoosing;

            this.m_backButton.AddClickListener(OnClickClose); ;

            this.m_buyDiamondBtn.onClick.AddListener(OnClickDiamond);
            this.m_buyBtn.onClick.AddListener(OnClickBuyBtn);
            this.m_buyOverDoneBtn.onClick.AddListener(OnClickDone);
            this.m_buyOverBuyCountBtn.onClick.AddListener(OnClickBuyCountBtn);

            this.NeedDiamondParam = new UIDiamondParam()
            {
                m_ViewDirection = UIDiamondDirection.Left,
                m_ViewItemList = new List<UIDiamondItem>() { UIDiamondItem.Diamond }
            };
        }

        /// <summary>
        /// Subscribes before redrawing, so responses to requests sent from this screen reach the
        /// handlers for as long as the form stays open.
        /// </summary>
        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Paired with OUnRsigerEvent in OnClose; the two must stay symmetric or a handler
            // stays registered after the form closes.
            OnRsigerEvent();
            RefreshDrawCard();
        }

        protected internal override void OnResume()
        {
            base.OnResume();
        }

        protected internal override void OnOpened(object userData)
        {
            base.OnOpened(userData);

            // userData is unboxed straight to bool, so opening this form with null or a non-bool
            // userData throws here.
            if ((bool)userData)
            {
                GameEntry.UI.RefocusUIForm(UIForm);
            }
        }

        /// <summary>
        /// Rebuilds the whole screen from the shared data. Response handlers and the Done flow call
        /// it after changing drawCardInfo or m_cardPropCount, so any new state needs to be derived
        /// here rather than tracked separately.
        /// </summary>
        void RefreshDrawCard()
        {
            SetDiamond();

            // The profile is fetched again on every refresh, so the properties below always read
            // the latest drawCardInfo and chance count.
            m_lotteryMemoryConfig = Config.MemoryConfig.FindConfigByid(1);
            m_userProfile = GameEntry.Data.GetData<Data.UserData>();
            // A round is active once the server has returned a non-empty box list; that single
            // fact picks the blur, the timer, the button group and whether bubbles are shown or
            // reset.
            bool isBuy = IsBuy;
            if (isBuy)
            {
                m_bgRulerTweener.PlayForward();
            }
            else
            {
                m_bgRulerTweener.PlayBackwards();
            }

            // The countdown runs only between rounds. The null check stops a second scheduler from
            // starting when RefreshDrawCard runs again before RefreshFreeTime stops the first.
            if (!isBuy && m_timer == null)
            {
                m_timer = GameEntry.Schedule.StartNew(1, OnTimer);
            }

            bool hasBuyCount = HasBuyCount;
            RefreshButton();
            m_dropLibraryView.SetData();
            // The prize-pool toggle is enabled only while the player holds no unspent chance, and
            // disabling it also collapses the panel if it is open.
            m_dropLibraryView.SetOpenBtn(!hasBuyCount);
            // During a round, the bubbles are filled with the boxes; otherwise they are snapped
            // back to their start point with paused fly-in tweens, ready for the next round.
            if (isBuy)
            {
                m_bubbleGroupView.SetData(this, m_userProfile, hasBuyCount);
            }
            else
            {
                m_bubbleGroupView.ResetBubblePos();
            }

            SetLotteryText();
        }

        /// <summary>
        /// Counts boxes whose status is 0 and compares with the list size, so an empty list counts
        /// as done. drawCardInfo must be non-null here, because unlike DrawCardOverCount this loop
        /// has no null check.
        /// </summary>
        bool IsDrawCardDone
        {
            get
            {
                int OverCount = 0;
                for (int i = 0; i < m_userProfile.drawCardInfo.Count; i++)
                {
                    // 0为已选择
                    if (m_userProfile.drawCardInfo[i].status == 0)
                    {
                        OverCount++;
                    }
                }
                // 三个回忆盒子都选中后为true
                return OverCount == m_userProfile.drawCardInfo.Count;
            }
        }

        /// <summary>
        /// Null-safe: returns false before any profile has been loaded.
        /// </summary>
        bool HasBuyCount
        {
            get
            {
                // 圆圈数大于零即为true
                return m_userProfile != null && m_userProfile.m_cardPropCount > 0;
            }
        }

        /// <summary>
        /// Reads m_userProfile without a null check, so it must be called only after
        /// RefreshDrawCard has loaded the profile.
        /// </summary>
        bool IsBuy
        {
            get
            {
                return m_userProfile.drawCardInfo != null && m_userProfile.drawCardInfo.Count > 0;
            }
        }

        /// <summary>
        /// Number of boxes already chosen, and 0 when the list is null or empty. It serves as the
        /// price index: with two boxes chosen, the next chance costs price[2].
        /// </summary>
        int DrawCardOverCount
        {
            get
            {
                int OverCount = 0;
                for (int i = 0; m_userProfile.drawCardInfo != null && i < m_userProfile.drawCardInfo.Count; i++)
                {
                    // 0为已选择
                    if (m_userProfile.drawCardInfo[i].status == 0)
                    {
                        OverCount++;
                    }
                }
                // 已选择的回忆盒子数
                return OverCount;
            }
        }

        void SetDiamond()
        {
        }

        void OnClickDiamond()
        { 
        }

        /// <summary>
        /// 刷新抽卡按钮组
        /// </summary>
        public void RefreshButton()
        {
            //两种状态“抽卡”和“换卡”
            //开始抽卡状态下按钮Group
            m_buyBtnGroup.SetActive(!IsBuy);
            // While the end-of-round effect plays, the start button stays visible but is disabled,
            // so a new round cannot start before the bubbles finish resetting.
            m_buyBtn.SetEnable(!m_isPlayEndEffect);
            //换卡状态下按钮Group
            m_buyOverBtnGroup.SetActive(IsBuy);

            //刷新抽卡状态下按钮Group
            if (IsBuy)
            {
                // The chance button works only when the player holds no chance and some box is
                // still unchosen. For example, with 3 boxes, 1 chosen and no chance, it shows
                // price[1].
                bool isNeedBuy = !HasBuyCount && !IsDrawCardDone;
                m_buyOverBtnNeedTr.SetActive(isNeedBuy);
                m_buyOverBuyCountBtn.SetEnable(isNeedBuy);
                if (isNeedBuy)
                {
                    // price must have more entries than the number of boxes that can be chosen
                    // before the round ends, or this index runs past the list.
                    m_buyOverBuyCountNeed.text = m_lotteryMemoryConfig.price[DrawCardOverCount] + "";
                }
                (m_buyOverBuyCountBtn.targetGraphic as UnityEngine.UI.Image).SetGray(HasBuyCount || IsDrawCardDone);
            }
            else//刷新换卡状态下按钮Group
            {
                bool isFree = false;
                IsFreeBuy(out isFree);
                // Between rounds DrawCardOverCount is 0, so this shows price[0], the same amount
                // OnClickBuyBtn checks against. "Free" replaces it once the cooldown has passed.
                m_buyNeed.text = (isFree ? "Free" : m_lotteryMemoryConfig.price[DrawCardOverCount] + "");
            }
        }

        /// <summary>
        /// Starts a round by sending a sync request with status 1; ServerBackBuyCardOver receives
        /// the box list and clears m_isBuyIng.
        /// </summary>
        void OnClickBuyBtn()
        {
            if (m_isBuyIng || m_isChooseIng)
            {
                DalveTec.UI.Common.Public.GameNotice.Instance.AddNotice(DalveTec.UI.Common.Public.GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("network_delay"));
                return;
            }

            // The start button is ignored during a round or while a chance is unspent, even though
            // RefreshButton already hides it during a round.
            if (IsBuy || HasBuyCount)
            {
                return;
            }

            bool isFree = false;
            IsFreeBuy(out isFree);
            // A due free draw sends the same request without a cost check; the response handler
            // then restamps the free time.
            if (isFree)
            {
                SyncDrawRoleRequest request = new SyncDrawRoleRequest();
                request.status = 1;
                GameEntry.Net.Send(request);
                m_isBuyIng = true;
            }
            else
            {
                Data.ItemData itemData = GameEntry.Data.GetData<Data.ItemData>();
                int itemCount = itemData.GetItemCount(10002);
                // The round price is always price[0] compared against the count of item 10002. On
                // a shortfall, only a tip is shown and no request is sent.
                if (itemCount >= m_lotteryMemoryConfig.price[0])
                {
                    SyncDrawRoleRequest request = new SyncDrawRoleRequest();
                    request.status = 1;
                    GameEntry.Net.Send(request);
                    m_isBuyIng = true;
                }
                else
                {
                    Common.Public.GameNotice.Instance.AddNotice(Common.Public.GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("diamond_insufficient"));
                }
            }
        }

        /// <summary>
        /// Buys one more chance during a round. ServerBackCardBuyCountOver stores the returned
        /// chance count and clears m_isBuyIng.
        /// </summary>
        void OnClickBuyCountBtn()
        {
            if (m_isBuyIng || m_isChooseIng)
            {
                DalveTec.UI.Common.Public.GameNotice.Instance.AddNotice(DalveTec.UI.Common.Public.GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("network_delay "));
                return;
            }

            if (HasBuyCount)
            {
                return;
            }

            Data.ItemData m_itemData = GameEntry.Data.GetData<Data.ItemData>();
            int itemCount = m_itemData.GetItemCount(10002);

            // This repeats the HasBuyCount test but also skips the purchase entirely when the
            // profile is not loaded.
            if (m_userProfile != null && m_userProfile.m_cardPropCount < 1)
            {
                // The price grows with the number of boxes already chosen, indexed by
                // DrawCardOverCount as in RefreshButton.
                if (itemCount >= m_lotteryMemoryConfig.price[DrawCardOverCount])
                {
                    BuyDrawCardChanceRequest request = new BuyDrawCardChanceRequest();
                    GameEntry.Net.Send(request);
                    m_isBuyIng = true;
                }
                else
                {
                    Common.Public.GameNotice.Instance.AddNotice(Common.Public.GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("diamond_insufficient"));
                }
            }
        }

        /// <summary>
        /// Called by BubbleGroup the moment a bubble is tapped, before its click effect plays, so
        /// Done, Back and the buy buttons refuse input until OnClickChoose runs.
        /// </summary>
        void OnClickChoosing()
        {
            m_isChooseIng = true;
        }

        /// <summary>
        /// 选中一个回忆盒子
        /// </summary>
        /// <param name="_chooseInfo"></param>
        void OnClickChoose(CardRoleStatusInfo _chooseInfo)
        {
            // The choosing flag is cleared first, so the check below blocks only on a pending
            // purchase.
            m_isChooseIng = false;
            if (m_isBuyIng || m_isChooseIng)
            {
                DalveTec.UI.Common.Public.GameNotice.Instance.AddNotice(DalveTec.UI.Common.Public.GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("network_delay "));
                return;
            }
            // The box index sent to the server is this entry's position in drawCardInfo;
            // ServerBackChooseCard uses the echoed index to update the same entry.
            int rolePos = m_userProfile.drawCardInfo.FindIndex(a => a == _chooseInfo);
            DrawCardRequest request = new DrawCardRequest();
            request.roleId = _chooseInfo.id;
            request.recollectionBoxId = rolePos;
            GameEntry.Net.Send(request);
        }

        /// <summary>
        /// Ends a round. A chance that has not been spent blocks it; a fully chosen round ends at
        /// once; otherwise a confirm dialog asks first, and its OK runs the same end path.
        /// </summary>
        void OnClickDone()
        {
            if (m_isBuyIng || m_isChooseIng)
            {
                DalveTec.UI.Common.Public.GameNotice.Instance.AddNotice(DalveTec.UI.Common.Public.GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("network_delay "));
                return;
            }
            // 还有抽卡次数提示“请先选择”
            if (HasBuyCount)
            {
                DalveTec.UI.Common.Public.GameNotice.Instance.AddNotice(DalveTec.UI.Common.Public.GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("select_leave_tips_menory"));
                return;
            }
            // 勾选完三张卡牌后结束
            if (IsDrawCardDone)
            {
                // Ends the round with a server sync, a redraw and the end-of-round bubble effect.
                OnEndDrawCard(true, true, true);
            }
            else
            {
                // 未选完提示
                UIDialogOkCancle.DialogData data = new UIDialogOkCancle.DialogData("leave_menory");
                // The callback also calls RefreshDrawCard again after OnEndDrawCard has already
                // redrawn.
                data.onOK += () =>
                {
                    OnEndDrawCard(true, true, true);
                    RefreshDrawCard();
                };
                GameEntry.UI.OpenUIForm<UIDialogOkCancle>(UIGroup.Popup, false, data);
            }

            // Runs on every path that reaches it, including when the dialog is only opened, so the
            // prize-pool toggle is disabled before the player answers.
            m_dropLibraryView.SetOpenBtn(false);
        }

        /// <summary>
        /// Same gating as OnClickDone, but the round is ended without a redraw or effect, and the
        /// form then closes.
        /// </summary>
        void OnClickClose()
        {
            if (m_isBuyIng || m_isChooseIng)
            {
                DalveTec.UI.Common.Public.GameNotice.Instance.AddNotice(DalveTec.UI.Common.Public.GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("network_delay "));
                return;
            }

            if (HasBuyCount)
            {
                DalveTec.UI.Common.Public.GameNotice.Instance.AddNotice(DalveTec.UI.Common.Public.GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("select_leave_tips_menory"));
                return;
            }
            if (IsDrawCardDone)
            {
                // Sends the end-of-round sync and clears local data before closing, so reopening
                // starts between rounds.
                OnEndDrawCard(false);
                Close();
            }
            else
            {
                UIDialogOkCancle.DialogData data = new UIDialogOkCancle.DialogData("leave_menory");
                data.onOK += () =>
                {
                    OnEndDrawCard(false);
                    Close();
                };
                GameEntry.UI.OpenUIForm<UIDialogOkCancle>(UIGroup.Popup, false, data);
            }
        }

        /// <summary>
        /// Clears the round locally, optionally tells the server with status 0, and optionally
        /// redraws and plays the bubble return effect. Redraw happens before the effect so the
        /// start button shows disabled while the effect plays.
        /// </summary>
        void OnEndDrawCard(bool _needRefreshUI, bool _needServer = true, bool _needPlayDoneEffect = false)
        {
            Data.UserData userData = GameEntry.Data.GetData<Data.UserData>();
            // A new empty list rather than null, so IsBuy turns false and IsDrawCardDone treats
            // the cleared round as done.
            userData.drawCardInfo = new List<CardRoleStatusInfo>();
            m_userProfile.m_cardPropCount = 0;
            if (_needServer)
            {
                SyncDrawRoleRequest request = new SyncDrawRoleRequest();
                request.status = 0;
                GameEntry.Net.Send(request);
            }

            // RefreshDrawCard now sees no round: the blur fades out, the countdown starts, and the
            // bubbles snap back without being given new data.
            if (_needRefreshUI)
            {
                RefreshDrawCard();
            }

            if (_needPlayDoneEffect)
            {
                m_isPlayEndEffect = true;
                RefreshButton();
                // The bubble items still hold the entries of the finished round, so
                // PlayResetBubble can still see which boxes had status 0 even though drawCardInfo
                // was replaced above.
                m_bubbleGroupView.PlayResetBubble(m_bg.rectTransform, delegate ()
                {
                    m_isPlayEndEffect = false;
                    RefreshButton();
                });
            }
        }

        /// <summary>
        /// Called by the scheduler. It updates the countdown text only between rounds and stops the
        /// scheduler once the free draw is due.
        /// </summary>
        void RefreshFreeTime()
        {
            bool isDrawCard = m_userProfile.drawCardInfo != null && m_userProfile.drawCardInfo.Count > 0;
            if (!isDrawCard)
            {
                bool isOver = false;
                TimeSpan time = IsFreeBuy(out isOver);
                // Hours are the total hours, not wrapped at 24. For example, 26 h 5 min 3 s shows
                // as "26:05:03".
                m_freeBuyTime.text = isOver ?
                    "00:00:00" :
                    (int)time.TotalHours + ":" +
                    time.Minutes.ToString("00") + ":" +
                    time.Seconds.ToString("00");
                // When the cooldown ends, the button text switches to Free and the scheduler is
                // stopped and nulled, so the next RefreshDrawCard may start a new one.
                if (isOver)
                {
                    RefreshButton();
                    if (m_timer != null)
                    {
                        GameEntry.Schedule.Stop(m_timer);
                    }
                    m_timer = null;
                }
            }
        }

        /// <summary>
        /// Returns the time left until the next free draw, and sets _isFree when that time is
        /// already past.
        /// </summary>
        TimeSpan IsFreeBuy(out bool _isFree)
        {
            DateTime dateOld = Data.UserData.ConvertTimeStampToLocalTime(m_userProfile.lastTimeFreeDrawCard);
            // free_time counts minutes. For example, free_time 1440 moves the last free draw 86400
            // seconds forward.
            dateOld = dateOld.AddSeconds(m_lotteryMemoryConfig.free_time * 60);

            TimeSpan time = dateOld - m_userProfile.CurrentZoneServerTime;
            // Only a strictly negative remaining time counts as free; exactly zero ticks is still
            // shown as a countdown.
            _isFree = time.Ticks < 0;
            return time;
        }

        void SetLotteryText()
        {
            string lanKey = string.Empty;
            
            // The three conditions cover every combination of IsBuy and HasBuyCount exactly once,
            // so a language key is always chosen.
            if (!IsBuy)
            {
                lanKey = "begin_memory";
            }
            if (IsBuy && HasBuyCount)
            {
                lanKey = "select_menory";
            }
            if (IsBuy && !HasBuyCount)
            {
                lanKey = "continue_menory";
            }

            string infoText = LanguageManager.GetLanguage(lanKey);
            m_viewStateInfoText.text = infoText;
        }

        /// <summary>
        /// The scheduler's flag argument is ignored; every tick just recomputes the countdown from
        /// the stored timestamps.
        /// </summary>
        void OnTimer(bool _isFist)
        {
            RefreshFreeTime();
        }

        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        private void OnRsigerEvent()
        {
            GameEntry.Event.Subscribe(CommonEventArgs<SyncDrawRoleResponse>.EventId, ServerBackBuyCardOver);
            GameEntry.Event.Subscribe(CommonEventArgs<BuyDrawCardChanceResponse>.EventId, ServerBackCardBuyCountOver);
            GameEntry.Event.Subscribe(CommonEventArgs<DrawCardResponse>.EventId, ServerBackChooseCard);
        }

        /// <summary>
        /// Must remove exactly the three handlers added in OnRsigerEvent; OnClose calls it.
        /// </summary>
        private void OUnRsigerEvent()
        {
            GameEntry.Event.Unsubscribe(CommonEventArgs<SyncDrawRoleResponse>.EventId, ServerBackBuyCardOver);
            GameEntry.Event.Unsubscribe(CommonEventArgs<BuyDrawCardChanceResponse>.EventId, ServerBackCardBuyCountOver);
            GameEntry.Event.Unsubscribe(CommonEventArgs<DrawCardResponse>.EventId, ServerBackChooseCard);
        }

        /// <summary>
        /// Answers both sync requests: status 1 from the buy button and status 0 from
        /// OnEndDrawCard. The server's box list replaces drawCardInfo in both cases.
        /// </summary>
        private void ServerBackBuyCardOver(object sender, GameEventArgs e)
        {
            CommonEventArgs<SyncDrawRoleResponse> response = e as CommonEventArgs<SyncDrawRoleResponse>;
            if (response.errno == 0 && response.data.err == null)
            {
                m_userProfile.drawCardInfo = response.data.roleStatusList;

                //更改记忆碎片数据
                Data.ItemData itemData = GameEntry.Data.GetData<Data.ItemData>();
                // Writes the currency entry returned by the server back into the item data, so
                // later cost checks see the new count.
                itemData.ReplaceItem(response.data.diamonds);

                Data.UserData userData = GameEntry.Data.GetData<Data.UserData>();
                //买记忆碎片
                if (m_userProfile.drawCardInfo != null && m_userProfile.drawCardInfo.Count > 0) 
                {
                    // Starting a round comes with one chance. An empty list, as returned after
                    // ending a round, leaves the count unchanged.
                    userData.m_cardPropCount = 1;
                }
                //买包免费
                bool isFree = false;
                IsFreeBuy(out isFree);
                // When the free draw was due, the free time is restamped to the current server
                // time, which restarts the countdown from its full length.
                if (isFree)
                {
                    m_userProfile.lastTimeFreeDrawCard = m_userProfile.CurrentZoneServerStamp;
                }
                // Redraws with the new round: the blur fades in, the bubbles fly in, and the
                // chance button and text follow the new state.
                RefreshDrawCard();

                // Other screens are told to recompute their notification dots, since the free-draw
                // and currency state has changed.
                GameEntry.Event.Fire(Events.HomeRefreshRedPointEventArgs.EventId, new Events.HomeRefreshRedPointEventArgs());
            }
            else
            {
                UnityEngine.Debug.Log("ServerBackBuyCardOver --"+ (response.errno >0 ? response.errmsg : "k None") +"--"+ (response.data.err != null ? response.data.err.msg : "none"));
            }
            // Cleared on failure too, so a rejected request never leaves the buttons locked.
            m_isBuyIng = false;
        }

        /// <summary>
        /// The response carries several items. The one whose id matches the config's itemid is the
        /// chance counter and sets m_cardPropCount; every other item replaces its entry in the item
        /// data.
        /// </summary>
        private void ServerBackCardBuyCountOver(object sender, GameEventArgs e)
        {
            CommonEventArgs<BuyDrawCardChanceResponse> response = e as CommonEventArgs<BuyDrawCardChanceResponse>;
            if (response.errno == 0 && response.data.err == null)
            {
                Data.ItemData m_itemData = GameEntry.Data.GetData<Data.ItemData>();
                for (int i = 0; i < response.data.ItemInfoList.Count; i++)
                {
                    //单独储存记忆碎片
                    if (response.data.ItemInfoList[i].id == m_lotteryMemoryConfig.itemid)
                    {
                        Data.UserData userData = GameEntry.Data.GetData<Data.UserData>();
                        userData.m_cardPropCount = response.data.ItemInfoList[i].count;
                    }
                    else
                    {
                        m_itemData.ReplaceItem(response.data.ItemInfoList[i]);
                    }
                }
                // Redraw makes the chosen-state bubbles clickable, because BubbleItem.SetGetEvent
                // now sees a chance.
                RefreshDrawCard();
            }
            // Cleared whether or not the purchase succeeded.
            m_isBuyIng = false;
        }

        /// <summary>
        /// Applies the reward for an opened box. It shows or stores the reward by kind, marks the
        /// box chosen, spends the chance, and may fire a star animation from that bubble.
        /// </summary>
        private void ServerBackChooseCard(object sender, GameEventArgs e)
        {
            // Stays 0 unless the reward is an item whose first use effect has type 4; then it
            // holds the reward count and triggers the star event below.
            int starNum = 0;
            CommonEventArgs<DrawCardResponse> response = e as CommonEventArgs<DrawCardResponse>;
            Data.ItemData itemData = GameEntry.Data.GetData<Data.ItemData>();
            if (response.errno == 0 && response.data.err == null)
            {
                //回忆卡介绍
                if (response.data.CardInfo != null)
                {
                    // When the response carries a CardInfo, a card notice is queued with level 1
                    // and star 1, followed by a separate tip.
                    Common.Public.GameNotice.Instance.AddNotice(Common.Public.GameNotice.NoticeType.Card, new UIlotteryCard.LotteryCardInfo()
                    {
                        m_cardinfo = new CardInfo()
                        {
                            id = response.data.CardInfo.id,
                            level = 1,
                            star = 1
                        },
                        m_isNew = false
                    });
                    Common.Public.GameNotice.Instance.AddNotice(DalveTec.UI.Common.Public.GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("decompose_menory"));
                }
                else if (response.data.RewardInfo != null && response.data.RewardInfo.type == 2)
                {
                    Data.CardData cardData = GameEntry.Data.GetData<Data.CardData>();
                    Config.CardConfig.Record cardConfig = Config.CardConfig.FindConfigByid(response.data.RewardInfo.id);
                    // A reward of type 2 is a card, added to the local card data by id.
                    cardData.AddCard(response.data.RewardInfo.id, true);

                    // A card whose config has card_dialogue above zero triggers a full social sync
                    // request.
                    if(cardConfig != null && cardConfig.card_dialogue > 0)
                    {
                        //记忆卡有剧情 需要强制下载更新剧情
                        DalveTec.Social.SyncRequest req = new DalveTec.Social.SyncRequest();
                        req.socialType = SocialType.All;
                        GameEntry.Net.Send(req);
                    }
                }
                else if (response.data.RewardInfo != null && response.data.RewardInfo.type == 1)
                {
                    // A reward of type 1 is an item; its config must exist, because use_effect is
                    // read without a null check.
                    Config.ItemConfig.Record tempItemConfig = Config.ItemConfig.FindConfigByid(response.data.RewardInfo.id);

                    //重复的奖励
                    if (tempItemConfig.use_effect.Count > 0)
                    {
                        Config.ItemConfig_Effect effect = tempItemConfig.use_effect[0];
                        if (effect.type == 4)
                        {
                            starNum = response.data.RewardInfo.count;
                        }
                    }

                    // The item is added to the local item data with the rewarded count, whether or
                    // not it feeds the star animation.
                    ItemInfo itemInfo = new ItemInfo()
                    {
                        id = response.data.RewardInfo.id,
                        count = response.data.RewardInfo.count,
                    };
                    itemData.AddItem(itemInfo);
                }

                // A choice always spends the single chance held; the next one must be bought with
                // the chance button.
                m_userProfile.m_cardPropCount = 0;
                // The box is found by the index echoed from the request that OnClickChoose sent,
                // and status 0 marks it chosen for IsDrawCardDone and DrawCardOverCount.
                CardRoleStatusInfo temp = m_userProfile.drawCardInfo[response.data.request.recollectionBoxId];
                temp.RewardInfo = response.data.RewardInfo;
                temp.status = 0;
                temp.CardInfo = response.data.CardInfo;
                if (starNum > 0)
                {
                    // The bubble is found by role id; when none matches, no star event is fired.
                    BubbleGroup.BubbleItem itemListView = m_bubbleGroupView.GetbubbleItemList(temp);
                    if (itemListView != null)
                    {
                        GameEntry.Event.Fire(UIStarEventArgs.EventId, new UIStarEventArgs()
                        {
                            uIStarParam = new UIStarParam()
                            {
                                m_roleID = response.data.request.roleId,
                                m_starNum = starNum,
                                m_starStartPos = itemListView.transform
                            }
                        });
                    }
                }
                // The redraw greys the bubbles and turns the chance button on when no chance is
                // left and some box is still unchosen.
                RefreshDrawCard();
            }
            else
            {
                UnityEngine.Debug.Log((response.data.err !=null?response.data.err.errno + "-" +response.data.err.msg: response.errno+"-"+response.errmsg));
            }
            // Cleared on every response, although OnClickChoose itself never sets it.
            m_isBuyIng = false;
        }

        /// <summary>
        /// Undoes the per-open state: the subscriptions, the countdown and both sub-views. The
        /// sub-views release their pooled objects, so the next open rebuilds them from data.
        /// </summary>
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);

            OUnRsigerEvent();
            if(m_timer != null)
            {
                GameEntry.Schedule.Stop(m_timer);
            }
            m_timer = null;
            m_isBuyIng = false;
            if(m_dropLibraryView != null)
            {
                m_dropLibraryView.Close();
            }
            if(m_bubbleGroupView != null)
            {
                m_bubbleGroupView.Close();
            }
            m_isPlayEndEffect = false;
        }

        /// <summary>
        /// Kills the background tween, which OnInit set not to auto-kill, and lets the sub-views
        /// release what they still hold.
        /// </summary>
        protected internal override void OnDestroy()
        {
            base.OnDestroy();

            if(m_viewStateInfoText != null)
            {
                m_dropLibraryView.Destroy();
            }

            if(m_bubbleGroupView != null)
            {
                m_bubbleGroupView.Detory();
            }
            if (m_bgRulerTweener != null)
            {
                m_bgRulerTweener.Kill();
            }
        }

        /// <summary>
        /// Slide-up panel listing every card of the memory pool, grouped by grade. It is built once
        /// from config, refreshed for owned and unlocked state on each opening, and torn down in
        /// Close.
        /// </summary>
        public class DropLibraryView : UnityEngine.MonoBehaviour
        {
            [UIChild("prize")]
            public UnityEngine.UI.Button m_prizeBtn;
            [UIChild("img_arrow")]
            public UnityEngine.UI.Image m_prizeArrow;
            [UIChild("img_gray2")]
            public UnityEngine.UI.Image m_cardLibrayBg;
            [UIChild("prizepool")]
            public UnityEngine.UI.ScrollRect m_prizeScroll;
            [UIChild("group", 0, false, typeof(LibraryGroup))]
            public LibraryGroup m_group;

            /// <summary>
            /// Grade to sorted card list. It is empty until SetData builds it, and an empty
            /// dictionary makes the next opening rebuild it.
            /// </summary>
            private Dictionary<int, List<CardInfo>> m_cardGroupDic;
            /// <summary>
            /// Group views reused by index across rebuilds; extra ones are hidden rather than
            /// released until Close.
            /// </summary>
            private List<LibraryGroup> m_libraryGroups;
            private DG.Tweening.Tweener m_libraryTween;
            /// <summary>
            /// Open position, taken from the scene layout in Awake before Start moves the panel
            /// down.
            /// </summary>
            private UnityEngine.Vector3 m_startPos = UnityEngine.Vector3.zero;
            /// <summary>
            /// Toggled only by OnChangeLibrary, so the arrow rotation and the slide direction stay
            /// paired.
            /// </summary>
            private bool m_isOpen = false;

            void Awake()
            {
                this.BindUIChildren();
                // The scroll content starts at the origin so SetLibrayPos's offsets are measured
                // from its top.
                m_prizeScroll.transform.RectTransform().anchoredPosition = UnityEngine.Vector3.zero;
                m_startPos = this.transform.localPosition;

                m_prizeBtn.onClick.AddListener(() => 
                {
                    OnChangeLibrary();
                });

                m_cardGroupDic = new Dictionary<int, List<CardInfo>>();
                m_libraryGroups = new List<LibraryGroup>();
            }

            void Start()
            {
                // Starts hidden: the panel is moved down by the background height measured from
                // its current y. For example, height 800 and y 100 place it at -700.
                this.transform.localPosition = new UnityEngine.Vector3(0, -(m_cardLibrayBg.rectTransform.sizeDelta.y - this.transform.localPosition.y), 0); 
            }

            void OnChangeLibrary()
            {
                m_isOpen = !m_isOpen;
                // Each toggle rotates the arrow 180 degrees about x, so two toggles bring it back
                // to its first orientation.
                m_prizeArrow.transform.Rotate(new UnityEngine.Vector3(m_isOpen ? -180 : 180, 0, 0));
                SetLibraryOpen(m_isOpen);
            }

            /// <summary>
            /// Slides the panel open or closed over 0.5 s, finishing any slide in progress first so
            /// the closing target is computed from a final position.
            /// </summary>
            void SetLibraryOpen(bool _isOpen)
            {
                // 设置关闭或打开的条件
                if (m_libraryTween != null && m_libraryTween.IsPlaying())
                {
                    m_libraryTween.Complete();
                }
                // 打开，调出当前内容
                if (_isOpen)
                {
                    // The first opening builds the groups from config; later openings only refresh
                    // the owned checkmarks and lock state, which can change between openings.
                    if (m_cardGroupDic.Count == 0)
                    {
                        SetData();
                    }
                    else
                    {
                        RefreshCardIsOpenAndGet();
                    }
                    m_libraryTween = this.transform.DOLocalMoveY(m_startPos.y, 0.5f);
                }
                else // 收起
                {
                    // The closing target uses the current y, which after the completed opening
                    // slide is the open position, giving the same hidden y that Start computed.
                    m_libraryTween = this.transform.DOLocalMoveY(-(m_cardLibrayBg.rectTransform.sizeDelta.y - this.transform.localPosition.y),0.5f);
                }
                // Each open or close scrolls the list back to the top.
                m_prizeScroll.verticalNormalizedPosition = 1f;
            }

            /// <summary>
            /// Enables or greys the toggle button, and collapses the panel when the button is
            /// disabled while it is open.
            /// </summary>
            public void SetOpenBtn(bool _isOpen)
            {
                m_prizeBtn.SetEnable(_isOpen);
                m_prizeBtn.transform.SetGray(!_isOpen);
                if (!_isOpen && m_isOpen)
                {
                    OnChangeLibrary();
                }
            }

            /// <summary>
            /// Builds the grade groups once. It returns at once while the dictionary has content,
            /// so only Close makes it rebuild.
            /// </summary>
            public void SetData()
            {
                if (m_cardGroupDic != null && m_cardGroupDic.Count > 0)
                {
                    return;
                }

                // Reads pool records by id 1 to Count, so this loop relies on pool ids running
                // without gaps from 1.
                for (int i = 0; i < Config.MemoryPoolConfig.Count; i++)
                {
                    Config.MemoryPoolConfig.Record tempPoolConfig = Config.MemoryPoolConfig.FindConfigByid(i + 1);
                    // Only records of type 2 are listed; their parameter is the card id and their
                    // grade is the group key.
                    if (tempPoolConfig.type == 2)
                    {
                        // 记忆卡牌的类型
                        CardInfo tempCardInfo = new CardInfo()
                        {
                            id = tempPoolConfig.parameter
                        };
                        if (m_cardGroupDic.ContainsKey(tempPoolConfig.grade))
                        {
                            List<CardInfo> tempCardInfos = m_cardGroupDic[tempPoolConfig.grade];
                            CardInfo m_tempCardInfo = tempCardInfos.Find(a => a.id == tempCardInfo.id);
                            // A card listed twice within one grade appears once; the same card in
                            // two grades appears in both.
                            if (m_tempCardInfo == null)
                            {
                                tempCardInfos.Add(tempCardInfo);
                            }
                        }
                        else
                        {
                            List<CardInfo> tempCardInfos = new List<CardInfo>();
                            tempCardInfos.Add(tempCardInfo);
                            m_cardGroupDic.Add(tempPoolConfig.grade, tempCardInfos);
                        }
                    }
                }
                // 按照不同卡池进行排列布局
                foreach (KeyValuePair<int, List<CardInfo>> item in m_cardGroupDic)
                {
                    // Within a grade, cards are ordered by rare, then role, then id, all
                    // ascending, using the card config of each id.
                    item.Value.Sort((a, b) =>
                    {
                        Config.CardConfig.Record aa = Config.CardConfig.FindConfigByid(a.id);
                        Config.CardConfig.Record bb = Config.CardConfig.FindConfigByid(b.id);

                        if (aa.rare != bb.rare) return aa.rare.CompareTo(bb.rare);
                        if (aa.role != bb.role) return aa.role.CompareTo(bb.role);

                        return aa.id.CompareTo(bb.id);
                    });
                }
                RefreshCardList();
            }

            /// <summary>
            /// Lays out one group per grade in the dictionary's enumeration order. It reuses
            /// existing group views, takes new ones from the pool when more are needed, hides the
            /// rest, then stacks them.
            /// </summary>
            void RefreshCardList()
            {
                if(m_cardGroupDic != null)
                {
                    int index = 0;
                    foreach (KeyValuePair<int, List<CardInfo>> item in m_cardGroupDic)
                    {
                        if (index >= m_libraryGroups.Count)
                        {
                            // New groups come from the object pool using the bound group as
                            // prefab, and are reset to the content's origin and unit scale.
                            LibraryGroup tempGroup = GameEntry.GOPool.GetGameObjectByPrefab<LibraryGroup>(m_group);
                            tempGroup.transform.SetParent(m_prizeScroll.content);
                            tempGroup.transform.RectTransform().localPosition = UnityEngine.Vector3.zero;
                            tempGroup.transform.RectTransform().localScale = UnityEngine.Vector3.one;
                            tempGroup.SetActive(true);
                            tempGroup.SetData(item.Key, item.Value);
                            m_libraryGroups.Add(tempGroup);
                        }
                        else
                        {
                            m_libraryGroups[index].SetActive(true);
                            m_libraryGroups[index].SetData(item.Key, item.Value);
                        }
                        index++;
                    }

                    // Groups beyond the number of grades stay in the list but are hidden.
                    for (int i = 0; i < m_libraryGroups.Count; i++)
                    {
                        m_libraryGroups[i].SetActive(i < m_cardGroupDic.Count);
                    }
                    // Stacking runs after every group has its data, because each position depends
                    // on the previous group's itemHeight.
                    SetLibrayPos();
                }
            }

            /// <summary>
            /// Refreshes checkmarks and lock state on the existing groups without rebuilding them.
            /// </summary>
            void RefreshCardIsOpenAndGet()
            {
                if (m_libraryGroups != null && m_libraryGroups.Count > 0)
                {
                    for (int i = 0; i < m_libraryGroups.Count; i++)
                    {
                        m_libraryGroups[i].RefreshIsGetCard();
                        m_libraryGroups[i].RefreshCardPoolIsOpen();
                    }
                }
            }
            // 回忆盒子
            void SetLibrayPos()
            {
                // Each group below the first is placed at the previous group's distance from the
                // top, plus its height, plus the 15 spacing.
                float firstPos = 0;
                float allHeight = 0;
                float spaceHeight = 15;
                // The first group sits 210 below the top. For example, with a first group of
                // height 400, the second lands at -(210 + 210 + (400 - 210) + 15) = -625.
                float groupBanDisHeight = 210;

                for (int i = 0; i < m_libraryGroups.Count; i++)
                {
                    if (i == 0)
                    {
                        // (0,-210)
                        m_libraryGroups[i].transform.RectTransform().anchoredPosition = new UnityEngine.Vector2(0, -groupBanDisHeight);
                    }
                    else
                    {
                        firstPos = UnityEngine.Mathf.Abs(m_libraryGroups[i - 1].transform.RectTransform().anchoredPosition.y) + groupBanDisHeight + (m_libraryGroups[i - 1].itemHeight - groupBanDisHeight) + spaceHeight;
                        m_libraryGroups[i].transform.RectTransform().anchoredPosition = new UnityEngine.Vector2(0, -firstPos);
                    }
                    // The total adds each group's height plus spacing; the content is then given
                    // 50 more, so the last group can scroll fully into view.
                    allHeight += m_libraryGroups[i].itemHeight + spaceHeight;
                }

                m_prizeScroll.content.sizeDelta = new UnityEngine.Vector2(m_prizeScroll.content.sizeDelta.x, allHeight + 50f);
            }

            /// <summary>
            /// Empties the dictionary so the next opening rebuilds from config, returns every group
            /// and its items to the pool, and collapses and disables the toggle.
            /// </summary>
            public void Close()
            {
                if (m_cardGroupDic != null)
                {
                    m_cardGroupDic.Clear();
                }

                if (m_libraryGroups != null)
                {
                    for (int i = 0; i < m_libraryGroups.Count; i++)
                    {
                        m_libraryGroups[i].Close();
                        GameEntry.GOPool.ReleaseObject(m_libraryGroups[i].gameObject);
                    }
                    m_libraryGroups.Clear();
                }
                SetOpenBtn(false);
            }

            public void Destroy()
            {
            }


            /// <summary>
            /// One grade row: a title line and a grid of card items. Its itemHeight lets
            /// DropLibraryView stack rows of different sizes.
            /// </summary>
            public class LibraryGroup : UnityEngine.MonoBehaviour
            {
                [UIChild("card")]
                public UnityEngine.UI.GridLayoutGroup m_cardGrid;
                [UIChild("txt_group")]
                public UnityEngine.UI.Text m_cardLevelText;
                [UIChild("card1", 0, false, typeof(LibraryItem))]
                public LibraryItem m_cardItem;
                [UIChild("img_yellow_line")]
                public UnityEngine.UI.Image m_nameBg;

                /// <summary>
                /// Item views reused by index across SetData calls; items past the current list are
                /// hidden.
                /// </summary>
                private List<LibraryItem> m_itemList;
                private List<CardInfo> m_cardList;
                /// <summary>
                /// The grade key, which RefreshCardPoolIsOpen also treats as a chapter id.
                /// </summary>
                private int m_level;

                void Awake()
                {
                    this.BindUIChildren();
                    //修改为左上角为gameobject的中心位置，用于统一设置位置
                    UnityEngine.UI.UGUIExtend.SetAnchorAndStayPosition(this.transform.RectTransform(), new UnityEngine.Vector2(0.5f, 1), new UnityEngine.Vector2(0.5f, 1));
                    // Anchors are moved to the top centre, keeping the position, so the negative
                    // anchoredPosition y set by SetLibrayPos measures distance from the content's
                    // top.
                    this.transform.RectTransform().anchoredPosition = UnityEngine.Vector3.zero;
                    UnityEngine.UI.UGUIExtend.SetAnchorAndStayPosition(m_cardGrid.transform.RectTransform(), new UnityEngine.Vector2(0.5f, 1), new UnityEngine.Vector2(0.5f, 1));
                    UnityEngine.UI.UGUIExtend.SetAnchorAndStayPosition(m_cardLevelText.rectTransform, new UnityEngine.Vector2(0.5f, 1), new UnityEngine.Vector2(0.5f, 1));
                    UnityEngine.UI.UGUIExtend.SetAnchorAndStayPosition(m_nameBg.rectTransform, new UnityEngine.Vector2(0.5f, 1), new UnityEngine.Vector2(0.5f, 1));

                    m_itemList = new List<LibraryItem>();
                }

                /// <summary>
                /// Height of the grid plus the title background plus 20, truncated to int, and 0
                /// before any data is set.
                /// </summary>
                public int itemHeight
                {
                    get
                    {
                        float height = 0;
                        if (m_cardList != null)
                        {
                            // Rows round up. For example, 7 cards with 4 per row give 2 rows; with
                            // cell height 200, spacing 10 and title height 40 the result is 2*200
                            // + 2*10 + 40 + 20 = 480.
                            int lineNum = UnityEngine.Mathf.CeilToInt((float)m_cardList.Count / m_cardGrid.constraintCount);
                            height = m_cardGrid.cellSize.y * lineNum + m_cardGrid.spacing.y * lineNum + m_nameBg.rectTransform.sizeDelta.y + 20f;
                        }
                        return (int)height;
                    }
                }

                /// <summary>
                /// Fills the grid from the card list using the same reuse-then-pool pattern as
                /// RefreshCardList, then updates the lock state.
                /// </summary>
                public void SetData(int _level, List<CardInfo> _cardList)
                {
                    m_cardList = _cardList;
                    m_level = _level;
                    if (m_cardList != null)
                    {
                        for (int i = 0; i < _cardList.Count; i++)
                        {
                            if (i >= m_itemList.Count)
                            {
                                LibraryItem currentItem = GameEntry.GOPool.GetGameObjectByPrefab<LibraryItem>(m_cardItem);
                                currentItem.transform.SetParent(m_cardGrid.transform);
                                currentItem.transform.RectTransform().localPosition = UnityEngine.Vector3.zero;
                                currentItem.transform.RectTransform().localScale = UnityEngine.Vector3.one;
                                // Pooled items are named by their index.
                                currentItem.gameObject.name = i + "";
                                currentItem.SetActive(true);
                                currentItem.SetData(_cardList[i]);
                                m_itemList.Add(currentItem);
                            }
                            else
                            {
                                m_itemList[i].SetActive(true);
                                m_itemList[i].SetData(_cardList[i]);
                            }
                        }

                        for (int i = 0; i < m_itemList.Count; i++)
                        {
                            m_itemList[i].SetActive(i < m_cardList.Count);
                        }
                    }
                    RefreshCardPoolIsOpen();
                }

                /// <summary>
                /// Shows a grade as unlocked once the player's record of the chapter's unlock level
                /// has a history star above zero, and greys the row otherwise.
                /// </summary>
                public void RefreshCardPoolIsOpen()
                {
                    Data.LevelData levelData = GameEntry.Data.GetData<Data.LevelData>();

                    // The grade key is looked up as a chapter id; a missing chapter record would
                    // throw on the next line.
                    Config.ChapterConfig.Record tempChapter = Config.ChapterConfig.FindConfigByid(m_level);
                    List<Config.LevelConfig.Record> tempRecordList = Config.LevelConfig.GetChapterLevels(tempChapter.id);

                    // 1-based position of the unlock level among the chapter's levels; if it is
                    // not in the list, FindIndex gives -1 and this becomes 0.
                    int tempLevelId = tempRecordList.FindIndex(levelConfig=> levelConfig.id == tempChapter.unlcok) + 1;

                    LevelInfo tempInfo = levelData.FindLevel(tempChapter.unlcok);
                    bool isOpen = tempInfo != null && tempInfo.historyStar > 0;
                    if (isOpen)
                    {
                        m_cardLevelText.text = LanguageManager.GetLanguage("clear_menory", true, m_level);
                    }
                    else
                    {
                        // The locked text gets "grade - position", for example "3 - 5" for the
                        // fifth level of chapter 3.
                        m_cardLevelText.text = LanguageManager.GetLanguage("menory_unlock", true, m_level+" - "+ tempLevelId);
                    }
                    this.transform.SetGray(!isOpen);
                }

                public void RefreshIsGetCard()
                {
                    if (m_itemList != null && m_itemList.Count > 0)
                    {
                        for (int i = 0; i < m_itemList.Count; i++)
                        {
                            m_itemList[i].RefreshIsGet();
                        }
                    }
                }

                /// <summary>
                /// Releases each item's icon and returns the items to the pool; the list is cleared
                /// so the next SetData creates fresh ones.
                /// </summary>
                public void Close()
                {
                    if (m_itemList != null)
                    {
                        for (int i = 0; i < m_itemList.Count; i++)
                        {
                            m_itemList[i].Destroy();
                            GameEntry.GOPool.ReleaseObject(m_itemList[i].gameObject);
                        }
                        m_itemList.Clear();
                    }
                }

                /// <summary>
                /// One card cell: a pooled icon loaded on demand under an anchor image, plus a
                /// checkmark shown when the player owns the card.
                /// </summary>
                public class LibraryItem : UnityEngine.MonoBehaviour
                {
                    [UIChild("img_gray3")]
                    public UnityEngine.UI.Image m_cardPos;
                    [UIChild("imp_check")]
                    public UnityEngine.UI.Image m_hasMask; //勾选框

                    private Public.UIPublicIconItem m_iconItem;
                    private CardInfo m_cardInfo;

                    void Awake()
                    {
                        this.BindUIChildren();
                        // The anchor image is hidden; it only serves as the parent for the icon.
                        m_cardPos.enabled = false;
                    }

                    /// <summary>
                    /// Stores the card, then shows the icon once it exists, loading the shared icon
                    /// prefab through the pool on first use.
                    /// </summary>
                    public void SetData(CardInfo _cardInfo)
                    {
                        m_cardInfo = _cardInfo;
                        // The action reads m_cardInfo when it runs, so if the icon loads after
                        // another SetData call, the latest card is shown.
                        Action ac = () =>
                        {
                            m_iconItem.SetActive(true);
                            SetIcon();
                        };
                        if (m_iconItem == null)
                        {
                            GameEntry.GOPool.GetGameObjectFromAsset("Assets/Prefabs/UI/UIPublicIconItem.prefab", (UnityEngine.GameObject go) =>
                            {
                                m_iconItem = go.AddComponent<Public.UIPublicIconItem>();
                                go.transform.SetParent(m_cardPos.transform);
                                go.transform.RectTransform().localPosition = UnityEngine.Vector3.zero;
                                go.transform.RectTransform().localScale = UnityEngine.Vector3.one;
                                ac?.Invoke();
                            });
                        }
                        else
                        {
                            ac?.Invoke();
                        }
                    }

                    void SetIcon()
                    {
                        if (m_iconItem != null && m_cardInfo != null)
                        {
                            m_iconItem.SetDate(m_cardInfo, Public.RoleCardIconType.DatePre, false);
                            RefreshIsGet();
                        }
                    }

                    /// <summary>
                    /// The checkmark follows whether the card data has a card with this id, checked
                    /// again on every panel opening.
                    /// </summary>
                    public void RefreshIsGet()
                    {
                        if (m_cardInfo != null)
                        {
                            Data.CardData cardDatas = GameEntry.Data.GetData<Data.CardData>();
                            this.m_hasMask.enabled = cardDatas.FindCardInfoById(m_cardInfo.id) != null;
                        }
                    }

                    /// <summary>
                    /// Returns the icon to the pool and nulls the reference so the next SetData
                    /// loads a new one.
                    /// </summary>
                    public void Destroy()
                    {
                        if (m_iconItem != null)
                        {
                            GameEntry.GOPool.ReleaseObject(m_iconItem.gameObject);
                            m_iconItem = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holds three bubble items that fly from a common start point to fixed anchors after an
        /// intro effect, become clickable once every fly-in has finished, and show each box's
        /// reward after it is chosen.
        /// </summary>
        public class BubbleGroup : UnityEngine.MonoBehaviour
        {
            [UIChild("bubble", 0, false, typeof(BubbleItem))]
            public BubbleItem m_bubbleItem;

            private UnityEngine.GameObject m_bubbleOne;
            private UnityEngine.GameObject m_bubbleTwo;
            private UnityEngine.GameObject m_bubbleThree;
            private UnityEngine.GameObject m_bubbleEffect;

            /// <summary>
            /// The round's box list as given by UIlottery; bubble i shows entry i.
            /// </summary>
            private List<CardRoleStatusInfo> m_bubbleChooseConfigList;
            /// <summary>
            /// The three fixed target anchors created in Awake; PlayResetBubble also uses them as
            /// the start points of the return effects.
            /// </summary>
            private List<UnityEngine.GameObject> m_bubbleEndPosGo;
            private List<BubbleItem> m_bubbleItems;
            /// <summary>
            /// One fly-in tween per bubble, kept alive so it can be rewound and replayed each
            /// round.
            /// </summary>
            private List<DG.Tweening.Tweener> m_bubbleTweenerList;
            /// <summary>
            /// Start point of every fly-in and the x of the intro effect anchor.
            /// </summary>
            private UnityEngine.Vector3 m_starVer = new UnityEngine.Vector3(0, -450, 0);

            /// <summary>
            /// Number of bubbles. SetData reads this many entries, so drawCardInfo must have at
            /// least three.
            /// </summary>
            private int m_bubbleCount = 3;

            private List<UIVfxPlayer> m_resetEffectList = new List<UIVfxPlayer>();
            /// <summary>
            /// The most recently created return tween; its completion is taken as the end of all of
            /// them, since every return tween lasts 1 s and starts in the same frame.
            /// </summary>
            private DG.Tweening.Tweener m_lastEndTween;
            private UIVfxPlayer m_overEffect;

            /// <summary>
            /// Form used to play effects, set by SetData; PlayResetBubble and the bubble items rely
            /// on it.
            /// </summary>
            private UGuiForm m_windowForm;

            public Action<CardRoleStatusInfo> actionOnClickChoose;
            public Action actionOnClickChooseIng;

            void Awake()
            {
                this.BindUIChildren();
                
                this.GetComponent<UnityEngine.RectTransform>().anchoredPosition = UnityEngine.Vector3.zero;

                m_bubbleItems = new List<BubbleItem>();
                m_bubbleEndPosGo = new List<UnityEngine.GameObject>();
                m_bubbleTweenerList = new List<DG.Tweening.Tweener>();
                // 调整回忆气泡位置
                m_bubbleOne = new UnityEngine.GameObject("bublle1", typeof(UnityEngine.RectTransform));
                m_bubbleOne.transform.SetParent(this.transform);
                m_bubbleOne.transform.localScale = UnityEngine.Vector3.one;
                // The three anchors sit at (0, 461), (-180, 132) and (168, -39), relative to this
                // group.
                m_bubbleOne.GetComponent<UnityEngine.RectTransform>().localPosition = new UnityEngine.Vector3(0, 461, 0);
                m_bubbleEndPosGo.Add(m_bubbleOne);

                m_bubbleTwo = new UnityEngine.GameObject("bublle2", typeof(UnityEngine.RectTransform));
                m_bubbleTwo.transform.SetParent(this.transform);
                m_bubbleTwo.transform.localScale = UnityEngine.Vector3.one;
                m_bubbleTwo.GetComponent<UnityEngine.RectTransform>().localPosition = new UnityEngine.Vector3(-180, 132, 0);
                m_bubbleEndPosGo.Add(m_bubbleTwo);

                m_bubbleThree = new UnityEngine.GameObject("bublle3", typeof(UnityEngine.RectTransform));
                m_bubbleThree.transform.SetParent(this.transform);
                m_bubbleThree.transform.localScale = UnityEngine.Vector3.one;
                m_bubbleThree.GetComponent<UnityEngine.RectTransform>().localPosition = new UnityEngine.Vector3(168, -39, 0);
                m_bubbleEndPosGo.Add(m_bubbleThree);

                m_bubbleEffect = new UnityEngine.GameObject("bubbleEffect", typeof(UnityEngine.RectTransform));
                m_bubbleEffect.transform.SetParent(this.transform);
                m_bubbleEffect.transform.localScale = UnityEngine.Vector3.one;
                // The intro effect plays 220 below the group's centre.
                m_bubbleEffect.GetComponent<UnityEngine.RectTransform>().localPosition = new UnityEngine.Vector3(m_starVer.x, -220, 0);
            }

            /// <summary>
            /// Fills the three bubbles with the round's boxes, creating them and their paused
            /// fly-in tweens on first use. It then either enables clicks at once, if they are
            /// already out, or plays the intro effects and flies them in.
            /// </summary>
            public void SetData(UGuiForm _winF, Data.UserData _tempUser,bool _hasCount)
            {
                m_windowForm = _winF;
                //回忆卡信息
                m_bubbleChooseConfigList = _tempUser.drawCardInfo;
                if (m_bubbleChooseConfigList != null)
                {
                    // The loop always runs to m_bubbleCount, so a box list shorter than three
                    // throws on the index below.
                    for (int i = 0; i < m_bubbleCount; i++)
                    {
                        if (i >= m_bubbleItems.Count)
                        {
                            BubbleItem itemBubble = GameEntry.GOPool.GetGameObjectByPrefab<BubbleItem>(m_bubbleItem);
                            itemBubble.SetActive(true);
                            itemBubble.m_actionClickItemSelect = (a) =>
                            {
                                actionOnClickChoose?.Invoke(a);
                            };
                            // Tapping any bubble blocks the form's other input and turns off
                            // clicks on every bubble until the next refresh.
                            itemBubble.m_actionItemBanClick = () =>
                            {
                                actionOnClickChooseIng?.Invoke();
                                SetBubbleEvent(false);
                            };
                            itemBubble.transform.SetParent(this.transform);
                            itemBubble.transform.RectTransform().localScale = UnityEngine.Vector3.one;
                            itemBubble.transform.RectTransform().localPosition = m_starVer;
                            itemBubble.SetData(m_windowForm, m_bubbleChooseConfigList[i], _hasCount);

                            // The target is read from the anchor once, when the tween is created,
                            // and each bubble reaches it in 0.5 s.
                            DG.Tweening.Tweener bubbleTweener = itemBubble.transform.DOLocalMove(m_bubbleEndPosGo[i].transform.localPosition, 0.5f);
                            bubbleTweener.SetAutoKill(false);
                            // Each completed fly-in checks whether all three are done, and only
                            // then enables clicks.
                            bubbleTweener.onComplete = PlayOver;
                            bubbleTweener.Pause();

                            m_bubbleTweenerList.Add(bubbleTweener);
                            m_bubbleItems.Add(itemBubble);
                        }
                        else
                        {
                            m_bubbleItems[i].SetData(m_windowForm, m_bubbleChooseConfigList[i], _hasCount);
                        }
                    }
                }

                // All tweens completed means the bubbles are already in place, as on a refresh
                // after a choice, so no intro is replayed.
                bool isPlayOver = IsPlayBubbleOver();
                if (isPlayOver)
                {
                    OnViewBubble(isPlayOver);
                }
                else
                {
                    // Effect 18 plays first; when it finishes, effect 19 starts and the bubbles
                    // fly in.
                    UIVfxPlayer effect = m_windowForm.PlayVfx(18, m_bubbleEffect.transform);
                    effect.OnFinished += (a) =>
                    {
                        m_windowForm.PlayVfx(19, m_bubbleEffect.transform);
                        OnViewBubble(isPlayOver);
                        UIVfxPlayer.Stop(a);
                    };
                }
            }

            /// <summary>
            /// Finds the bubble whose box has the given role id; with several matches, the last one
            /// wins, and null means none.
            /// </summary>
            public BubbleItem GetbubbleItemList(CardRoleStatusInfo _info)
            {
                BubbleItem rollItem = null;
                for (int i = 0; i < m_bubbleItems.Count; i++)
                {
                    if (m_bubbleItems[i].m_roleConfig.id == _info.id)
                    {
                        rollItem = m_bubbleItems[i];
                    }
                }
                return rollItem;
            }

            /// <summary>
            /// 三个回忆盒子的位置复位
            /// </summary>
            public void ResetBubblePos()
            {
                // Bubbles jump to the start point at once, without animation.
                for (int i = 0; i < m_bubbleItems.Count; i++)
                {
                    m_bubbleItems[i].transform.RectTransform().anchoredPosition = m_starVer;
                }

                for (int i = 0; i < m_bubbleTweenerList.Count; i++)
                {
                    // Rewinding and then pausing leaves each tween at its start and neither
                    // complete nor playing, which is the state OnViewBubble requires to replay it.
                    m_bubbleTweenerList[i].Restart(true);
                    m_bubbleTweenerList[i].Pause();
                }
            }
            /// <summary>
            /// 气泡回到起始位置，装有card的气泡会回到钱包位置并闪一下
            /// </summary>
            /// <param name="_endPos"></param>
            /// <param name="_playOverBack"></param>
            public void PlayResetBubble(UnityEngine.RectTransform _endPos, Action _playOverBack)
            {
                // For each anchor whose bubble was chosen (status 0), effect 21 starts there and
                // travels to _endPos in 1 s. Unchosen bubbles get no effect.
                for (int i = 0; i < m_bubbleEndPosGo.Count; i++)
                {
                    if (m_bubbleItems[i].m_roleConfig.status == 0)
                    {
                        UIVfxPlayer effect = m_windowForm.PlayVfx(21, m_bubbleEndPosGo[i].transform);
                        m_resetEffectList.Add(effect);
                        m_lastEndTween = effect.transform.DOMove(_endPos.position, 1f);
                    }
                }
                // With no chosen bubble there is nothing to wait for, so the callback runs at
                // once.
                if (m_lastEndTween == null)
                {
                    _playOverBack?.Invoke();
                }
                else
                {
                    m_lastEndTween.onComplete = () =>
                    {
                        LastEndTweenMethod(_endPos, _playOverBack);
                    };
                }
            }

            /// <summary>
            /// Stops the trail effects, then plays effect 22 at the target and calls back when it
            /// finishes; UIlottery uses that call to re-enable its buy button.
            /// </summary>
            void LastEndTweenMethod(UnityEngine.RectTransform _endPos, Action _playOverBack)
            {
                for (int i = 0; i < m_resetEffectList.Count; i++)
                {
                    UIVfxPlayer.Stop(m_resetEffectList[i]);
                }
                m_resetEffectList.Clear();

                m_overEffect = m_windowForm.PlayVfx(22, _endPos);
                m_overEffect.OnFinished += (a) =>
                {
                    _playOverBack?.Invoke();
                };
            }

            /// <summary>
            /// Starts every fly-in that is paused and not yet complete, staggered by half a second
            /// per index, so bubbles leave at 0, 0.5 and 1.0 s.
            /// </summary>
            public void OnViewBubble(bool _isPlayOver)
            {
                for (int i = 0; i < m_bubbleTweenerList.Count; i++)
                {
                    if (!m_bubbleTweenerList[i].IsComplete() && !m_bubbleTweenerList[i].IsPlaying())
                    {
                        m_bubbleTweenerList[i].Restart(true);
                        m_bubbleTweenerList[i].SetDelay(i / 2f);
                        m_bubbleTweenerList[i].Play();
                    }
                }

                // If the bubbles were already in place, clicks are enabled here; otherwise
                // PlayOver enables them when the last fly-in finishes.
                if (_isPlayOver)
                {
                    SetBubbleEvent(true);
                }
            }

            /// <summary>
            /// With no tweens yet, 0 equals 0, so this counts as finished.
            /// </summary>
            bool IsPlayBubbleOver()
            {
                int index = 0;
                for (int i = 0; i < m_bubbleTweenerList.Count; i++)
                {
                    if (m_bubbleTweenerList[i].IsComplete())
                    {
                        index++;
                    }
                }
                return index == m_bubbleTweenerList.Count;
            }

            /// <summary>
            /// Completion callback of every fly-in; clicks are enabled only when the last of the
            /// three completes.
            /// </summary>
            void PlayOver()
            {
                int index = 0;
                for (int i = 0; i < m_bubbleTweenerList.Count; i++)
                {
                    if (m_bubbleTweenerList[i].IsComplete())
                    {
                        index++;
                    }
                }
                bool isPlayOver = index == m_bubbleTweenerList.Count;
                if (isPlayOver)
                {
                    SetBubbleEvent(true);
                }
            }

            /// <summary>
            /// Forwards to every bubble, which still applies its own conditions for being
            /// clickable.
            /// </summary>
            void SetBubbleEvent(bool _canGet)
            {
                for (int i = 0; i < m_bubbleItems.Count; i++)
                {
                    m_bubbleItems[i].SetGetEvent(_canGet);
                }
            }

            /// <summary>
            /// Stops and releases the bubbles, kills their tweens and stops any reset effects, so
            /// the next SetData creates bubbles and tweens anew.
            /// </summary>
            public void Close()
            {
                if (m_bubbleItems != null)
                {
                    for (int i = 0; i < m_bubbleItems.Count; i++)
                    {
                        m_bubbleItems[i].Close();
                        GameEntry.GOPool.ReleaseObject(m_bubbleItems[i].gameObject);
                    }
                    m_bubbleItems.Clear();
                    for (int i = 0; i < m_bubbleTweenerList.Count; i++)
                    {
                        m_bubbleTweenerList[i].Kill(false);
                    }
                    m_bubbleTweenerList.Clear();
                }
                if (m_lastEndTween != null)
                {
                    m_lastEndTween.Kill();
                }
                m_lastEndTween = null;

                if (m_resetEffectList != null)
                {
                    for (int i = 0; i < m_resetEffectList.Count; i++)
                    {
                        UIVfxPlayer.Stop(m_resetEffectList[i]);
                    }
                    m_resetEffectList.Clear();
                }

                if (m_overEffect != null)
                {
                    UIVfxPlayer.StopHard(m_overEffect);
                    m_overEffect = null;
                    UnityEngine.Debug.Log("UIVFXConfig.LOTTERY_SUCCESS 销毁特效");
                }
            }

            /// <summary>
            /// Only empties the anchor list; the anchor objects stay as children of this group.
            /// </summary>
            public void Detory()
            {
                if (m_bubbleEndPosGo != null)
                {
                    m_bubbleEndPosGo.Clear();
                }
            }

            /// <summary>
            /// One bubble. Before a reward it shows the role icon and may be tapped to choose;
            /// after a reward it shows either an item or card icon or, for type-4 items, a role
            /// file box with the count.
            /// </summary>
            public class BubbleItem : UnityEngine.MonoBehaviour
            {
                [UIChild("img_box")]
                public UnityEngine.UI.Image m_getItemBox;
                [UIChild("img_head")]
                public UnityEngine.UI.Image m_bubbleRoleIcon;
                [UIChild("img_bubble")]
                public UnityEngine.UI.Image m_bubbleBg;
                [UIChild("card")]
                public UnityEngine.RectTransform m_roleFileTr;//经验盒子
                [UIChild("img_card_adam")]
                public UnityEngine.UI.Image m_roleFileAdam;
                [UIChild("img_card_noah")]
                public UnityEngine.UI.Image m_roleFileNoah;
                [UIChild("img_card_charlie")]
                public UnityEngine.UI.Image m_roleFileCharlie;
                [UIChild("img_card_ben")]
                public UnityEngine.UI.Image m_roleFileBen;
                [UIChild("txt_info_number")]
                public UnityEngine.UI.Text m_roleFileExp;

                /// <summary>
                /// Called with this bubble's box after the click effect finishes.
                /// </summary>
                public Action<CardRoleStatusInfo> m_actionClickItemSelect;
                /// <summary>
                /// Called at the moment of the tap, before the click effect.
                /// </summary>
                public Action m_actionItemBanClick;

                private Public.UIPublicIconItem m_getItemIcon;
                private UIVfxPlayer m_bubbleEffect;
                /// <summary>
                /// Click effect in progress; non-null blocks a second tap from playing it again.
                /// </summary>
                private UIVfxPlayer m_clickPlay;
                private UGuiForm m_windowForm;
                /// <summary>
                /// Whether the player held a chance at the last SetData; it decides clickability
                /// and greyness.
                /// </summary>
                private bool m_hasCount;

                /// <summary>
                /// The box this bubble shows; PlayResetBubble reads its status and
                /// GetbubbleItemList its id.
                /// </summary>
                public CardRoleStatusInfo m_roleConfig;

                void Awake()
                {
                    this.BindUIChildren();
                    // The reward holder image stays hidden and serves only as the parent for the
                    // icon.
                    m_getItemBox.enabled = false;
                    m_bubbleBg.AddClickListener(OnClickGet);
                    // Taps are off until SetGetEvent(true) enables them after the fly-in.
                    m_bubbleBg.raycastTarget = false;
                }
                /// <summary>
                /// 初始化气泡
                /// </summary>
                /// <param name="_winF"></param>
                /// <param name="_roleConfig"></param>
                /// <param name="_hasCount"></param>
                public void SetData(UGuiForm _winF, CardRoleStatusInfo _roleConfig,bool _hasCount)
                {
                    m_windowForm = _winF;

                    m_hasCount = _hasCount;

                    // Called with the default false, so every refresh first turns clicks and the
                    // glow effect off and greys the icon when no chance is held.
                    SetGetEvent();

                    m_roleConfig = _roleConfig;

                    if (m_roleConfig != null)
                    {
                        // The role config must exist for the box's id, since its memory_icon is
                        // read directly.
                        Config.RoleConfig.Record tempRoleConfig = Config.RoleConfig.FindConfigByid(m_roleConfig.id);
                        
                        //角色头像
                        GarviRio.UIExt.ChangeSprite(m_bubbleRoleIcon, tempRoleConfig.memory_icon);

                        DBObject getData = null;
                        Public.RoleCardIconType iconType = Public.RoleCardIconType.DatePre;

                        bool isFile = false;
                        //抽到奖励
                        if (m_roleConfig.RewardInfo != null)
                        {
                            // Type 1 rewards are items. An item whose first use effect has type 4
                            // is shown in the role file box, and other items are shown as fragment
                            // or item icons.
                            if (m_roleConfig.RewardInfo.type == 1)
                            {//抽到经验卡
                                Config.ItemConfig.Record tempItemConfig = Config.ItemConfig.FindConfigByid(m_roleConfig.RewardInfo.id);
                                getData = new ItemInfo()
                                {
                                    id = m_roleConfig.RewardInfo.id,
                                    count = m_roleConfig.RewardInfo.count
                                };
                                isFile = tempItemConfig.use_effect.Count > 0 && tempItemConfig.use_effect[0].type == 4;
                                iconType = (tempItemConfig?.type == Config.ItemConfig_Type.fragment) ? Public.RoleCardIconType.Fragment : Public.RoleCardIconType.Items;
                            }
                            else if (m_roleConfig.RewardInfo.type == 2)
                            {//抽到记忆卡
                                // Type 2 rewards are cards, shown with the card icon style.
                                getData = new CardInfo()
                                {
                                    id = m_roleConfig.RewardInfo.id
                                };
                                iconType = Public.RoleCardIconType.Card;
                            }
                        }

                        // The role head is shown only while the box has no reward.
                        m_bubbleRoleIcon.enabled = getData == null;
                        
                        // The role file box and the icon slot are exclusive: type-4 items use the
                        // box, and everything else goes through SetGet, which hides the icon when
                        // there is no reward.
                        m_roleFileTr.SetActive(isFile);
                        //经验卡气泡样式
                        if (!isFile)
                        {
                            SetGet(getData, iconType);
                        }
                        else
                        {
                            UpdateRoleFile(getData);
                        }
                    }
                }

                /// <summary>
                /// Shows one of four role images chosen by role id 1 to 4, and the reward count
                /// with a plus sign, clamped so that a negative count shows as +0.
                /// </summary>
                void UpdateRoleFile(DBObject _getData)
                {
                    ItemInfo m_itemInfo = _getData as ItemInfo;

                    Config.ItemConfig.Record itemConfig = Config.ItemConfig.FindConfigByid(m_itemInfo.id);
                    m_roleFileAdam.enabled = m_roleConfig.id == 4;
                    m_roleFileNoah.enabled = m_roleConfig.id == 3;
                    m_roleFileCharlie.enabled = m_roleConfig.id == 2;
                    m_roleFileBen.enabled = m_roleConfig.id == 1;

                    m_roleFileExp.text = "+" + UnityEngine.Mathf.Max(m_itemInfo.count, 0);
                }

                /// <summary>
                /// Creates effect 10 on the role head the first time it is turned on, and
                /// afterwards only toggles it.
                /// </summary>
                public void PlayBubbleEffect(bool _isPlay)
                {
                    if (_isPlay)
                    {
                        if (m_bubbleEffect == null)
                        {
                            m_bubbleEffect = m_windowForm.PlayVfx(10, m_bubbleRoleIcon.transform);
                        }
                        else
                        {
                            m_bubbleEffect.SetActive(true);
                        }
                    }
                    else
                    {
                        m_bubbleEffect.SetActive(false);
                    }
                }

                /// <summary>
                /// Clickable only when clicks are allowed, a box is set, it has no reward yet and a
                /// chance is held. For example, a bubble already opened stays unclickable even with
                /// a new chance.
                /// </summary>
                public void SetGetEvent(bool _canGet = false)
                {
                    bool setEvent = _canGet && m_roleConfig != null && m_roleConfig.RewardInfo == null && m_hasCount;
                    m_bubbleBg.raycastTarget = setEvent;
                    PlayBubbleEffect(setEvent);

                    // Greyness depends only on whether a chance is held, not on _canGet.
                    m_bubbleRoleIcon.SetGray(!m_hasCount);
                }

                /// <summary>
                /// Shows or hides the reward icon, loading the shared icon prefab through the pool
                /// on first use and applying the data once it exists.
                /// </summary>
                public void SetGet(DBObject _getObj, Public.RoleCardIconType _type)
                {
                    Action<DBObject, Public.RoleCardIconType> ac = (a, b) =>
                    {
                        m_getItemIcon.SetActive(a != null);
                        if (a == null)
                        {
                            return;
                        }
                        m_getItemIcon?.SetDate(a, b, false);
                    };
                    if (m_getItemIcon == null)
                    {
                        GameEntry.GOPool.GetGameObjectFromAsset("Assets/Prefabs/UI/UIPublicIconItem.prefab", (UnityEngine.GameObject go) =>
                        {
                            go.transform.SetParent(m_getItemBox.transform);
                            go.transform.localPosition = UnityEngine.Vector3.zero;
                            go.transform.localScale = UnityEngine.Vector3.one;
                            m_getItemIcon = go.AddComponent<Public.UIPublicIconItem>();
                            ac(_getObj, _type);
                        });
                    }
                    else
                    {
                        ac(_getObj, _type);
                    }
                }

                /// <summary>
                /// Ignores taps until a box and a select callback are set. It blocks further input
                /// at once, plays effect 13, and reports the choice only when that effect finishes.
                /// </summary>
                void OnClickGet(UnityEngine.EventSystems.PointerEventData _clickEventData)
                {
                    if (m_actionClickItemSelect != null && m_roleConfig != null)
                    {
                        m_actionItemBanClick?.Invoke();
                        // A second tap while the effect plays is ignored, so the choice is sent at
                        // most once per effect.
                        if (m_clickPlay == null)
                        {
                            m_clickPlay = m_windowForm.PlayVfx(13, this.transform);
                            m_clickPlay.OnFinished += (a) =>
                            {
                                m_actionClickItemSelect?.Invoke(m_roleConfig);
                                m_clickPlay = null;
                            };
                        }
                    }
                }

                /// <summary>
                /// Stops both effects and returns the icon to the pool; the next SetData loads a
                /// new icon.
                /// </summary>
                public void Close()
                {
                    UIVfxPlayer.Stop(m_bubbleEffect);
                    UIVfxPlayer.Stop(m_clickPlay);
                    m_clickPlay = null;
                    if (m_getItemIcon != null)
                    {
                        GameEntry.GOPool.ReleaseObject(m_getItemIcon.gameObject);
                        m_getItemIcon = null;
                    }
                }

                public void Destroy()
                {
                }
            }
        }
    }
}
