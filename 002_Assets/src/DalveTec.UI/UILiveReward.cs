/*
 * Shows the result screen after a live level, using the result response and the card data as it
 * was before the exp change. OnOpen fills the shared list fields, then starts three coroutines
 * that each wait 0.4 s: one builds three card slots and animates exp bars, one lists item and card
 * rewards using pooled objects, and one runs a short score count-up and then shows the done and
 * again buttons. OnClose hands back or destroys every spawned object and empties the lists, and
 * for story levels it either opens a plot dialog or fires a level-finish event. Done fires a
 * close-live event, and Again checks the remaining challenges before reopening the live forms.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GarviRio;
using DalveTec.Events;
using static UnityEngine.UI.UIListener;
using DalveTec.Data;
using Config;
using DalveTec.UI.Public;
using DalveTec.UI.Common.Public;
using ConfigCard;
using DG.Tweening;
using GameFramework;
using UnityGameFramework.Runtime;
using DalveTec.CustomData;
using DalveTec.Language;
using DalveTec.Utilities;
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine.Events;

namespace DalveTec.UI
{
    /// <summary>
    /// The framework calls OnInit once per form instance, then OnOpen and OnClose each time the
    /// form is shown or hidden.
    /// </summary>
    public class UILiveReward : UGuiForm
    {
        /// <summary>
        /// Each field with UIChildAttribute is bound to the child object named in the attribute.
        /// </summary>
        [UIChildAttribute("img_white")]
        public Image m_imgMask;
        [UIChildAttribute("this")]
        public Animation m_animation;
        [UIChildAttribute("group5")]
        public Animation m_txtAnimation;

        [UIChildAttribute("btn_done", false)] public Button m_done;
        [UIChildAttribute("btn_again", false)] public Button m_again;

        [UIChildAttribute("grid_spoils")] public GridLayoutGroup m_gridLayoutGroup;
        [UIChildAttribute("grid_headbig")] public GridLayoutGroup m_gridLayoutGroup1;
        /// <summary>
        /// Template for reward slots; copies come from GOPool and are handed back to it, never
        /// destroyed.
        /// </summary>
        [UIChildAttribute("spoils1", 0, false, typeof(RewardItem))]
        public RewardItem m_rewardItem_Prefab;
        /// <summary>
        /// Template for card slots; copies are made with Instantiate and destroyed in OnReset.
        /// </summary>
        [UIChildAttribute("headbig", 0, false, typeof(CradItem))]
        public CradItem m_cardItem_Prefab;

        /// <summary>
        /// Target of the score count-up, copied from UserData.lastLevelScore in OnOpen.
        /// </summary>
        int m_allScore;
        private float m_time;
        private float m_score;
        int m_star;
        /// <summary>
        /// Set in OnOpen and read by OnClose and OnAgainCallBack, so both expect OnOpen to have run
        /// first.
        /// </summary>
        UILiveParam liveNeedParam;
        List<RewardItem> m_rewardItems = new List<RewardItem>();
        List<CradItem> m_cradItems = new List<CradItem>();

        /// <summary>
        /// Length in seconds of the score count-up.
        /// </summary>
        private float m_playTime = 0.2f;
        List<CardInfo> m_cardInfos = new List<CardInfo>();
        List<RewardInfo> m_rewardInfos = new List<RewardInfo>();
        List<CardExpInfo> m_cardExpInfo = new List<CardExpInfo>();

        float addExpTime = 1;

        /// <summary>
        /// The button listeners are added here rather than in OnOpen, so each handler is registered
        /// once however often the form opens.
        /// </summary>
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_done.AddClickListener(OnDoneCallBack);
            m_again.AddClickListener(OnAgainCallBack);

            // The mask image takes pointer events, so clicks do not reach UI behind this form.
            m_imgMask.raycastTarget = true;
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be a UIDungeonRewardData, or the cast throws.
            UIDungeonRewardData resultData = (UIDungeonRewardData)userData;
            var resultResponse = resultData.resultResponse;
            // liveParam is stored before the null check, so OnClose and Again still have the level
            // data when there is no response.
            liveNeedParam = resultData.liveParam;
            // With no response the lists are not refilled and no coroutine starts, so the count-up
            // that shows the buttons never runs.
            if (resultResponse == null) {
                return;
            }

            var userData1 = GameEntry.Data.GetData<UserData>();
            var cardData = GameEntry.Data.GetData<CardData>();

            m_rewardInfos = resultResponse.finalReward;
            // These are card values from before the change, so the bars can animate from the old
            // exp towards afterExp.
            m_cardInfos = cardData.GetExpChangedBeforeCardInfo();
            m_cardExpInfo = resultResponse.cardExpAddition;
            m_star = resultResponse.request.finalStar;
            m_allScore = (int) userData1.lastLevelScore;
            m_time = 0;
            m_animation.Play("UILiveReward_Open");
            m_txtAnimation.Play("UILiveReward_OpenMoveUp");
            // The three coroutines run side by side, and their shared 0.4 s delay lines them up
            // with the open animation.
            StartCoroutine(CreateCardItems());
            StartCoroutine(CreateRewardItems());

            StartCoroutine(PlayAddScoreAnimation());
        }

        /// <summary>
        /// Adds up the counts of Exp-type rewards and returns 0 for a null list; for example Exp
        /// 30, Item 5 and Exp 20 give 50.
        /// </summary>
        private int GetAddPlayerExp()
        {
            int result = 0;
            if (m_rewardInfos != null)
            {
                for (int i = 0; i < m_rewardInfos.Count; i++)
                {
                    var rewardInfo = m_rewardInfos[i];
                    var rewardType = rewardInfo.type;
                    switch (rewardType)
                    {
                        case (int)RewardType.Exp:
                            result += rewardInfo.count;
                            break;
                    }
                }
            }
            return result;
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            var cardData = GameEntry.Data.GetData<CardData>();
            // Clears the card selection held in CardData when the screen closes.
            cardData.ClearSelectCards();
            // Objects are handed back and the lists cleared before the follow-up UI opens.
            OnReset();
            m_done.SetActive(false);
            m_again.SetActive(false);

            LevelConfig.Record levelCfg = liveNeedParam.m_levelConfig;
            LevelInfo levelInfo = liveNeedParam.m_levelInfo;

            // Only story levels go on from here: UIPlot opens when a finish dialog is set and
            // GameData allows it, otherwise LevelFinish fires. Other level types do neither.
            if (levelCfg.type == (int) LevelType.Story)
            {
                if (levelCfg.finish_dialog != (int) DialogState.None && GameEntry.CustomData.GetCustomData<GameData>().CanPlayLiveStory(levelCfg.finish_dialog))
                {
                    GameEntry.UI.OpenUIForm<UIPlot>(new UIPlot.StoryData() { id = levelCfg.finish_dialog });
                }else
                {
                    GameEntry.Event.Fire(LevelFinishEventArgs.EventID, new LevelFinishEventArgs(levelCfg.id));
                }
            }
        }

        /// <summary>
        /// Waits 0.6 s, then calls the parameterless overload count times, 0.2 s apart; a count of
        /// zero or less makes no calls.
        /// </summary>
        IEnumerator CreateKissItem(int count)
        {
            yield return new WaitForSeconds(0.4f);
            yield return new WaitForSeconds(0.2f);
            while (count > 0)
            {
                count--;
               CreateKissItem();
               yield return new WaitForSeconds(0.2f);
            }
        }

        IEnumerator CreateCardItems()
        {
            yield return new WaitForSeconds(0.4f);
            // Three empty slots are made at once with their heads hidden, then filled in card
            // order.
            for (int i = 0; i < 3; i++)
            {
                CreateCradItem();
            }

            for (int i = 0; i < m_cardInfos.Count; i++)
            {
                // Slot i gets card i and the exp entry with the same id, one card every 0.3 s.
                m_cradItems[i].SetData(m_cardInfos[i],GetCardExpInfoById(m_cardInfos[i].id));
                yield return new WaitForSeconds(0.3f);
            }
        }

        /// <summary>
        /// Linear search by id that returns null on no match, in which case the slot skips its exp
        /// animation.
        /// </summary>
        private CardExpInfo GetCardExpInfoById(int id)
        {
            for (int i = 0; i < m_cardExpInfo.Count; i++)
            {
                if (id == m_cardExpInfo[i].id)
                {
                    return m_cardExpInfo[i];
                }
            }
            return null;
        }

        IEnumerator CreateRewardItems()
        {
            yield return new WaitForSeconds(0.4f);
            for (int i = 0; i < m_rewardInfos.Count; i++)
            {
                // Only Item and Card rewards get a slot; other types such as Exp are skipped with
                // no delay.
                if (m_rewardInfos[i].type == (int)RewardType.Item|| m_rewardInfos[i].type == (int)RewardType.Card)
                {
                    CreateRewardItem(m_rewardInfos[i]);
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }
        
        /// <summary>
        /// After the delay, m_score = (m_time / 0.2) * m_allScore each frame; for example, with a
        /// score of 1000, 0.1 s in gives 500.
        /// </summary>
        IEnumerator PlayAddScoreAnimation()
        {
            yield return new WaitForSeconds(0.4f);
            while (m_time < m_playTime)
            {
                m_time += Time.deltaTime;
                m_score = (m_time / m_playTime) * m_allScore;
                yield return null;
            }
            
            // The buttons appear only after the count-up ends, about 0.6 s after opening.
            m_done.SetActive(true);
            m_again.SetActive(true);
        }

        void CreateKissItem()
        {
        }

        void CreateRewardItem(RewardInfo item)
        {
            // Taken from the pool and added to m_rewardItems, so OnReset can hand it back.
            RewardItem rewardItem = GameEntry.GOPool.GetGameObjectByPrefab<RewardItem>(m_rewardItem_Prefab);
            rewardItem.SetActive(true);
            rewardItem.transform.SetParent(m_gridLayoutGroup.transform);
            // Scale and position are reset after reparenting so the grid lays the item out at its
            // normal size.
            rewardItem.transform.localScale = Vector3.one;
            rewardItem.transform.localPosition = Vector3.zero;
            rewardItem.SetData(item);
            m_rewardItems.Add(rewardItem);
        }

        void CreateCradItem()
        {
            // Card slots are instantiated, not pooled; SetData() with no arguments hides the head
            // until real data arrives.
            CradItem cardItem = GameObject.Instantiate<CradItem>(m_cardItem_Prefab);
            cardItem.SetActive(true);
            cardItem.transform.SetParent(m_gridLayoutGroup1.transform);
            cardItem.transform.localScale = Vector3.one;
            cardItem.transform.localPosition = Vector3.zero;
            cardItem.SetData();
            m_cradItems.Add(cardItem);
        }

        void OnDoneCallBack()
        {
            // Closes first, so OnClose handles any story follow-up before the close-live event
            // fires.
            Close();
            GameEntry.Event.Fire(CloseLiveEventArgs.EventID, new CloseLiveEventArgs());
        }

        void OnAgainCallBack()
        {
            // Closes first, so this form's objects are released before the live forms reopen.
            Close();
            DungeonData dungeonData = GameEntry.Data.GetData<DungeonData>();
            // The LevelInfo is read fresh from DungeonData, because the stored one may have stale
            // challenge counts.
            LevelInfo levelInfo = dungeonData.GetDungeonLevel(liveNeedParam.m_levelConfig.id);
            // Levels with rush above zero are blocked when no challenges are left; for example
            // rush 3 with challengeTimeLeft 0 shows the notice and ends the live, while rush 0 is
            // never blocked.
            if (liveNeedParam.m_levelConfig.rush > 0 &&  levelInfo.challengeTimeLeft == 0)
            {
                GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip,"dungeon_live_insufficient".GetLanguage());
                GameEntry.Event.Fire(CloseLiveEventArgs.EventID, new CloseLiveEventArgs());
                return;
            }

            // A new dungeon parameter is built from the stored configs, with the dungeon's role
            // passed as param.
            UILiveParam param = new UILiveParam()
            {
                m_curLiveType = UILiveType.dungeon,
                m_dungeonConfig = liveNeedParam.m_dungeonConfig,
                m_levelConfig = liveNeedParam.m_levelConfig,
                m_levelInfo = levelInfo,
                param = liveNeedParam.m_dungeonConfig.role,
            };
            GameEntry.Event.Fire(AgainLiveEventArgs.EventID, new AgainLiveEventArgs() { m_liveParam = param });
            GameEntry.UI.OpenUIForm<UIShadow>();
            GameEntry.UI.OpenUIForm<UILiveScene>(UIGroup.Default, false, param);
            GameEntry.UI.OpenUIForm<UILiveSelect>(UIGroup.Default, false, param);
            GameEntry.UI.OpenUIForm<UILiveLike>(UIGroup.Default, false, param);
            // The like form is refocused last so it ends up above the scene and select forms
            // opened just before it.
            GameEntry.UI.RefocusUIForm<UILiveLike>();
        }

        void OnReset()
        {
            // Each reward item first hands back its inner icon, then is itself returned to the
            // pool.
            for (int i = 0; i < m_rewardItems.Count; i++)
            {
                m_rewardItems[i].OnClose();
                GameEntry.GOPool.ReleaseObject(m_rewardItems[i].gameObject);
            }

            m_rewardItems.Clear();

            // Each card slot destroys its stars before the slot itself is destroyed.
            for (int i = 0; i < m_cradItems.Count; i++)
            {
                m_cradItems[i].OnReset();
                Destroy(m_cradItems[i].gameObject);
            }

            m_cradItems.Clear();

            m_cardInfos.Clear();
            // The field holds the response's own list, so Clear empties that list as well.
            m_rewardInfos.Clear();
            
            m_cardExpInfo.Clear();
            m_time = 0;
            m_score = 0;
        }

        /// <summary>
        /// One reward slot, showing its reward through a shared UIPublicIconItem instead of its own
        /// icon and number.
        /// </summary>
        public class RewardItem : MonoBehaviour
        {
            [UIChildAttribute("this")]
            Animation m_animation;
            [UIChildAttribute("img_spoilsicon")]
            Image m_imgIcon;
            [UIChildAttribute("img_box")]
            Image m_imgBg;
            [UIChildAttribute("txt_spoilsnumber")]
            Text m_txtNumber;
            UIPublicIconItem m_publicItemIcon;
            private void Awake()
            {
                this.BindUIChildren();
            }

            /// <summary>
            /// The first call loads the icon prefab from the pool asynchronously and sets the data
            /// in the callback; later calls reuse the icon at once.
            /// </summary>
            internal void SetData(RewardInfo rewardConfig)
            {
                m_txtNumber.enabled = false;
                m_imgIcon.enabled = false;
                Action<GameObject> setData = (go) => { 
                    if (m_publicItemIcon == null)
                    {
                        m_publicItemIcon = go.GetOrAddComponent<UIPublicIconItem>();
                        m_publicItemIcon.transform.SetParent(this.transform);
                        m_publicItemIcon.transform.localPosition = Vector3.zero;
                        m_publicItemIcon.transform.localScale = Vector3.one;
                    }
                    m_publicItemIcon.SetActive(true);
                    this.gameObject.SetActive(true);
                    DBObject dbObject = null;
                    RoleCardIconType roleCardIconType = RoleCardIconType.CardFragmentItemCount;
                    if(rewardConfig!=null)
                    {
                        // Card rewards carry the card id in count and show a level 1, one-star
                        // card; Item rewards show a material, or a fragment count for
                        // fragment-type items.
                        if(rewardConfig.type == (int)RewardType.Card)
                        {
                            roleCardIconType = RoleCardIconType.Card;
                            dbObject = new CardInfo() { id = rewardConfig.count ,level = 1,exp=0,stage=1,star=1};
                        }else if (rewardConfig.type == (int)RewardType.Item)
                        {
                            roleCardIconType = RoleCardIconType.Material;
                            // Item rewards look up their config by id, and the code expects one to
                            // be found.
                            ItemConfig.Record item = ItemConfig.FindConfigByid(rewardConfig.id);
                            if (item.type == ItemConfig_Type.fragment)
                            {
                                roleCardIconType = RoleCardIconType.CardFragmentItemCount;
                            }
                            dbObject = new ItemInfo() { id = rewardConfig.id, count = rewardConfig.count };
                        }
                    }
                    m_publicItemIcon.SetDate(dbObject,roleCardIconType,false);
                    // The icon is scaled to fit the slot's box image.
                    m_publicItemIcon.SetScale(m_imgBg.rectTransform.rect.size);
                    m_animation.Play("UILiveReward_Kiss");
                } ;
                if (m_publicItemIcon == null)
                {
                    GameEntry.GOPool.GetGameObjectFromAsset("Assets/Prefabs/UI/UIPublicIconItem.prefab", (go) => { setData(go); });
                }
                else
                {
                    setData(m_publicItemIcon.gameObject);
                }
            }

            /// <summary>
            /// Hands the icon back to the pool and drops the reference, so the next SetData loads a
            /// fresh one.
            /// </summary>
            public void OnClose()
            {
                if (m_publicItemIcon != null)
                {
                  GameEntry.GOPool.ReleaseObject(m_publicItemIcon.gameObject);
                }
                m_publicItemIcon = null;
            }
        }

        /// <summary>
        /// One card slot: rarity frame, level, star row and exp bar.
        /// </summary>
        public class CradItem : MonoBehaviour
        {
            [UIChildAttribute("this")]
            public Animation m_animation;
            [UIChildAttribute("img_headwhite")]
            public Image m_img;
            [UIChildAttribute("img_purple")]
            public Image m_imgPurple;
            [UIChildAttribute("img_orange")]
            public Image m_imgOrange;
            [UIChildAttribute("img_blue")]
            public Image m_imgBlue;
            [UIChildAttribute("img_green")]
            public Image m_imgGreen;
            [UIChildAttribute("headbig2")]
            public Transform m_allhead;
            [UIChildAttribute("txt_cardgradebig")]
            public Text m_lv;
            [UIChildAttribute("grid_starbig")]
            public GridLayoutGroup m_gridLayoutGroup;
            [UIChildAttribute("txt_levelup")]
            public Text m_exp;
            [UIChildAttribute("img_pinkbar")]
            public Image m_imgBar;
            [UIChildAttribute("starbig", 0, false, typeof(StarItem))]
            public StarItem m_starItemPrefab;
            private Config.CardConfig.Record m_config;

            List<StarItem> m_stars = new List<StarItem>();

            /// <summary>
            /// Seconds the bar takes to fill each level segment; each level gained restarts it.
            /// </summary>
            float m_addExpTime = 1;
      
            private void Awake()
            {
                this.BindUIChildren();
            }

            internal void SetData(CardInfo cardInfo,CardExpInfo cardExpInfo)
            {
                m_allhead.SetActive(true);
                CardConfig.Record cardConfig = CardConfig.FindConfigByid(cardInfo.id);
                m_config = cardConfig;
                m_img.ChangeSprite(cardConfig.bg.bg1);
                // Exactly one rarity frame shows for SSR, SR, R or N; any other rarity shows none.
                m_imgOrange.SetActive(m_config.rare == (int)CardConfig_Rare.SSR);
                m_imgPurple.SetActive(m_config.rare == (int)CardConfig_Rare.SR);
                m_imgBlue.SetActive(m_config.rare == (int)CardConfig_Rare.R);
                m_imgGreen.SetActive(m_config.rare == (int)CardConfig_Rare.N);

                m_lv.text = $"{cardInfo.level}";
                m_exp.text = string.Empty;

                CardAttrConfig.Record rareConfig = CardAttrConfig.FindConfigByid(m_config.rare);
                // Makes rare_max_star stars and fills the first cardInfo.star of them; with a max
                // of 5 and star 3 the row is 1,1,1,0,0.
                for (int i = 0; i < rareConfig.rare_max_star; i++)
                {
                    StarItem item = GameObject.Instantiate<StarItem>(m_starItemPrefab);
                    item.transform.SetParent(m_gridLayoutGroup.transform);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;
                    item.SetActive(true);
                    if (i < cardInfo.star)
                    {
                        item.SetData(1);
                    }
                    else
                    {
                        item.SetData(0);
                    }

                    m_stars.Add(item);
                }

                m_animation.Play("UILiveReward_Kiss");

                if (cardExpInfo != null)
                {
                    StartCoroutine(PlayAddExpAnimation(cardInfo, cardExpInfo));
                }
            }

           /// <summary>
           /// Record n of CardGrowUpConfig holds the total exp at which level n ends, so the bar
           /// shows exp inside the current level. Example: records 1 = 100 and 2 = 250, level 2,
           /// before 150, after 300 gives curExp 50, allExp 150 and addExp 150, so the bar starts
           /// at 0.33.
           /// </summary>
           private IEnumerator PlayAddExpAnimation(CardInfo card,CardExpInfo cardExpInfo)
            {
                float time = 0;
                int level = card.level;
                m_lv.text = string.Empty + level;
                int curExp = 0;
                int allExp = 0;
                float exp = 0;
                int addExp = cardExpInfo.afterExp - cardExpInfo.beforeExp;
                CardGrowUpConfig.Record curRecord = CardGrowUpConfig.FindConfigByid(level-1) ;
                CardGrowUpConfig.Record nextRecord = CardGrowUpConfig.FindConfigByid(level);
                // Level 1 has no earlier record to subtract, so raw exp is used.
                if (level == 1)
                {
                    curExp = cardExpInfo.beforeExp;
                    allExp = nextRecord.exp;
                }
                else
                {
                    curExp = cardExpInfo.beforeExp - curRecord.exp;
                    allExp = nextRecord.exp - curRecord.exp;
                }

                m_imgBar.fillAmount = (float)curExp/allExp;

                float value = 0;
                yield return new WaitForSeconds(0.3f);
                // In the example, value goes from 50 towards 200 over 1 s and crosses 150, which
                // raises the level to 3.
                while (time < m_addExpTime)
                {
                    time += Time.deltaTime;
                    exp = (time / m_addExpTime) * addExp*1f;
                    value = exp + curExp;
                    m_imgBar.fillAmount = value / (float) allExp*1f;
                    if (value >= allExp)
                    {
                        level++;
                        curRecord = CardGrowUpConfig.FindConfigByid(level-1) ;
                        nextRecord = CardGrowUpConfig.FindConfigByid(level);
                        // The leftover exp carries into the next level: 50 + 150 - 150 = 50,
                        // filled from 0 over a fresh 1 s.
                        addExp = curExp + addExp - allExp;
                        allExp = nextRecord.exp - curRecord.exp;
                        curExp = 0;
                        // The level label is enlarged and Level Up shown from the first level
                        // gained until the animation ends.
                        m_exp.text = "Level Up";
                        m_lv.transform.localScale = new Vector3(1.5f,1.5f,1);
                        m_lv.text = string.Empty + level;
                        time = 0;
                    }
                    yield return null;
                }

                // Restores the label size and shows the total gain, which is +150 in the example.
                m_lv.transform.localScale = Vector3.one;
                m_lv.text = string.Empty + level;
                m_exp.text = "+" + (cardExpInfo.afterExp - cardExpInfo.beforeExp);
                Debug.Log("加的经验" + cardExpInfo.afterExp + "...." + cardExpInfo.beforeExp);
                m_imgBar.fillAmount = value / (float) allExp*1f;
            }

            /// <summary>
            /// Destroys only the star objects; the slot itself is destroyed by the form.
            /// </summary>
            internal void OnReset()
            {
                for (int i = 0; i < m_stars.Count; i++)
                {
                    Destroy(m_stars[i].gameObject);
                }

                m_stars.Clear();
            }

            /// <summary>
            /// Hides the head group, leaving an empty slot until the overload with arguments fills
            /// it.
            /// </summary>
            internal void SetData()
            {
                m_allhead.SetActive(false);
            }
        }

        /// <summary>
        /// Plays the same kiss animation used by the reward and card slots.
        /// </summary>
        public class KissItem : MonoBehaviour
        {
            [UIChildAttribute("this")]
            public Animation m_animation;

            private void Awake()
            {
                this.BindUIChildren();
            }

            public void PlayAnimation()
            {
                m_animation.Play("UILiveReward_Kiss");
            }
        }

        public class StarItem : MonoBehaviour
        {
            [UIChildAttribute("img_star_small", false)] public Image m_imgSmall;
            [UIChildAttribute("img_starbig", false)] public Image m_star;

            private void Awake()
            {
                this.BindUIChildren();
            }

            /// <summary>
            /// A value of 0 shows the small star, 1 shows the big star, and any other value hides
            /// both.
            /// </summary>
            internal void SetData(int i)
            {
                m_imgSmall.SetActive(i == 0);
                m_star.SetActive(i == 1);
            }
        }
    }
    
     /// <summary>
     /// Payload passed as userData to UILiveReward.OnOpen.
     /// </summary>
     public class UIDungeonRewardData
    {
        public UILiveParam liveParam;
        public DalveTec.Dungeon.ResultResponse resultResponse;
    }
}
