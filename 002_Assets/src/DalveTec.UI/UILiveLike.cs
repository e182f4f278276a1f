/*
 * Drives a live-stream like panel made of a score text, a red fill bar, a red point that rides the
 * bar's edge, three star markers, a reward preview panel and several effects. OnOpen subscribes to
 * game events and calls RefreshLike, which rebuilds the markers from pooled copies of a template.
 * OnClose unsubscribes, returns the markers to the pool and stops the star effects it recorded.
 * Score events are ignored until SyncDestScore sets BaseScoreShowFinished. Each frame Update eases
 * the shown score toward the target score and lets each marker light up once the fill reaches its
 * threshold.
 */
using Config;
using GameFramework.Event;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GarviRio;
using DalveTec.Events;
using System;
using DalveTec.Data;

namespace DalveTec.UI
{
    public class UILiveLike : UGuiForm
    {
        //直播间点赞面板
        
        [UIChild("txt_number")]
        private Text m_txtScore;

        //当前分数
        [UIChild("img_red")]
        private Image m_imgRed;

        /// <summary>
        /// OnInit moves this point under the red image, so its anchored position is measured in the
        /// bar's space.
        /// </summary>
        [UIChild("img_redpoint")]
        private RectTransform m_rectRedPoint;

        [UIChild("btn_back")]
        private Button m_backBtn;

        /// <summary>
        /// Template for the three star markers. RefreshLike takes pooled copies of it and places
        /// them under the template's parent.
        /// </summary>
        [UIChild("like", 0, false, typeof(LikeItem))]
        public LikeItem m_likeItemPrefab;
        [UIChild("group2", typeof(RewardPanel))]
        private RewardPanel m_rewardPanel;
        [UIChild("this")]
        private Animation m_animation;
        [UIChild("group1")]
        private RectTransform m_tr;
        /// <summary>
        /// This is the red point's x after it is reparented in OnInit. Update offsets the point
        /// from this base by bar width times fill.
        /// </summary>
        private float m_pointDefaultX;
        private UIVfxPlayer m_scoreVfx;
        /// <summary>
        /// m_currScore is the displayed value. m_destScore is the target it eases toward.
        /// m_scoreVelocity is the running state that SmoothDamp needs between frames.
        /// </summary>
        private float m_currScore;
        private float m_destScore;
        private float m_scoreVelocity;
        private LevelConfig.Record m_levelConfig;
        private UILiveParam m_param;

        private List<LikeItem> m_likeItems = new List<LikeItem>();
        private Vector3 m_defultTrLocalPosition = Vector3.zero;
        /// <summary>
        /// RefreshLike sets this to false and only SyncDestScore sets it to true. While it is
        /// false, OnLiveScoreChanged drops events and OnShowBaseScore still acts.
        /// </summary>
        public bool BaseScoreShowFinished { get; private set; }

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Asks for confirmation first. OK fires CloseLiveEventArgs, and this form handles that
            // event itself by closing.
            m_backBtn.onClick.AddListener(delegate
            {
                UIExt.OpenUIForm<UIDialogOkCancle>(GameEntry.UI, UIGroup.Popup, false, new UIDialogOkCancle.DialogData("200004")
                {
                    onOK = () => { GameEntry.Event.Fire(CloseLiveEventArgs.EventID, new CloseLiveEventArgs()); }
                });
            });
            // Captured once so that RefreshLike can put group1 back on every open or replay.
            m_defultTrLocalPosition = m_tr.localPosition;
            // The reparent must happen before the x below is read, so that the default x is
            // already in the bar's space.
            m_rectRedPoint.transform.SetParent(m_imgRed.transform);
            m_pointDefaultX = m_rectRedPoint.anchoredPosition.x;
            // This effect is attached to the red point and moves with it.
            m_scoreVfx = PlayVfx(3, m_rectRedPoint);
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Every subscription here is paired with an Unsubscribe in OnClose. CloseLive and
            // LiveFailure both go to the same close handler.
            GameEntry.Event.Subscribe(LiveCardPlayEndEventArgs.EventID, LiveCardPlayEnd);
            GameEntry.Event.Subscribe(CloseLiveEventArgs.EventID, OnClose);
            GameEntry.Event.Subscribe(LiveFailureEventArgs.EventID, OnClose);
            GameEntry.Event.Subscribe(PlayVfxEventArgs.EventID, OnPlayVfxCallBack);
            GameEntry.Event.Subscribe(LiveScoreChangedEventArgs.EventID, OnLiveScoreChanged);
            GameEntry.Event.Subscribe(ShowBaseScoreEventArgs.EventID, OnShowBaseScore);
            GameEntry.Event.Subscribe(LiveNpcEventArgs.EventID, OnLiveNpcOpen);
            GameEntry.Event.Subscribe(StartLiveEventArgs.EventID, OnStartLive);
            GameEntry.Event.Subscribe(LiveStarRewardEventArgs.EventID, OnLiveStarReward);
            GameEntry.Event.Subscribe(AgainLiveEventArgs.EventID, OnAgainUILiveLike);
            RefreshLike(userData);
        }

        /// <summary>
        /// Resets the score, the flag, the reward panel and the markers. userData must be a
        /// UILiveParam, because the cast throws on any other type.
        /// </summary>
        private void RefreshLike(object userData)
        {
            m_backBtn.SetActive(false);
            m_txtScore.text = "0";
            m_currScore = 0;
            m_destScore = 0;
            BaseScoreShowFinished = false;
            OnHideReward();

            m_tr.localPosition = m_defultTrLocalPosition;
            
            m_param = (UILiveParam)userData;
            m_levelConfig = m_param.m_levelConfig;
            
            // If no level config was passed, the config with id 1 is used.
            if (m_levelConfig == null)
            {
                m_levelConfig = LevelConfig.FindConfigByid(1);
            }

            
            var commonConfig = CommonConfig.FindConfigByid(1);
            LevelInfo info = m_param.m_levelInfo;

            // Star thresholds are fractions of the bar, taken from percentages in the common
            // config. For example, a one-star requirement of 60 gives 0.6. The third threshold is
            // always the full bar.
            float[] scales = new[]{0.7f, 0.85f, 1f};
            float[] star = new float[] {commonConfig.one_star_require / 100f,commonConfig.two_star_require / 100f,1f};
            // Earlier markers are returned to the pool first, so a replay does not stack a second
            // set.
            for (int i = 0; i < m_likeItems.Count; i++)
            {
                GameEntry.GOPool.ReleaseObject(m_likeItems[i].gameObject);
            }
            m_likeItems.Clear();
            for (int i = 0; i < 3; i++)
            {
                LikeItem item = GameEntry.GOPool.GetGameObjectByPrefab<LikeItem>(m_likeItemPrefab);
                item.gameObject.SetActive(true);
                item.transform.SetParent(m_likeItemPrefab.transform.parent);
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = m_likeItemPrefab.transform.localPosition;
                item.transform.RectTransform().SetAnchorAndStayPosition(new Vector2(0, 0.5f), new Vector2(0, 0.5f));
                // x = threshold × bar width − 23, measured from the left, because the anchor was
                // just set to the left middle. For example, a bar 500 wide at 0.6 gives 277.
                float _width = star[i] * m_imgRed.rectTransform.rect.width - 23;
                item.transform.RectTransform().anchoredPosition = new Vector2(_width, item.transform.RectTransform().anchoredPosition.y);
                // Each marker gets its own index-bound show callback, so pressing marker i
                // previews reward i.
                item.Init(star[i],scales[i], OnShowReward(i), OnHideReward);
                // A marker starts highlighted when the stored star count is above its index. For
                // example, historyStar 2 highlights markers 0 and 1. The reward box is hidden in
                // dungeon lives.
                item.SetData(info.historyStar > i, m_param != null && !(m_param.m_curLiveType == UILiveType.dungeon));
                m_likeItems.Add(item);
            }

            if (m_param.m_curLiveType == UILiveType.dungeon)
            {
                m_animation.Play("UILiveLike_Dungeon");
            }
            else
            {
                
                m_animation.Play("UILiveLike_Default");
            }
            
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(LiveCardPlayEndEventArgs.EventID, LiveCardPlayEnd);
            GameEntry.Event.Unsubscribe(PlayVfxEventArgs.EventID, OnPlayVfxCallBack);
            GameEntry.Event.Unsubscribe(LiveScoreChangedEventArgs.EventID, OnLiveScoreChanged);
            GameEntry.Event.Unsubscribe(ShowBaseScoreEventArgs.EventID, OnShowBaseScore);
            GameEntry.Event.Unsubscribe(LiveNpcEventArgs.EventID, OnLiveNpcOpen);
            GameEntry.Event.Unsubscribe(CloseLiveEventArgs.EventID, OnClose);
            GameEntry.Event.Unsubscribe(LiveFailureEventArgs.EventID, OnClose);
            GameEntry.Event.Unsubscribe(StartLiveEventArgs.EventID, OnStartLive);
            GameEntry.Event.Unsubscribe(LiveStarRewardEventArgs.EventID, OnLiveStarReward);
            GameEntry.Event.Unsubscribe(AgainLiveEventArgs.EventID, OnAgainUILiveLike);
            // Clears the same pool copies that RefreshLike creates, so reopening the form starts
            // empty.
            for (int i = 0; i < m_likeItems.Count; i++)
            {
                GameEntry.GOPool.ReleaseObject(m_likeItems[i].gameObject);
            }

            m_likeItems.Clear();
            ClearVfx();
        }

        /// <summary>
        /// SmoothDamp with a 0.2 s smooth time moves the shown score toward the target. The fill is
        /// the score divided by the level's viewer value. For example, 600 of 1000 fills 0.6, and
        /// Image clamps the fill to the range 0 to 1.
        /// </summary>
        private void Update()
        {
            m_currScore = Mathf.SmoothDamp(m_currScore, m_destScore, ref m_scoreVelocity, 0.2f);
            m_txtScore.text = Mathf.RoundToInt(m_currScore).ToString();
            m_imgRed.fillAmount = m_currScore / m_levelConfig.viewer;
            
            // Markers compare the clamped fill against their own thresholds.
            for (int i = 0; i < m_likeItems.Count; i++)
            {
                m_likeItems[i].OnUpdate(m_imgRed.fillAmount);
            }

            var destPos = m_rectRedPoint.anchoredPosition;
            // Subtracting half the point's width centres it on the fill edge. The y keeps it half
            // its height below the anchor.
            destPos.x = m_pointDefaultX + m_imgRed.rectTransform.rect.width * m_imgRed.fillAmount - (m_rectRedPoint.rect.width / 2);
            destPos.y = -m_rectRedPoint.rect.height / 2;
            m_rectRedPoint.anchoredPosition = destPos;
        }

        /// <summary>
        /// Shared handler for the close and failure events. The form then closes through its own
        /// Close.
        /// </summary>
        private void OnClose(object sender, GameEventArgs e)
        {
            Close();
        }
        
        private void OnAgainUILiveLike(object sender, GameEventArgs e)
        {
            // A replay reuses the open form and rebuilds it with the new parameters. No
            // subscriptions are changed here.
            AgainLiveEventArgs _args = e as AgainLiveEventArgs;
            RefreshLike(_args.m_liveParam);
        }

        /// <summary>
        /// Returns a closure bound to index. Index 1, for example, shows star_reward[1] with a star
        /// count of 2.
        /// </summary>
        private UIListener.UIVoidEventHandler OnShowReward(int index)
        {
            return () =>
            {
                var rewardID = m_levelConfig.star_reward[index];
                m_rewardPanel.ShowReward(rewardID, index + 1);
            };
        }

        private void OnHideReward()
        {
            m_rewardPanel.HideReward();
        }

        /// <summary>
        /// Accepted changes only set the target. Update does the easing, and each accepted change
        /// plays sound 14.
        /// </summary>
        private void OnLiveScoreChanged(object sender, GameEventArgs e)
        {
            if (!BaseScoreShowFinished)
            {
                return;
            }

            LiveScoreChangedEventArgs eventArgs = e as LiveScoreChangedEventArgs;
            m_destScore = eventArgs.Score;
            GameEntry.Audio.PlaySfx(14);
        }

        private void LiveCardPlayEnd(object sender, GameEventArgs e)
        {
            m_backBtn.SetActive(false);
        }

        private void OnPlayVfxCallBack(object sender, GameEventArgs e)
        {
            PlayVfxEventArgs eventArgs = e as PlayVfxEventArgs;
            // Spawns effect 2 at the event's target and moves it to the red point.
            var form = PlayVfx(2, eventArgs.m_target);
            form.MoveTo(m_rectRedPoint.position, 5);
        }

        /// <summary>
        /// Sets the flag, then loads the stored last level score as the target. Update then eases
        /// the bar up to it.
        /// </summary>
        private void SyncDestScore()
        {
            BaseScoreShowFinished = true;
            m_destScore = GameEntry.Data.GetData<UserData>().lastLevelScore;
        }

        /// <summary>
        /// Each event handled before the flag is set launches one flying effect from the caller's
        /// window.
        /// </summary>
        private void OnShowBaseScore(object sender, GameEventArgs e)
        {
            if (BaseScoreShowFinished)
            {
                return;
            }

            ShowBaseScoreEventArgs eventArgs = e as ShowBaseScoreEventArgs;
            eventArgs.CurWindow.PlayVfx(2, eventArgs.VfxStartTransform).MoveTo(m_rectRedPoint.position, 10, () =>
            {
                // The flag is checked again on arrival, because another flight or OnLiveNpcOpen
                // may have set it in flight. Only the first arrival syncs the score, plays the
                // sound and fires the play-over event.
                if (!BaseScoreShowFinished)
                {
                    SyncDestScore();
                    GameEntry.Audio.PlaySfx(14);
                    GameEntry.Event.Fire(ShowLiveDescPlayOverEventArgs.EventID, new ShowLiveDescPlayOverEventArgs());
                }
            });
        }

        /// <summary>
        /// Hides the reward box on each current marker.
        /// </summary>
        private void OnStartLive(object sender, GameEventArgs e)
        {
            m_animation.Play("UILiveLike_ShowAttr");
            for (int i = 0; i < m_likeItems.Count; i++)
            {
                m_likeItems[i].HideReward();
            }
        }

        /// <summary>
        /// Syncs the score at once without a flight and shows the back button. LiveCardPlayEnd
        /// hides the button again.
        /// </summary>
        private void OnLiveNpcOpen(object sender, GameEventArgs e)
        {
            m_animation.Play("UILiveLike_ShowNpc");
            SyncDestScore();
            m_backBtn.SetActive(true);
        }

        /// <summary>
        /// A null reward list is ignored.
        /// </summary>
        private void OnLiveStarReward(object sender, GameEventArgs e)
        {
            LiveStarRewardEventArgs eventArgs = e as LiveStarRewardEventArgs;
            if (eventArgs.m_starRewards != null)
                StartCoroutine(WaitPlayVfxUIReward(eventArgs.m_starRewards));
        }

        /// <summary>
        /// Star-reward effects are kept here so that ClearVfx can stop them when the form closes.
        /// </summary>
        private List<UIVfxPlayer> m_vfs = new List<UIVfxPlayer>();

        /// <summary>
        /// Null entries are skipped. The list is emptied either way.
        /// </summary>
        private void ClearVfx()
        {
            for (int i = 0; i < m_vfs.Count; i++)
            {
                if (m_vfs[i] != null)
                {
                    m_vfs[i].StopHard();
                }
            }
            m_vfs.Clear();
        }

        // ui上领取星级奖励间隔播放特效
        System.Collections.IEnumerator WaitPlayVfxUIReward(List<LevelStarReward> levelStarRewards)
        {
            // Plays effect 25 on the gray dot of the marker at star − 1, so star values are
            // expected to be 1 to 3. Between rewards it waits for the interval read from the
            // UIReward form.
            for (int i = 0; i < levelStarRewards.Count; i++)
            {
                var star = levelStarRewards[i].star;
                var likeItem = m_likeItems[star - 1];
                m_vfs.Add(UIExt.GetUIForm<UILiveLike>(GameEntry.UI).PlayVfx(25, likeItem.m_imgBGNormal.transform));
                yield return new WaitForSeconds(UIExt.GetUIForm<UIReward>(GameEntry.UI).m_playVfxIntervalTime);
            }
        }

        /// <summary>
        /// Pooled reward preview. ShowReward appends items and HideReward returns them all, so each
        /// show should follow a hide, which RefreshLike and the marker release both provide.
        /// </summary>
        public class RewardPanel : MonoBehaviour
        {
            
            [UIChild("spoils1", 0, false, typeof(RewardItem))]
            public RewardItem m_preafbReward;
            
            [UIChild("img_like", 0)]
            public Image m_imgLike1;
            
            [UIChild("img_like", 1)]
            public Image m_imgLike2;
            
            [UIChild("img_like", 2)]
            public Image m_imgLike3;
            
            private List<RewardItem> m_rewards = new List<RewardItem>();
            
            private void Awake()
            {
                this.BindUIChildren();
            }

            /// <summary>
            /// Adds one pooled item for each record in the reward collection. It then enables the
            /// like icons up to the star count; for example, star 2 shows the first two.
            /// </summary>
            public void ShowReward(int rewardID,int star)
            {
                var rewardConfigs = RewardConfig.FindConfigBycollection(rewardID);
                for (int i = 0; i < rewardConfigs.Count; i++)
                {
                    RewardItem item = GameEntry.GOPool.GetGameObjectByPrefab<RewardItem>(m_preafbReward);
                    item.SetData(rewardConfigs[i],star);
                    item.transform.SetParent(m_preafbReward.transform.parent);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;
                    item.gameObject.SetActive(true);
                    m_rewards.Add(item);
                }

                m_imgLike1.enabled = star >= 1;
                m_imgLike2.enabled = star >= 2;
                m_imgLike3.enabled = star >= 3;
                this.gameObject.SetActive(true);
            }

            /// <summary>
            /// Hides the panel and returns every item to the pool.
            /// </summary>
            public void HideReward()
            {
                this.gameObject.SetActive(false);
                for (int i = 0; i < m_rewards.Count; i++)
                {
                    GameEntry.GOPool.ReleaseObject(m_rewards[i].gameObject);
                }

                m_rewards.Clear();
            }
        }

        public class RewardItem : MonoBehaviour
        {
            [UIChild("img_spoilsicon")]
            public Image m_imgIcon;
            
            [UIChild("txt_spoilsnumber1")]
            public Text m_txtCount;
            
            [UIChild("img_good")]
            public Image m_imgGet;

            private void Awake()
            {
                this.BindUIChildren();
            }

            /// <summary>
            /// The count shows the record's max amount. The obtained mark uses the current level's
            /// historyStar from LevelData, shown when it is at least star.
            /// </summary>
            public void SetData(RewardConfig.Record rewardConfig, int star)
            {
                m_imgIcon.ChangeSprite(rewardConfig.parameter);
                m_txtCount.text = rewardConfig.num.max.ToString();
                LevelInfo info = GameEntry.Data.GetData<LevelData>().CurrentLevelInfo;
                bool isGet = info.historyStar >= star;
                m_imgGet.enabled = isGet;
            }
        }

        /// <summary>
        /// A star marker on the bar. Its gray dot is scaled per star, its pink highlight latches on
        /// and its reward box previews rewards while pressed.
        /// </summary>
        public class LikeItem : MonoBehaviour
        {
            [UIChild("img_gray_dot")]
            public Image m_imgBGNormal;
            [UIChild("img_pink_dot")]
            public Image m_imgBGHighlight;

            [UIChild("img_like_big")]
            public Image m_imgLike;

            [UIChild("*", 3)]
            public Image m_imgReward;
            

            private float m_starRequire;

            UIListener.UIVoidEventHandler m_onShow;
            UIListener.UIVoidEventHandler m_onHide;

            /// <summary>
            /// Pressing the reward box calls the show callback and releasing it calls the hide
            /// callback. The null checks make presses before Init do nothing.
            /// </summary>
            private void Awake()
            {
                this.BindUIChildren();
                m_imgReward.AddListener<DownListener>(() =>
                {
                    if (m_onShow == null)
                        return;
                    m_onShow();
                });
                m_imgReward.AddListener<UpListener>(() =>
                {
                    if (m_onHide == null)
                        return;
                    m_onHide();
                });
            }

            /// <summary>
            /// Stores the fraction of the bar this marker needs and scales the gray dot. The
            /// callbacks are replaced on every RefreshLike.
            /// </summary>
            public void Init(float starRequire,float scale, UIListener.UIVoidEventHandler onShowReward,
                UIListener.UIVoidEventHandler onHideReward)
            {
                m_starRequire = starRequire;
                m_imgBGNormal.transform.localScale = Vector3.one * scale;
                m_onShow = onShowReward;
                m_onHide = onHideReward;
            }

            /// <summary>
            /// Sets the starting highlight. Only this method turns a highlight off again, because
            /// OnUpdate never clears it.
            /// </summary>
            public void SetData(bool hasObtainedReward, bool _needRewardBox)
            {
                m_imgBGHighlight.enabled = hasObtainedReward;
                m_imgReward.enabled = _needRewardBox;
            }

            /// <summary>
            /// The highlight latches. With a requirement of 0.6, a fill of 0.59 leaves it off, 0.6
            /// turns it on, and a later drop keeps it on.
            /// </summary>
            public void OnUpdate(float scorePercentage)
            {
                if (!m_imgBGHighlight.enabled)
                {
                    m_imgBGHighlight.enabled = scorePercentage >= m_starRequire;
                }
            }

            internal void HideReward()
            {
                this.m_imgReward.enabled = false;
            }
        }
    }
}
