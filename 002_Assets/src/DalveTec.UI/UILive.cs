/*
 * Runs a live-stream screen: OnOpen takes cards and level config from a UILiveParam, sets the
 * session length from the card count, and starts coroutines that play each card's score and
 * release floating kisses. Update moves a progress bar and adds chat rows at an interval set by
 * the current gift tier. Gift rows fly an effect to the heart position and spawn clickable gifts
 * whose clicks build a bonus. Rows, gifts and kisses are recycled through shared queues. When time
 * runs out, the bonus is added and the end button appears; it sends a result request, whose
 * response event opens a fail or reward form.
 */
using System.Collections.Generic;
using GameFramework.Localization;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DalveTec.Language;
using DG.Tweening;
using TGame;
using Config;
using DalveTec.Data;
using DalveTec.Events;
using GarviRio;
using DalveTec.Level;
using DalveTec.Dungeon;

namespace DalveTec.UI
{
    public class UILive : UGuiForm
    {
        #region UI Binder
        [UIChild("sv_chat")]  public ScrollRect m_scrollRect;
        /// <summary>
        /// Parent of the chat rows. OnInit sets its start corner to lower-left, and every new or
        /// reused row is made the first sibling.
        /// </summary>
        [UIChild("grid_chat")] public GridLayoutGroup m_gridLayoutGroup;
        /// <summary>
        /// OnInit turns autoplay off and clears the clip, so this only plays when PlayCardAnimation
        /// starts it by name for each card.
        /// </summary>
        [UIChild("group3")]  public Animation m_animation_CardDesc;

        /// <summary>
        /// One instance is reused for every card: SetData restarts its count-up, and it hides
        /// itself about a second after finishing.
        /// </summary>
        [UIChild("score", 0, false, typeof(AddScore))]  public AddScore m_addScore_Prefab;
        
        [UIChild("redcard",false)]public Transform m_redCard;
        [UIChild("txt_task")]    public Text m_cardInfoTxt;
        [UIChild("txt_time")]    public Text m_timeTxt;
        [UIChild("img_greedbar")] public Image m_imgBar;
        /// <summary>
        /// Spawn point for gift and kiss items, and the target the chat gift effect flies to.
        /// </summary>
        [UIChild("img_lip", 0)] public Transform m_createHeartPos;
        
        [UIChild("img_lip2", 0, false, typeof(KissAnimationItem))] public  KissAnimationItem m_imgkissItem_Prefab;
        
        /// <summary>
        /// Shows the running gift bonus as "+N". It is cleared on open and again in WaitTime once
        /// the bonus has been added to the level score.
        /// </summary>
        [UIChild("txt_score")]public Text m_giftbtnAddScoreTxt;
        
        [UIChild("chat", 0, false, typeof(BulletScreenItem))] public BulletScreenItem m_bulletScreenItem_Prefabs; 
        
        [UIChild("group4", 0, false, typeof(LivePlayEnd))] public LivePlayEnd m_playEndTxt;
        
        [UIChild("gift", 0, false, typeof(GiftItem))]GiftItem m_giftItem_Prtfab ;

        /// <summary>
        /// Parent of spawned gift and kiss items. PlayEnd searches its children to return the
        /// visible ones to their pools.
        /// </summary>
        [UIChild("group2")]  public Transform m_transformGiftKiss ;
        [UIChild("img_whitebig")]public Image m_mask ; 
        [UIChild("img_video")]public Image m_imgVideo ; 
        /// <summary>
        /// OnInit removes the ContentSizeFitter on this object.
        /// </summary>
        [UIChild("Content")] public Transform m_transform;
        /// <summary>
        /// Reparented under the bar in OnInit and slid along its width by Update to mark elapsed
        /// time.
        /// </summary>
        [UIChild("img_dot")] public Image m_dot;
        /// <summary>
        /// Hidden until WaitTime finishes after the session ends.
        /// </summary>
        [UIChild("btn_select")] public Button m_endBtn;
        
        #endregion

        /// <summary>
        /// Rows created by CreateItem. On the instantiate path, once this holds more than five
        /// rows, its oldest row moves to m_bulletScreenItemOlds.
        /// </summary>
        private readonly Queue<BulletScreenItem> m_bulletScreenItems = new Queue<BulletScreenItem>();
        /// <summary>
        /// Rows waiting for reuse. CreateItem takes from here before instantiating, refilling the
        /// row and moving it to the top of the grid.
        /// </summary>
        private readonly Queue<BulletScreenItem> m_bulletScreenItemOlds = new Queue<BulletScreenItem>();
        private List<CardInfo> m_cardInfos = new List<CardInfo>();
        /// <summary>
        /// CommonConfig record 1. It supplies the per-card init_time and the speed_a/b/c
        /// percentages used by GetCardFactor.
        /// </summary>
        private CommonConfig.Record m_config;
        /// <summary>
        /// Current gift tier, picked by score in GetGiftConfig. Its gift and comment counts set the
        /// quotas and chat interval, and add_viewer sets the gift click bonus.
        /// </summary>
        private GiftConfig.Record m_giftConfig;
        private UserData m_userProfile;
        private LevelData m_levelProfile;
        private LevelConfig.Record m_curLevelConfig;
        private UILiveParam liveNeedParam;
        private readonly Queue<GiftItem> m_giftItems = new Queue<GiftItem>();
        private readonly Queue<KissAnimationItem> m_kissItems = new Queue<KissAnimationItem>();
        /// <summary>
        /// Bar width captured once in OnInit and used to turn the elapsed fraction into the dot's x
        /// offset.
        /// </summary>
        private   float m_barWidth;
        /// <summary>
        /// Remaining gift-row quota. GetRecord decrements it, and Refresh resets it to the tier's
        /// count.
        /// </summary>
        [SerializeField] int m_gift;
        /// <summary>
        /// Remaining plain-comment quota, handled the same way as m_gift.
        /// </summary>
        [SerializeField] int m_common;
        /// <summary>
        /// Elapsed time at which the next chat row is due. Update advances it by m_configTime each
        /// time it is passed.
        /// </summary>
        float m_bulletScreenTime;
        /// <summary>
        /// True from the end of OnOpen until time runs out. It gates Update, tier changes and every
        /// spawn method.
        /// </summary>
        bool m_play;
        /// <summary>
        /// Total session length in seconds: init_time times the card count.
        /// </summary>
        float m_timeBar;
        float m_time; 
        /// <summary>
        /// Seconds between chat rows: 60 / ((gift + comment) × card speed factor). For example,
        /// gift 4, comment 8 and speed 100 give 60 / 12 = 5 seconds.
        /// </summary>
        float m_configTime;
        int m_curScore;
        /// <summary>
        /// Group 1 comments of type 1, used as plain speech rows.
        /// </summary>
        private List<CommentConfig.Record> m_configs1 = new List<CommentConfig.Record>();
        /// <summary>
        /// Group 1 comments of any other type. CreateItem treats type 2 as gift rows.
        /// </summary>
        private List<CommentConfig.Record> m_configs2 = new List<CommentConfig.Record>();

        int m_cardIndex;

        /// <summary>
        /// PlayCardAnimation increments this once per card. Any value above zero calls Refresh, so
        /// the chat interval follows that card's speed factor; OnOpen's reset to 0 skips Refresh.
        /// </summary>
        public int CardIndex
        {
            get { return m_cardIndex; }
            set
            {
                m_cardIndex = value;
                if(m_cardIndex>0) Refresh();
            }
        }

        /// <summary>
        /// Set when the end button is clicked, and read by both result handlers: 0 opens the fail
        /// form instead of a reward form.
        /// </summary>
        int star;
        /// <summary>
        /// Sum of all gift click bonuses. WaitTime adds it to the level score after the session
        /// ends.
        /// </summary>
        float m_giftItemAllScore;
        /// <summary>
        /// The running PlayAddGiftScore coroutine, kept so a new click or OnReset can stop it.
        /// </summary>
        Coroutine m_addScore;
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_mask.raycastTarget = true;
            Destroy(m_transform.GetComponent<ContentSizeFitter>());
            // Read before the dot is reparented and moved, so it is the bar's own laid-out width.
            m_barWidth = m_imgBar.transform.RectTransform().rect.width;
            // With the dot under the bar, its anchoredPosition is in the bar's space, which Update
            // relies on when it adds the bar rect's x.
            m_dot.transform.SetParent(m_imgBar.transform);
            m_scrollRect.enabled = false;
            m_endBtn.AddClickListener(OnEndBtnClickCallBack);
            m_endBtn.SetActive(false);
            m_animation_CardDesc.playAutomatically = false;
            m_animation_CardDesc.clip = null;
            // Together with SetAsFirstSibling on each row, this decides where the newest chat row
            // sits in the grid.
            m_gridLayoutGroup.startCorner = GridLayoutGroup.Corner.LowerLeft;
        }
        /// <summary>
        /// Number of records GetRecord has handed out this session. GetRecord compares it with the
        /// card count.
        /// </summary>
        int m_allCommentCount;
        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be a UILiveParam. With anything else the cast yields null, and reading
            // m_levelConfig below throws.
            liveNeedParam = userData as UILiveParam;
            // Split every open and cleared in OnReset, so the lists only hold this session's
            // records.
            var configs = CommentConfig.FindConfigBygroup(1);

            for (int i = 0; i < configs.Count; i++)
            {
                if (configs[i].type == 1)
                {
                    m_configs1.Add(configs[i]);
                }
                else
                {
                    m_configs2.Add(configs[i]);
                }
            }

            m_userProfile = GameEntry.Data.GetData<UserData>(); 
            m_levelProfile = GameEntry.Data.GetData<LevelData>();
            
            m_curLevelConfig = liveNeedParam.m_levelConfig;

            // OnClose unsubscribes exactly these four handlers.
            GameEntry.Event.Subscribe(CommonEventArgs<DalveTec.Level.ResultResponse>.EventId,OnSendResult);
            GameEntry.Event.Subscribe(CommonEventArgs<DalveTec.Dungeon.ResultResponse>.EventId, OnSendDungeonResult);
            GameEntry.Event.Subscribe(LiveScoreChangedEventArgs.EventID, OnScoreChangedCallBack);
            GameEntry.Event.Subscribe(CloseLiveEventArgs.EventID, OnLiveSceneClose);

            m_cardInfos = liveNeedParam.m_liveNeedCardInfo;
            // The starting score picks the starting tier, beginning the search at tier id 1.
            m_curScore = (int) m_userProfile.lastLevelScore;
            m_giftConfig = GetGiftConfig(m_curScore, 1);
            
            m_gift = m_giftConfig.gift;
            m_common = m_giftConfig.comment;
            m_config = CommonConfig.FindConfigByid(1);
            // For example, init_time 10 with 3 cards gives a 30-second session.
            m_timeBar = m_config.init_time * m_cardInfos.Count;
            
            // Card factor 1 is used here because no card has played yet.
            m_configTime = 60f / ((m_gift + m_common) * 1f * GetCardFactor(1));
            Debug.Log(m_configTime);
            //初始化发言框的间隔
            m_bulletScreenTime = m_configTime;
            m_imgBar.fillAmount = 0f;
            m_time = 0;
            // Zero does not trigger Refresh, so the interval just computed stays in place.
            CardIndex = 0;
            m_cardInfoTxt.text = string.Empty;
            m_giftbtnAddScoreTxt.text = string.Empty;
            m_giftItemAllScore = 0;
            m_imgVideo.SetActive(true);
            m_mask.SetActive(true);
            GameEntry.Event.Fire(LiveEventArgs.EventID, new LiveEventArgs());
            // Both coroutines run independently of Update's clock. Only m_play, set just after,
            // starts the bar and chat timing.
            StartCoroutine(PlayCardAnimation());
            StartCoroutine(PlayKissItem());
            m_play = true;
        }
              
        /// <summary>
        /// OnReset empties pools, chat rows, config lists and counters, so the next OnOpen starts
        /// from a clean state.
        /// </summary>
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(CloseLiveEventArgs.EventID, OnLiveSceneClose);
            
            GameEntry.Event.Unsubscribe(LiveScoreChangedEventArgs.EventID, OnScoreChangedCallBack);
            GameEntry.Event.Unsubscribe(CommonEventArgs<DalveTec.Level.ResultResponse>.EventId,OnSendResult);
            GameEntry.Event.Unsubscribe(CommonEventArgs<DalveTec.Dungeon.ResultResponse>.EventId, OnSendDungeonResult);
            OnReset();
        }

        /// <summary>
        /// Turns the config percentage into a multiplier: 150 becomes 1.5. Index 2 uses speed_b and
        /// 3 uses speed_c; 1 and every other value, 0 or 4 and above included, use speed_a.
        /// </summary>
        private float GetCardFactor(int i = 1)
        {
            float factor = m_config.speed_a / 100f * 1f;
            switch (i)
            {
                case 1:
                    factor = m_config.speed_a / 100f * 1f;
                    break;
                case 2:
                    factor = m_config.speed_b / 100f * 1f;
                    break;
                case 3:
                    factor = m_config.speed_c / 100f * 1f;
                    break;
            }
            return factor;
        }
         
        /// <summary>
        /// Maps a score ratio to stars: below 0.6 gives 0, 0.6 to below 0.8 gives 1, 0.8 to below 1
        /// gives 2, and 1 or more gives 3.
        /// </summary>
        private int GetStart(float score)
        {
            int result = 0;
            if (score >= 0f && score < 0.6f)
            {
                result = 0;
            }
            else if (score >= 0.6f && score < 0.8f)
            {
                result = 1;
            }
            else if (score >= 0.8f && score < 1f)
            {
                result = 2;
            }
            else
            {
                result = 3;
            }
            return result;
        }


        /// <summary>
        /// Computes stars from the final score and sends one result request; the answer arrives
        /// later as an event handled by OnSendResult or OnSendDungeonResult.
        /// </summary>
        private void OnEndBtnClickCallBack()
        {

            var cardData = GameEntry.Data.GetData<CardData>();
            
            // The ratio of final score to the level's viewer target. For example, 750 against 1000
            // gives 0.75, which is 1 star.
            star = GetStart(m_userProfile.lastLevelScore / m_curLevelConfig.viewer * 1f);
        // With no param, or a live type other than level or dungeon, nothing is sent and the
        // screen stays open.
        if (liveNeedParam != null)
        {
            if(liveNeedParam.m_curLiveType == UILiveType.level)
            {
                var request = new DalveTec.Level.ResultRequest()
                {
                    id = m_curLevelConfig.id,
                    finalViewer =(int)m_userProfile.lastLevelScore,
                    finalStar = star,
                    appendCards = cardData.m_selectCardIds
                    
                };
                Debug.Log($"结算关卡,id:{request.id},star:{star}");
                GameEntry.Net.Send(request);
            }

            else if (liveNeedParam.m_curLiveType == UILiveType.dungeon)
            {
                var request = new DalveTec.Dungeon.ResultRequest()
                {
                    id = m_curLevelConfig.id,
                    finalViewer =(int)m_userProfile.lastLevelScore,
                    finalStar = star,
                    appendCards = cardData.m_selectCardIds
                };
                Debug.Log($"结算关卡,id:{request.id},star:{star}");
                GameEntry.Net.Send(request);
            }
        }
        }

        /// <summary>
        /// Each card takes about 3.9 seconds: 0.2 + 0.4 + 1 + 0.3 + 1 + 0.5 + 0.5. Its score
        /// reaches the profile only after the counter and effect delays.
        /// </summary>
        IEnumerator PlayCardAnimation()
        {
            for (int i = 0; i < m_cardInfos.Count; i++)
            {
                var config = CardConfig.FindConfigByid(m_cardInfos[i].id); 
                var growupConfig =CardGrowUpConfig.FindConfigByid(m_cardInfos[i].level);
                // Star and stage factors both come from CardAttrConfig, looked up by the card's
                // star and its stage respectively.
                var starAttConfig = CardAttrConfig.FindConfigByid(m_cardInfos[i].star);
                var attConfig = CardAttrConfig.FindConfigByid(m_cardInfos[i].stage);
                
                m_animation_CardDesc.Play("UILive_CardDesc");
                yield return new WaitForSeconds(0.2f);
                m_cardInfoTxt.DOText(LanguageManager.GetLanguage(config.desc),0.3f);
                yield return new WaitForSeconds(0.4f);
                
                GameEntry.Event.Fire(LiveCardPlayArgs.EventID,new LiveCardPlayArgs(m_cardInfos[i]));
                // Incremented after the play event, so the first card sets index 1 (speed_a), the
                // second speed_b, the third speed_c, and later cards fall back to speed_a.
                CardIndex++;
                
                yield return new WaitForSeconds(1f);
                // Each stat is the base times growth, star, stage and level factors, rounded up.
                // For example, skill 10 × 1.12 gives 11.2, which becomes 12.
                var skill = Mathf.CeilToInt(
                    config.skill * growupConfig.factor * starAttConfig.star_factor * attConfig.stage_factor *
                    m_curLevelConfig.skill_factor * 1f );
                var humor = Mathf.CeilToInt(
                    config.humor * growupConfig.factor * starAttConfig.star_factor * attConfig.stage_factor *
                    m_curLevelConfig.humor_factor * 1f);
                var charm = Mathf.CeilToInt(
                    config.charm * growupConfig.factor * starAttConfig.star_factor * attConfig.stage_factor *
                    m_curLevelConfig.charm_factor * 1f);
                var creative = Mathf.CeilToInt(
                    config.creative * growupConfig.factor * starAttConfig.star_factor * attConfig.stage_factor *
                    m_curLevelConfig.creative_factor * 1f );
                var totalScore = humor + charm + creative + skill;
                m_addScore_Prefab.SetActive(true);
                m_addScore_Prefab.SetData(totalScore);
                m_cardInfoTxt.text = string.Empty;
                m_redCard.SetActive(false);
                
                yield return new WaitForSeconds(0.3f);
                
                GameEntry.Event.Fire(PlayVfxEventArgs.EventID, new PlayVfxEventArgs(m_addScore_Prefab.transform));
                
                yield return new WaitForSeconds(1f);
                
                m_userProfile.AddLevelScore(totalScore);
                yield return new WaitForSeconds(0.5f);
                
                GameEntry.Event.Fire(CardPlayEndEventArgs.EventID, new CardPlayEndEventArgs());
                
                yield return new WaitForSeconds(0.5f);
            }
        }

        IEnumerator PlayKissItem()
        {
            // One kiss every 2 seconds across the session; the count is truncated, so 31 seconds
            // gives 15 kisses.
            int count = (int) (m_timeBar / 2);
            while (count > 0)
            {
                
                CreateKissItem();
                count--;
                yield return new WaitForSeconds(2f);
            }
        }

        /// <summary>
        /// Acts only on errno 0; any other code leaves the screen open. Either branch closes this
        /// form, which runs OnClose.
        /// </summary>
        void OnSendResult(object sender, GameFramework.Event.GameEventArgs e)
        {
            var args = e as CommonEventArgs<DalveTec.Level.ResultResponse>;
           
            if (args.errno == 0)
            {
                if (star == 0)
                {
                    GameEntry.UI.OpenUIForm<UILiveFail>(UIGroup.Default);
                    
                    Close();
                    return;
                }

                GameEntry.UI.OpenUIForm<UIReward>(UIGroup.Default, false, new UILiveRewardData()
                {
                    resultResponse = args.data,
                    liveParam = liveNeedParam
                });
                Close();
                Debug.Log("打开结算界面");
            }
            
        }

        /// <summary>
        /// Same flow as OnSendResult, but the reward form is UILiveReward with UIDungeonRewardData.
        /// </summary>
        void OnSendDungeonResult(object sender, GameFramework.Event.GameEventArgs e)
        {
            var args = e as CommonEventArgs<DalveTec.Dungeon.ResultResponse>;
           
            if (args.errno == 0)
            {
                if (star == 0)
                {
                    GameEntry.UI.OpenUIForm<UILiveFail>(UIGroup.Default);
                    
                    Close();
                    return;
                }

                GameEntry.UI.OpenUIForm<UILiveReward>(UIGroup.Default, false, new UIDungeonRewardData()
                {
                    resultResponse = args.data,
                    liveParam = liveNeedParam
                });
                Close();
                Debug.Log("打开结算界面");
            }
            
        }

        /// <summary>
        /// Always records the new score. The tier search starts from the current tier id, so it can
        /// move up but never back down, and a new tier is applied only while the session is
        /// playing.
        /// </summary>
        void OnScoreChangedCallBack(object sender, GameFramework.Event.GameEventArgs e)
        {
            var args = e as LiveScoreChangedEventArgs;
            m_curScore = args.Score;
            var config = GetGiftConfig(m_curScore, m_giftConfig.id);
            if (config.id == m_giftConfig.id)
            {
                return;
            }
            if (m_play)
            {
                m_giftConfig = config;
                Refresh();
            }

        }
        void OnLiveSceneClose(object sender, GameFramework.Event.GameEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Refills both quotas from the tier and recomputes the interval. A new interval only takes
        /// effect after the chat row already scheduled in m_bulletScreenTime.
        /// </summary>
        void Refresh()
        {
            m_gift = m_giftConfig.gift;
            m_common = m_giftConfig.comment;
            
            m_configTime = 60f / ((m_gift + m_common) * 1f * GetCardFactor(m_cardIndex));
        }

        /// <summary>
        /// Tiers are consecutive ids with rising viewer thresholds. The result is the first tier
        /// from id onward whose threshold is above score. For example, with thresholds 100, 300 and
        /// 600, a score of 350 starting at id 1 returns tier 3.
        /// </summary>
        GiftConfig.Record GetGiftConfig(int score, int id)
        {
            var record = GiftConfig.FindConfigByid(id);
            if (id == 1 && score <  record.viewer)
            {
                return record;
            }
            if(score < record.viewer)
            {
                return record;
            }

            // The += also changes id, so the recursive call below continues from the next tier.
            var record2 = GiftConfig.FindConfigByid(id += 1);
            if (score >= record.viewer && score < record2.viewer)
            {
                return record2;
            }
            
            return GetGiftConfig(score, id);
        }

        void Update()
        {
            if (m_play)
            {
                m_time += Time.deltaTime;
                m_imgBar.fillAmount =m_time / m_timeBar;
                // For example, with bar width 400 and rect x -200, halfway through the session the
                // dot sits at x 0, the bar centre.
                m_dot.transform.RectTransform().anchoredPosition = new Vector2( m_imgBar.rectTransform.rect.x+m_time / m_timeBar * m_barWidth, m_dot.rectTransform.anchoredPosition.y);
                // At most one chat row per frame. The threshold moves one interval forward even
                // when CreateItem returns without creating a row.
                if (m_time > m_bulletScreenTime)
                {
                    m_bulletScreenTime += m_configTime;
                    CreateItem();

                }

                // m_play turns false here, so this block and PlayEnd run only once per session.
                if (m_time > m_timeBar)
                {
                    m_play = false;
                    m_imgBar.fillAmount = 1;
                    m_time = 0f;
                    
                    PlayEnd();
                }
            }
        }

        public bool LiveEnd()
        {
            return !m_play;
        }

        /// <summary>
        /// GetComponentsInChildren skips inactive objects by default, so only visible items are
        /// found; each is hidden and returned to its pool.
        /// </summary>
        void PlayEnd()
        {
            var giftItems = m_transformGiftKiss.GetComponentsInChildren<GiftItem>();
            for (int i = 0; i < giftItems.Length; i++)
            {
                if (giftItems[i].isActiveAndEnabled)
                {
                    giftItems[i].SetActive(false);
                    m_giftItems.Enqueue(giftItems[i]);
                }
            }
            var kissItems = m_transformGiftKiss.GetComponentsInChildren<KissAnimationItem>();
            for (int i = 0; i < kissItems.Length; i++)
            {
                if (kissItems[i].isActiveAndEnabled)
                {
                    kissItems[i].SetActive(false);
                    m_kissItems.Enqueue(kissItems[i]);
                }
            }
            // FireNow dispatches during this call, before the texts below change.
            GameEntry.Event.FireNow(LiveCardPlayEndEventArgs.EventID, new LiveCardPlayEndEventArgs());
            m_cardInfoTxt.text = string.Empty;
            m_imgVideo.SetActive(false);
            m_mask.SetActive(true);
            m_playEndTxt.SetActive(true);
            m_playEndTxt.PlayAnimation();
            StartCoroutine(WaitTime(1.0f));
            Debug.Log("返回按钮点击时使用事件去通知界面");
        }
        /// <summary>
        /// The end button appears 1 second after the session ends, or 2.5 seconds if there is a
        /// gift bonus. The bonus is added before the click computes stars.
        /// </summary>
        IEnumerator WaitTime(float time)
        {
            if (m_giftItemAllScore > 0)
            {
                GameEntry.Event.Fire(PlayVfxEventArgs.EventID, new PlayVfxEventArgs(m_giftbtnAddScoreTxt.transform));
                yield return new WaitForSeconds(1.5f);

                m_giftbtnAddScoreTxt.text = string.Empty;

                m_userProfile.AddLevelScore(m_giftItemAllScore);
            }
            yield return new WaitForSeconds(time);
            m_endBtn.SetActive(true);
        }

        /// <summary>
        /// If both quotas are zero, nothing is shown.
        /// </summary>
        void CreateItem()
        {
            if (m_gift == 0 && m_common == 0)
            {
                return;
            }
            var config = GetRecord();
            if (config == null)
            {
                return;
            }

            BulletScreenItem item = null;
            // A reused row keeps its place in the grid hierarchy, so only its order and content
            // change.
            if (m_bulletScreenItemOlds.Count > 0)
            {
                item = m_bulletScreenItemOlds.Dequeue();
                item.transform.SetAsFirstSibling();
                item.SetData(config);
                 m_bulletScreenItems.Enqueue(item);
            }
            else
            {
                // The new row is reparented, then given unit scale and zero local position so
                // layout starts from a known state.
                item = Instantiate(m_bulletScreenItem_Prefabs);
                item.SetActive(true);
                item.transform.SetParent(m_gridLayoutGroup.transform);
                item.transform.SetAsFirstSibling();
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;
                item.SetData(config);
                m_bulletScreenItems.Enqueue(item);
                if (m_bulletScreenItems.Count > 5)
                {
                    var temp =  m_bulletScreenItems.Dequeue();
                    m_bulletScreenItemOlds.Enqueue(temp);
                }
            }


            // Gift rows send effect 2 from the row's icon to the heart position. On arrival, if
            // the session is still playing, the row's icon hides and a clickable gift spawns.
            if (config.type == 2)
            {
                PlayVfx(2, item.m_icon.transform, 0).MoveTo(m_createHeartPos.position, 8, () =>
                {
                    if (m_play == false)
                    {
                        return;
                    }
                    item.HideIcon();
                    CreateGiftItem(config);
                });
            }
        }

        void CreateGiftItem(CommentConfig.Record config)
        {
            if (m_play == false)
            {
                return;
            }

            // Pooled items keep the click and move handlers attached when they were first
            // instantiated, so each handler is added once per instance.
            if (m_giftItems.Count > 0)
            {
                var item = m_giftItems.Dequeue();
                item.transform.position = m_createHeartPos.position;
                item.SetActive(true);
                item.SetData(config);
            }
            else
            {
                var item = Instantiate(m_giftItem_Prtfab);
                item.SetActive(true);
                item.transform.SetParent(m_transformGiftKiss);
                item.transform.localScale = Vector3.one;
                item.transform.position = m_createHeartPos.position;
                item.OnClickCallBack += OnGiftItemClickCallBack;
                item.OnMoveCallBack += OnGiftItemMoveCallBack;
                
                item.SetData(config);
            }
        }
        void OnGiftItemClickCallBack(GiftItem item)
        {
            // Bonus = add_viewer percent of the level's viewer target, rounded up. For example, 5
            // with viewer 1000 gives 50.
            int addScore = Mathf.CeilToInt(( m_giftConfig.add_viewer/100f) * m_curLevelConfig.viewer * 1f);
            if(m_addScore!=null)
            {
                StopCoroutine(m_addScore);
                m_addScore = null;
            }
            // The coroutine receives the total before this click, so the text counts up from the
            // old total to the new one.
            m_addScore = StartCoroutine(PlayAddGiftScore(m_giftItemAllScore, addScore));
            m_giftItemAllScore += addScore;
            item.SetActive(false);
            UIVfxPlayer.Play(4,this as UGuiForm, item.transform.position,0);
            m_giftItems.Enqueue(item);
        }

        /// <summary>
        /// The local m_time is the 1-second duration and hides the field of the same name. The
        /// final line sets the exact value, because the last frame can overshoot past 1.
        /// </summary>
        IEnumerator PlayAddGiftScore(float curScore, float addScore)
        {
            float time = 0;
            float m_time = 1;
            float score = curScore;
            while(time < m_time)
            {
                time += Time.deltaTime;
                score = curScore + (time / m_time) * addScore;
                m_giftbtnAddScoreTxt.text = "+" + (int)score;

                yield return null;
            }

            m_giftbtnAddScoreTxt.text = "+" + (int)(curScore + addScore);
        }

        /// <summary>
        /// Reached when a gift drifts its full time without a click. It is pooled and no bonus is
        /// added.
        /// </summary>
        void OnGiftItemMoveCallBack(GiftItem item)
        {
            item.SetActive(false);
            m_giftItems.Enqueue(item);
        }
        void CreateKissItem()
        {
            if (m_play == false)
            {
                return;
            }
            if (m_kissItems.Count > 0)
            {
                var item = m_kissItems.Dequeue();
                item.SetActive(true);
                item.transform.position = m_createHeartPos.position;
                item.PlayAnimation();
            }
            else
            {
                var item = Instantiate(m_imgkissItem_Prefab);
                item.SetActive(true);
                item.transform.SetParent(m_transformGiftKiss);
                item.transform.localScale = Vector3.one;
                item.transform.position = m_createHeartPos.position;
                item.OnMoveEndCallBack += OnKissMoveCallBack;
                item.PlayAnimation();
            }

        }
        void OnKissMoveCallBack(KissAnimationItem item)
        {
            item.SetActive(false);
            m_kissItems.Enqueue(item);
        }

        /// <summary>
        /// value is drawn from 0 to gift + comment − 1, and 0 through gift take the gift side. For
        /// example, with gift 4 and comment 8, values 0–4 of 0–11 pick a gift row. When one side's
        /// quota is used up, the other list is drawn from instead.
        /// </summary>
        CommentConfig.Record GetRecord()
        {
            CommentConfig.Record record = null;
            var value = UnityEngine.Random.Range(0, m_giftConfig.gift + m_giftConfig.comment);
            // Happens once, when as many records have been drawn as there are cards, and forces
            // the gift side for that draw.
            if (m_allCommentCount == m_cardInfos.Count)
            {
                value = m_giftConfig.gift;
            }
            if (value <= m_giftConfig.gift)
            {
                if (m_gift > 0)
                {

                    record = m_configs2[UnityEngine.Random.Range(0, m_configs2.Count)];
                    m_gift--;
                }
                else
                {
                    record = m_configs1[UnityEngine.Random.Range(0, m_configs1.Count)];
                    m_common--;
                }
            }
            else
            {
                if (m_common > 0)
                {
                    record = m_configs1[UnityEngine.Random.Range(0, m_configs1.Count)];
                    m_common--;
                }
                else
                {
                    record = m_configs2[UnityEngine.Random.Range(0, m_configs2.Count)];
                    m_gift--;
                }
            }

            m_allCommentCount++;
            return record;
        }
        void OnReset()
        {
            while (m_kissItems.Count > 0)
            {
                Destroy(m_kissItems.Dequeue().gameObject);
            }
            m_kissItems.Clear();
            
            while (m_giftItems.Count > 0)
            {
                Destroy(m_giftItems.Dequeue().gameObject);
            }
            m_giftItems.Clear();
            // Destroy takes effect at the end of the frame, so childCount and indices stay fixed
            // during this loop; the last child is left in place.
            for (int i = 0; i < m_gridLayoutGroup.transform.childCount - 1; i++)
            {
                Destroy(m_gridLayoutGroup.transform.GetChild(i).gameObject);
            }
            m_bulletScreenItems.Clear();
            m_bulletScreenItemOlds.Clear();
            m_endBtn.SetActive(false);
            
            m_configs1.Clear();
            m_configs2.Clear();
            
            m_levelProfile = null;
            m_userProfile = null;
            m_config = null;
            m_giftConfig = null;
            m_cardInfos.Clear();
            m_mask.SetActive(false);
            m_play = false;
            // Stops the gift counter so it cannot write to the text after the screen closes.
            if(m_addScore != null)
            {
                StopCoroutine(m_addScore);
            }
            m_addScore = null;
            m_playEndTxt.SetActive(false);
            m_allCommentCount = 0;
        }

        /// <summary>
        /// Counts a card's score up from 0 over 0.3 seconds, shows the final value, then hides one
        /// second later. For example, a score of 40 shows +20 at 0.15 seconds.
        /// </summary>
        public class AddScore : MonoBehaviour
        {
            [UIChild("txt_number")]
            public Text m_numTxt;
            public int m_score;
            bool m_isPlay;
            const float ADD_SCORE_Time = 0.3f;
            private float m_time;
            void Awake()
            {
                this.BindUIChildren();
            }
            internal void SetData(float score)
            {
                this.m_score = ((int)score);
                m_numTxt.text = "score";
                m_isPlay = true;
            }
            private void Update()
            {
                if (m_isPlay)
                {
                    m_time += Time.deltaTime;
                    float num = m_time / ADD_SCORE_Time * this.m_score * 1f;
                    m_numTxt.text = "+" + (int)num;
                    if (m_time > ADD_SCORE_Time)
                    {
                        m_isPlay = false;
                        // Resetting the timer lets the next SetData count up from zero again.
                        m_time = 0f;
                        m_numTxt.text = "+" + m_score;
                        StartCoroutine(WaitTime());
                    }
                }
            }

            IEnumerator WaitTime()
            {
                yield return new WaitForSeconds(1.0f);
                OnReset();
            }
            internal void OnReset()
            {
                this.SetActive(false);
            }
        }
        /// <summary>
        /// A chat row. SetData toggles every part for type 1 speech or type 2 gift rows, so a
        /// reused row never keeps stale parts from its previous record.
        /// </summary>
        public class BulletScreenItem : MonoBehaviour
        {
            [UIChild("img_livebox")]  public Image m_imageBg;
            [UIChild("img_gift")] public Image m_icon;
            [UIChild("img_head")] public Image m_playerIcon;
            [UIChild("txt_name")] public Text m_name;
            [UIChild("txt_sponsor")] public Text m_gift;
            [UIChild("txt_speak")] public Text m_speak;

            void Awake()
            {
                this.BindUIChildren();
            }
            internal void SetData(CommentConfig.Record config)
            {
                m_name.text = LanguageManager.GetLanguage(config.name);
                m_imageBg.SetActive(config.type == 2);
                m_gift.SetActive(config.type == 2);
                m_speak.SetActive(config.type == 1);
                m_icon.SetActive(config.type == 2);
                m_playerIcon.ChangeSprite(config.head);
                
                if (config.type == 2)
                {
                    Debug.Log(config.icon);
                    m_icon.ChangeSprite(config.icon);

                    m_gift.text = LanguageManager.GetLanguage(config.content);
                }
                else
                {
                    m_speak.text = LanguageManager.GetLanguage(config.content);
                }
            }

            internal void HideIcon()
            {
                this.m_icon.SetActive(false);
            }
        }
        /// <summary>
        /// Rises one unit per second in its own space for 4 seconds while alpha falls linearly from
        /// 1 to 0, for example 0.5 at 2 seconds, then reports once through OnMoveEndCallBack.
        /// </summary>
        public class KissAnimationItem : MonoBehaviour
        {
            public System.Action<KissAnimationItem> OnMoveEndCallBack;
            [UIChild("this", typeof(CanvasGroup))]
            public CanvasGroup m_canvasGroup;
            bool m_isMove;
            private float m_moveTime;
            private float m_time;
            [UIChild("this")]
            public RectTransform rectTransform;
            void Awake()
            {
                this.BindUIChildren();
               
            }
            internal void PlayAnimation()
            {
                m_isMove = true;
                m_time = 0f;
                m_moveTime = 4f;
                m_canvasGroup.alpha = 0f;
            }
            internal void Update()
            {
                if (m_isMove)
                {
                    m_time += Time.deltaTime;
                    this.transform.Translate(Vector3.up * Time.deltaTime);
                    m_canvasGroup.alpha = 1.0f - (m_time / m_moveTime);
                    if (m_time >= m_moveTime)
                    {
                        m_isMove = false;
                        m_canvasGroup.alpha = 0;
                        if (OnMoveEndCallBack != null)
                        {
                            OnMoveEndCallBack(this);
                        }
                    }
                }
            }
        }
        public class LivePlayEnd : MonoBehaviour
        {
            [UIChild("this")]
            public Animation m_animation;
            void Awake()
            {
                this.BindUIChildren();
            }
            internal void PlayAnimation()
            {
                m_animation.Play("UILive_PlayEnd");
            }
        }
        /// <summary>
        /// A clickable gift that rises for 3.6 seconds. A click stops it and raises
        /// OnClickCallBack; otherwise OnMoveCallBack fires when the time runs out. SetData restarts
        /// the movement for pooled reuse.
        /// </summary>
        public class GiftItem : MonoBehaviour
        {
            [UIChild("img_reddot")] public Image m_imaBgBtn;
            [UIChild("img_gift")]   public Image m_icon;
            bool m_isMove;
            private float m_moveTime;
            private float m_time;
            public CommentConfig.Record m_config;

            public System.Action<GiftItem> OnClickCallBack;
            public System.Action<GiftItem> OnMoveCallBack;

            void Awake()
            {
                this.BindUIChildren();
                // Bound once in Awake, so a pooled gift keeps the same listener.
                m_imaBgBtn.AddClickListener(OnBgClickCallBack);
            }

            void OnBgClickCallBack()
            {
                // Stops movement first, so a clicked gift never also raises OnMoveCallBack.
                m_isMove = false;

                if (OnClickCallBack == null)
                {
                    return;
                }
                OnClickCallBack(this);
            }

            private void Update()
            {
                if (m_isMove)
                {
                    m_time += Time.deltaTime;
                    this.transform.Translate(Vector3.up * Time.deltaTime);
                    if (m_time >= m_moveTime)
                    {
                        m_isMove = false;
                        if (OnMoveCallBack != null)
                        {
                            OnMoveCallBack(this);
                        }
                    }
                }
            }
            internal void SetData(CommentConfig.Record config)
            {
                m_config = config;
                m_icon.ChangeSprite(m_config.icon);
                m_moveTime = 3.6f;
                m_time = 0f;
                m_isMove = true;
            }
        }

    }
}
