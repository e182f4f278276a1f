/*
 * Shows one date entry: its name, required intimacy, four prerequisite card slots with small
 * hearts, a big heart whose fill and effects track progress, and start and complete labels. Awake
 * builds the slot list that SetData and OnRefresh index, so SetData must come after it. OnRefresh
 * then reads social, card and role data from GameEntry.Data to set every visual. Clicking a slot
 * either opens the card's unlock story or raises actionDatePreItemCardClick when the card isn't
 * owned, and clicking the big heart opens UIDateStory once the role's favor grade reaches the
 * date's limit. PlaySmallHeartMove flies a finished card's heart into the big heart, and OnClose
 * stops the heart effects.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using GarviRio;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Data;
using DalveTec.Language;

namespace DalveTec.UI
{
    public class DatePreItem : MonoBehaviour
    {
        /// <summary>
        /// Raised by a slot click when the player doesn't own that slot's card, with this entry's
        /// date record and the card's config record.
        /// </summary>
        public event Action<Config.DateConfig.Record, Config.CardConfig.Record> actionDatePreItemCardClick;

        /// <summary>
        /// Each big-heart effect is created at most once by PlayHeartHalfEffect or
        /// PlayHeartGoEffect; a non-null value means it was already requested.
        /// </summary>
        private UIVfxPlayer m_bigHeartHalfEffect;
        private UIVfxPlayer m_bigHeartGoEffect;

        public Config.DateConfig.Record DateInfo
        {
            get { return m_dateInfo; }
        }

        public Config.DateConfig.Record LastDateInfo
        {
            get { return m_lastDateInfo; }
        }

        /// <summary>
        /// Set by OnRefresh when pre-card progress is at least half but below full.
        /// PlaySmallHeartMove reads it later, so it reflects the last refresh, not the moment the
        /// flight ends.
        /// </summary>
        private bool m_isDonePreEventLimitHalf = false;
        [UIChild("heart")]
        public LayoutElement m_heartTr;
        [UIChild("heart")]
        public UnityEngine.UI.Button m_heartBtn;
        [UIChild("img_heart_fill2")]
        public Image m_dateProgress;
        [UIChild("img_heart_full")]
        public Image m_dateHeartFull;
        [UIChild("img_heart_half")]
        public Image m_dateHeartHalf;
        [UIChild("txt_start")]
        public Text m_dateStartText;
        [UIChild("txt_complete")]
        public Text m_dateCompeletText;
        [UIChild("img_card1")]
        public Image m_datePreCardIcon1;
        [UIChild("img_card2")]
        public Image m_datePreCardIcon2;
        [UIChild("img_card3")]
        public Image m_datePreCardIcon3;
        [UIChild("img_card4")]
        public Image m_datePreCardIcon4;
        [UIChild("img_heart_small1")]
        public Image m_datePreCondition1;
        [UIChild("img_heart_small2")]
        public Image m_datePreCondition2;
        [UIChild("img_heart_small3")]
        public Image m_datePreCondition3;
        [UIChild("img_heart_small4")]
        public Image m_datePreCondition4;
        [UIChild("card1", typeof(DatePreCardItem))]
        public DatePreCardItem m_datePreCard1;
        [UIChild("card2", typeof(DatePreCardItem))]
        public DatePreCardItem m_datePreCard2;
        [UIChild("card3", typeof(DatePreCardItem))]
        public DatePreCardItem m_datePreCard3;
        [UIChild("card4", typeof(DatePreCardItem))]
        public DatePreCardItem m_datePreCard4;
        [UIChild("txt_date")]
        public Text dateName;
        [UIChild("txt_levelnumber")]
        public Text dateNeedIntimacy;
        [UIChild("txt_unlock")]
        public Text dateLockText;

        private Config.DateConfig.Record m_dateInfo;
        private Config.DateConfig.Record m_lastDateInfo;
        /// <summary>
        /// Supplied by SetData and used to spawn effects, so the effect methods need SetData to
        /// have run first.
        /// </summary>
        private UGuiForm windowForm;

        private void Awake()
        {
            // Bound before anything else here because every following step reads the [UIChild]
            // fields.
            this.BindUIChildren();

            // Slot i of this list is matched to pre_card[i] in OnRefresh, so the add order card1
            // to card4 matters.
            m_preCardInfoList = new List<DatePreItem.DatePreCardItem>();
            // Each slot gets its icon, its small heart and a click handler built around that slot,
            // so the handler knows which card was clicked.
            m_datePreCard1.SetDatePreCardItem(m_datePreCardIcon1, m_datePreCondition1, OnClickPreCard(m_datePreCard1));
            m_datePreCard2.SetDatePreCardItem(m_datePreCardIcon2, m_datePreCondition2, OnClickPreCard(m_datePreCard2));
            m_datePreCard3.SetDatePreCardItem(m_datePreCardIcon3, m_datePreCondition3, OnClickPreCard(m_datePreCard3));
            m_datePreCard4.SetDatePreCardItem(m_datePreCardIcon4, m_datePreCondition4, OnClickPreCard(m_datePreCard4));

            m_preCardInfoList.Add(m_datePreCard1);
            m_preCardInfoList.Add(m_datePreCard2);
            m_preCardInfoList.Add(m_datePreCard3);
            m_preCardInfoList.Add(m_datePreCard4);

            Color colorTemp1;
            ColorUtility.TryParseHtmlString("#df1449", out colorTemp1);
            m_dateStartText.color = colorTemp1;

            m_heartBtn.onClick.AddListener(() =>
            {
                OnClickHeart();
            });

            // Lowers the half-heart image by 24 units. OnRefresh hides it, but it still hosts the
            // half effect and is the target of the small-heart flight.
            m_dateHeartHalf.rectTransform.SetLocalPositionY(-24f);
        }

        public void SetData(UGuiForm _winForm, Config.DateConfig.Record _dateInfo, Config.DateConfig.Record _lastDateInfo, Action onFinish)
        {
            windowForm = _winForm;
            // Slots spawn their own effects through the window, so each needs it before any heart
            // animation plays.
            for (int i = 0; i < m_preCardInfoList.Count; i++)
            {
                m_preCardInfoList[i].SetWindowForm = windowForm;
            }

            m_dateInfo = _dateInfo;
            m_lastDateInfo = _lastDateInfo;
            OnRefresh(onFinish);
        }

        /// <summary>
        /// Rebuilds every visual from m_dateInfo and changes nothing when it is null; onFinish is
        /// handed to each slot's sprite change.
        /// </summary>
        private void OnRefresh(Action onFinish)
        {
            if (m_dateInfo != null)
            {
                dateName.text = LanguageManager.GetLanguage(m_dateInfo.name.ToString());
                dateNeedIntimacy.text = m_dateInfo.favor_limit + string.Empty;

                SocialData socialData = GameEntry.Data.GetData<SocialData>();
                var lastDateInfo =
                    socialData.GetDateInfoByDateId(LastDateInfo.id);


                float doneCount = 0;
                // The entry counts as unlocked when the previous date's dialog state is finish, or
                // when the previous date is this date itself. This flag gates the big heart, the
                // lock text, slot clicks and the small hearts.
                bool isAllDone = (lastDateInfo != null && lastDateInfo.state == DialogState.finish) || LastDateInfo.id == this.DateInfo.id;

                for (int i = 0; i < m_dateInfo.pre_card.Count; i++)
                {
                    Config.CardConfig.Record cardRecord = Config.CardConfig.FindConfigByid(m_dateInfo.pre_card[i]);
                    if (cardRecord != null)
                    {
                        CardData cardData = GameEntry.Data.GetData<CardData>();
                        var cardInfo = cardData.FindCardInfoById(cardRecord.id);
                        bool isHaveCard = cardInfo != null;

                        bool isDonePreCard = IsDoneThisPreCardStory(cardRecord.id);
                        m_preCardInfoList[i].m_preCardIcon.ChangeSprite(cardRecord.date_icon.date_icon1, onFinish);
                        m_preCardInfoList[i].m_preCardIcon.SetGray(!isHaveCard);
                        m_preCardInfoList[i].m_preCardInfo = cardRecord;

                        m_preCardInfoList[i].m_preCardHeart.SetGray(!isHaveCard);
                        // A slot's small heart is grayed when the card isn't owned, and it shows
                        // only while the card's pre-event is still pending and the entry is
                        // unlocked.
                        m_preCardInfoList[i].m_preCardHeart.enabled = !isDonePreCard && isAllDone;

                        // Locked entries make slot icons ignore raycasts, so slot clicks work only
                        // once the entry is unlocked.
                        m_preCardInfoList[i].m_preCardIcon.raycastTarget = isAllDone;
                        m_preCardInfoList[i].DateInfo = this.DateInfo;

                        // The heart pulse plays only for owned cards whose pre-event is still
                        // pending.
                        bool isPlayHeartAni = !isDonePreCard && isHaveCard;
                        m_preCardInfoList[i].m_heartAni.playAutomatically = isPlayHeartAni;
                        if (isPlayHeartAni)
                        {
                            m_preCardInfoList[i].m_heartAni.Play();
                        }
                        else
                        {
                            m_preCardInfoList[i].m_heartAni.Stop();
                        }

                        if (isDonePreCard)
                        {
                            doneCount++;
                        }
                    }
                }

                this.m_heartTr.SetActive(isAllDone);
                this.dateLockText.enabled = !isAllDone;
                this.dateLockText.horizontalOverflow = HorizontalWrapMode.Wrap;
                if (!isAllDone)
                {
                    this.dateLockText.text = LanguageManager.GetLanguage("UIDateCard_unlock", true, LanguageManager.GetLanguage(LastDateInfo.name + string.Empty));
                }

                // doneCount is a float, so this is not integer division. Example: 2 done pre-cards
                // with event_limit 4 give 0.5, which sets the half flag and keeps the full heart
                // hidden; 4 of 4 give 1, which shows the full heart and enables the heart button.
                float pregress = doneCount / m_dateInfo.event_limit;
                m_isDonePreEventLimitHalf = pregress >= 0.5f && pregress < 1;
                bool isAllDoneEventLimit = pregress >= 1;

                float doneDate = 0;
                var tempDateDateInfo = socialData.GetDateInfoByDateId(m_dateInfo.id);
                // Counts the stages whose state is finished in the saved date info.
                if (m_dateInfo != null && tempDateDateInfo != null && tempDateDateInfo.stageList != null)
                {
                    for (int i = 0; i < tempDateDateInfo.stageList.Count; i++)
                    {
                        var stageInfo = tempDateDateInfo.stageList.Find(a => a.id == tempDateDateInfo.stageList[i].id);
                        if (stageInfo != null && stageInfo.state == DateStageState.finished)
                        {
                            doneDate++;
                        }
                    }
                }

                // The date counts as done when every configured stage is finished or the date's
                // own dialog state is finish.
                bool isDoneDate = doneDate == m_dateInfo.date_stage.Count || 
                    (tempDateDateInfo != null && tempDateDateInfo.state == DialogState.finish);
                // Example: 1 of 3 stages finished tweens the fill to about 0.333 over one second.
                m_dateProgress.DOFillAmount(doneDate / m_dateInfo.date_stage.Count, 1);

                // The static half image stays hidden; the half state is shown by the effect
                // instead.
                this.m_dateHeartHalf.enabled = false;
                this.PlayHeartHalfEffect(m_isDonePreEventLimitHalf);

                this.m_dateHeartFull.enabled = isAllDoneEventLimit;
                // The start label and its effect show only when pre-cards are complete and the
                // date isn't done yet.
                this.m_dateStartText.enabled = (isAllDoneEventLimit && !isDoneDate);
                this.PlayHeartGoEffect(isAllDoneEventLimit && !isDoneDate);
                this.m_dateCompeletText.enabled = isDoneDate;

                m_heartBtn.SetEnable(isAllDoneEventLimit);
            }
        }

        /// <summary>
        /// Finds the slot holding _doneCardId, hides its small heart and flies a heart effect to
        /// the half-heart position. Then the half effect is reapplied from the flag of the last
        /// refresh and _playOverBack runs. If no slot matches, nothing happens and the callback
        /// never fires.
        /// </summary>
        public void PlaySmallHeartMove(int _doneCardId, Action _playOverBack)
        {
            var doneCard = m_preCardInfoList.Find(a => a.m_preCardInfo != null && a.m_preCardInfo.id == _doneCardId);
            if (doneCard != null)
            {
                doneCard.m_preCardHeart.enabled = false;
                doneCard.PlayHeartStayEffect(m_dateHeartHalf.rectTransform, () =>
                {
                    PlayHeartHalfEffect(m_isDonePreEventLimitHalf);
                    _playOverBack?.Invoke();
                });
            }
        }

        /// <summary>
        /// Creates the effect only when none is held; a false argument stops whatever is held.
        /// </summary>
        private void PlayHeartHalfEffect(bool _isPlay)
        {
            if (_isPlay)
            {
                if (m_bigHeartHalfEffect == null)
                {
                    m_bigHeartHalfEffect = windowForm.PlayVfx(9, m_dateHeartHalf.transform, 0);
                }
            }
            else
            {
                UIVfxPlayer.Stop(m_bigHeartHalfEffect);
            }
        }

        private void PlayHeartGoEffect(bool _isPlay)
        {
            if (_isPlay)
            {
                if (m_bigHeartGoEffect == null)
                {
                    m_bigHeartGoEffect = windowForm.PlayVfx(17, m_dateStartText.transform, 0);
                }
            }
            else
            {
                UIVfxPlayer.Stop(m_bigHeartGoEffect);
            }
        }

        /// <summary>
        /// A pre-card story counts as done only if the player owns the card and its preEventUnlock
        /// is active, so an unowned card returns false.
        /// </summary>
        public static bool IsDoneThisPreCardStory(int _id)
        {
            bool result = false;
            CardData cardData = GameEntry.Data.GetData<CardData>();
            var cardInfo = cardData.FindCardInfoById(_id);
            result = cardInfo != null && cardInfo.preEventUnlock == GameBoolenState.active;
            return result;
        }

        /// <summary>
        /// The heart button is enabled only at full pre-card progress. This also requires the
        /// role's favor grade to reach favor_limit: missing favorData counts as grade 0, and a
        /// missing role does nothing.
        /// </summary>
        private void OnClickHeart()
        {
            RoleData roleData = GameEntry.Data.GetData<RoleData>();
            var roleInfo = roleData.FindRoleInfoByRoleId(m_dateInfo.role);
            if (roleInfo != null)
            {
                int currentPlayerLevel = roleInfo.favorData?.grade ?? 0;
                if (currentPlayerLevel >= m_dateInfo.favor_limit)
                {
                    GameEntry.UI.OpenUIForm<UIDateStory>(UIGroup.Default, false, m_dateInfo);
                }
                else
                {
                    UI.Common.Public.GameNotice.Instance.AddNotice(Common.Public.GameNotice.NoticeType.PublicTip,
                    LanguageManager.GetLanguage("Lack_intimacy"));
                }
            }
        }

        private List<DatePreItem.DatePreCardItem> m_preCardInfoList;

        /// <summary>
        /// Stops every slot's small-heart effect and both big-heart effects; call it when the
        /// owning window closes.
        /// </summary>
        public void OnClose()
        {
            if (m_preCardInfoList != null)
            {
                for (int i = 0; i < m_preCardInfoList.Count; i++)
                {
                    m_preCardInfoList[i].DestroyEffect();
                }
            }

            this.StopAllCoroutines();
            UIVfxPlayer.Stop(m_bigHeartHalfEffect);
            UIVfxPlayer.Stop(m_bigHeartGoEffect);
        }

        /// <summary>
        /// Builds one closure per slot in Awake. It reads m_preCardInfo at click time, so it uses
        /// the card set by the latest OnRefresh.
        /// </summary>
        public UIListener.UIVoidEventHandler OnClickPreCard(DatePreItem.DatePreCardItem cardItem)
        {
            return () =>
            {
                if (cardItem != null)
                {
                    CardData cardData = GameEntry.Data.GetData<CardData>();
                    var cardInfo = cardData.FindCardInfoById(cardItem.m_preCardInfo.id);
                    bool isGet = cardInfo != null;
                    if (isGet)
                    {
                        // Owned cards open the plot for the first unlock event id and pass the
                        // slot as its parameter.
                        if (cardItem.m_preCardInfo.date_pre_event_unlock.Count > 0)
                        {
                            GameEntry.UI.OpenUIForm<UIPlot>(new UIPlot.StoryData()
                            {
                                id = cardItem.m_preCardInfo.date_pre_event_unlock[0],
                                param = cardItem
                            });
                        }
                        else
                        {
                            UnityEngine.Debug.Log("Card表 没有 剧情ID" + cardItem.m_preCardInfo.id);
                        }
                    }
                    else
                    {
                        // Unowned cards are reported to subscribers instead.
                        if (actionDatePreItemCardClick != null)
                        {
                            actionDatePreItemCardClick(m_dateInfo, cardItem.m_preCardInfo);
                        }
                    }
                }
            };
        }

        /// <summary>
        /// One prerequisite card slot. Its images come from the parent through SetDatePreCardItem
        /// rather than being bound here.
        /// </summary>
        public class DatePreCardItem : MonoBehaviour
        {
            private UGuiForm windowForm;
            private UIVfxPlayer m_smallHeartEffect;

            public UGuiForm SetWindowForm
            {
                set { windowForm = value; }
            }

            public Config.DateConfig.Record DateInfo { get; set; }

            public Image m_preCardIcon;
            public Image m_preCardHeart;
            public Animation m_heartAni;
            public Config.CardConfig.Record m_preCardInfo;

            public void SetDatePreCardItem(Image _imageIcon, Image _imageHeart, UIListener.UIVoidEventHandler _handler)
            {
                m_preCardIcon = _imageIcon;
                m_preCardHeart = _imageHeart;

                // The small heart image must carry an Animation. Autoplay is turned off so that
                // OnRefresh decides when the heart pulses.
                m_heartAni = m_preCardHeart.GetComponent<Animation>();
                m_heartAni.playAutomatically = false;
                // The click listener sits on the icon's parent, so the whole slot is clickable.
                m_preCardIcon.transform.parent.AddClickListener(_handler);
            }

            /// <summary>
            /// Timeline: a 1.5 s flight to _endPos, a 0.5 s hold, then the burst effect plays and 1
            /// s later _actionTweenDone runs, about 3 s in all.
            /// </summary>
            public void PlayHeartStayEffect(RectTransform _endPos, Action _actionTweenDone)
            {
                if (m_smallHeartEffect == null)
                {
                    m_smallHeartEffect = windowForm.PlayVfx(7, m_preCardHeart.transform, 0);
                }

                // Resets the effect to the heart's own origin, so a reused effect starts from the
                // slot each time.
                m_smallHeartEffect.transform.localPosition = Vector3.zero;
                Tweener heartTween =
                       m_smallHeartEffect.transform.DOMove(_endPos.position, 1.5f);

                heartTween.onComplete = () =>
                {
                    // StartCoroutine needs an active object; if the slot is inactive when the
                    // tween completes, both the coroutine and the callback are skipped.
                    if (this.gameObject.activeSelf && this.gameObject.activeInHierarchy)
                    {
                        StartCoroutine(DelayHeartMoveDestroy(_endPos, _actionTweenDone));
                    }
                };
            }
            private UIVfxPlayer heartDestoryEffect;
            private System.Collections.Generic.IEnumerator<WaitForSeconds> DelayHeartMoveDestroy(RectTransform _endPos, Action _actionTweenDone)
            {
                yield return new WaitForSeconds(0.5f);
                UIVfxPlayer.Stop(m_smallHeartEffect);
                heartDestoryEffect = windowForm.PlayVfx(8, _endPos, 0.5f);
                // Stops the burst effect once it finishes playing.
                heartDestoryEffect.OnFinished += (a) =>
                {
                    UIVfxPlayer.Stop(a);

                };
                yield return new WaitForSeconds(1.0f);
                _actionTweenDone?.Invoke();
            }

            public void DestroyEffect()
            {
                UIVfxPlayer.Stop(m_smallHeartEffect);
            }
        }
    }
}
