/*
 * Runs the result screen shown after a level is finished. OnOpen reads the server result and the
 * card data from before the experience change, then chains coroutines. First the star-stage
 * rewards are revealed, then each card's experience bar is animated, and only then does the Done
 * button appear. The waits between steps come from counts of visible rewards multiplied by a
 * per-reward interval, so that each step starts roughly when the one before it has finished. The
 * nested RewardInfo, StarRewardItem, RewardItem, CardItem and StarItem components build their rows
 * from GOPool objects and hand them back in their OnReset methods, all reached from OnClose. After
 * the reset, closing either opens the level's finishing story or fires a level-finish event.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GarviRio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Config;
using DalveTec.CustomData;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Level;

namespace DalveTec.UI
{
    public class UIReward : UGuiForm
    {
        [UIChild("btn_done")]
        public Button m_butDone;
        [UIChild("group3", typeof(RewardInfo))]
        public RewardInfo m_rewardInfo;
        [UIChild("grid_headbig")]
        public GridLayoutGroup m_gridLayoutGroup;
        [UIChild("headbig", 0, false, typeof(CardItem))]
        public CardItem m_prefabCardItem;
        [UIChild("this")]
        public Animation m_animation;
        [UIChild("img_grayline")]
        public Image m_imgLine;

        /// <summary>
        /// This is the level's historyStar. Star stages at or below it count as already owned when
        /// the reward rows are drawn.
        /// </summary>
        private int m_star;
        private int m_levelId;

        private List<CardItem> m_cards = new List<CardItem>();
        private List<CardInfo> m_cardInfos = new List<CardInfo>();
        private List<CardExpInfo> m_cardExpInfo = new List<CardExpInfo>();
        private List<LevelStarReward> m_levelStarReward = new List<LevelStarReward>();
        private UILiveParam liveNeedParam;
        /// <summary>
        /// Seconds spent per revealed reward. With the default 0.2 and three visible rewards, a
        /// wait sized from it lasts 0.6 seconds.
        /// </summary>
        public float m_playVfxIntervalTime = 0.2f;

        public UIReward()
        {
        }

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_butDone.onClick.AddListener(OnDoneCallback);
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            UILiveRewardData data = (UILiveRewardData)userData;
            // With no data, nothing is read or built and the coroutines never start.
            if (data == null)
            {
                return;
            }
            ResultResponse response = data.resultResponse;
            liveNeedParam = data.liveParam;
            GameEntry.UI.RefocusUIForm<UILiveLike>();
            CardData cardData = GameEntry.Data.GetData<CardData>();
            // Card infos from before the experience change are used so that the bar animation
            // starts from the old level.
            m_cardInfos = cardData.GetExpChangedBeforeCardInfo();
            m_cardExpInfo = response.cardExpAddition;
            m_levelId = response.request.id;
            m_star = GameEntry.Data.GetData<LevelData>().FindLevel(m_levelId).historyStar;
            m_levelStarReward = response.finalReward;

            // These are hidden here and shown again by CreateCardItems once the reveal sequence
            // reaches them.
            m_butDone.SetActive(false);
            m_imgLine.SetActive(false);
            
            StartCoroutine(CreateRewardItems());
            // FireNow dispatches the event right away instead of queueing it for a later frame.
            GameEntry.Event.FireNow(LiveRewardEventArgs.EventID, new LiveRewardEventArgs(m_levelId));
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            OnReset();
            CardData cardData = GameEntry.Data.GetData<CardData>();
            cardData.ClearSelectCards();
            Config.LevelConfig.Record data = liveNeedParam.m_levelConfig;
            LevelInfo levelInfo = liveNeedParam.m_levelInfo;
            // A finish_dialog of zero means no story. The level-finish event is fired only when no
            // story is opened.
            if (data.finish_dialog != 0 && GameEntry.CustomData.GetCustomData<GameData>().CanPlayLiveStory(data.finish_dialog))
            {
                GameEntry.UI.OpenUIForm<UIPlot>(new UIPlot.StoryData { id = data.finish_dialog });
            }
            else
            {
                GameEntry.Event.Fire(LevelFinishEventArgs.EventID, new LevelFinishEventArgs(data.id));
            }
        }

        /// <summary>
        /// After a wait of one interval per newly earned stage, this sums one interval for each
        /// visible reward in those stages. That sum matches the pauses RewardInfo will take, and it
        /// becomes the delay before the cards appear. For example, two new stages holding 2 and 3
        /// visible rewards give a time of 5 × 0.2 = 1.0 second.
        /// </summary>
        private IEnumerator CreateRewardItems()
        {
            float time = 0;
            if (m_levelStarReward.Count > 0)
            {
                GameEntry.Event.Fire(LiveStarRewardEventArgs.EventID, new LiveStarRewardEventArgs(m_levelStarReward));
                yield return new WaitForSeconds(m_levelStarReward.Count * m_playVfxIntervalTime);
                var levelRecord = LevelConfig.FindConfigByid(m_levelId);
                for (int i = 0; i < m_levelStarReward.Count; i++)
                {
                    // Star values start at 1 while star_reward is indexed from 0, so star 1 reads
                    // element 0.
                    var Rewards = RewardConfig.FindConfigBycollection(levelRecord.star_reward[m_levelStarReward[i].star - 1]);
                    for (int j = 0; j < Rewards.Count; j++)
                    {
                        if (Rewards[j].visiable)
                        {
                            time += m_playVfxIntervalTime;
                        }
                    }
                }
            }
     
            yield return new WaitForSeconds(0.3f);
            m_rewardInfo.SetData(m_levelId, m_star, m_levelStarReward);
            StartCoroutine(CreateCardItems(time));
        }


        /// <summary>
        /// The cards appear 0.3 seconds apart, and the Done button only appears after the last one.
        /// With no cards, the line and the button appear right after the delay.
        /// </summary>
        private IEnumerator CreateCardItems(float time)
        {
            yield return new WaitForSeconds(time);
            m_imgLine.SetActive(true);
            for (int i = 0; i < m_cardInfos.Count; i++)
            {
                CreateCradItem(m_cardInfos[i],GetCardExpInfoById(m_cardInfos[i].id));
                yield return new WaitForSeconds(0.3f);
            }
            m_butDone.SetActive(true);
        }

        /// <summary>
        /// A linear search by card id. It returns null when the server sent no experience entry for
        /// that card, and such a card is then drawn without a bar animation.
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

        /// <summary>
        /// The pooled object is re-parented under the grid and its scale and position are reset so
        /// that the layout places it from a known state. Adding it to m_cards lets OnReset return
        /// it to the pool.
        /// </summary>
        private void CreateCradItem(CardInfo info, CardExpInfo expInfo)
        {
            CardItem cardItem = GameEntry.GOPool.GetGameObjectByPrefab<CardItem>(m_prefabCardItem);
            cardItem.transform.SetParent(m_gridLayoutGroup.transform);
            cardItem.transform.localScale = Vector3.one;
            cardItem.transform.localPosition = Vector3.zero;
            cardItem.SetActive(true);
            cardItem.SetData(info,expInfo);
            m_cards.Add(cardItem);
        }


        private void OnDoneCallback()
        {
            // Close leads to OnClose, which releases the items and decides what follows. CloseLive
            // is fired after that.
            Close();
            GameEntry.Event.Fire(CloseLiveEventArgs.EventID, new CloseLiveEventArgs());
        }

        /// <summary>
        /// Every pooled card, and through RewardInfo every star row, goes back to GOPool before the
        /// lists are emptied, so the next open starts with empty grids.
        /// </summary>
        private void OnReset()
        {
            for (int i = 0; i < m_cards.Count; i++)
            {
                m_cards[i].OnReset();
                GameEntry.GOPool.ReleaseObject(m_cards[i].gameObject);
            }
            m_cards.Clear();
            m_rewardInfo.OnReset();
            m_cardExpInfo.Clear();
            m_cardInfos.Clear();
            m_levelStarReward.Clear();
        }

        /// <summary>
        /// Builds one row for each star stage configured for the level.
        /// </summary>
        public class RewardInfo : MonoBehaviour
        {
            [UIChild("grid_spoils")]
            public GridLayoutGroup m_gridLayoutGroup;
            [UIChild("spoils1", 0, false, typeof(StarRewardItem))]
            public StarRewardItem m_prefabStarRewardItem;

            List<StarRewardItem> m_starRewards = new List<StarRewardItem>();
            private float m_intervalTime = 0.2f;
            private void Awake()
            {
                this.BindUIChildren();
            }

            internal void SetData(int LevelId, int levelStarNum, List<LevelStarReward> starReward)
            {
                var levelRecord = LevelConfig.FindConfigByid(LevelId);
                StartCoroutine(WaitTimeCreateStarRewardItem(levelRecord, levelStarNum, starReward));

            }

            /// <summary>
            /// Stage numbers are i + 1. After placing a row whose stage was newly earned, the loop
            /// pauses for that row's visible reward count × 0.2 seconds, while the row plays its
            /// own per-reward effects. Stages that were not newly earned are placed without a
            /// pause.
            /// </summary>
            IEnumerator WaitTimeCreateStarRewardItem(LevelConfig.Record levelRecord, int levelStarNum,List<LevelStarReward> starReward)
            {
                for (int i = 0; i < levelRecord.star_reward.Count; i++)
                {
                    StarRewardItem item = GameEntry.GOPool.GetGameObjectByPrefab<StarRewardItem>(m_prefabStarRewardItem);
                    item.transform.SetParent(m_gridLayoutGroup.transform);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;
                    item.SetActive(true);
                    bool changedReward = IsRewardChanged(i + 1, starReward);
                    item.SetData(i + 1, levelRecord.star_reward[i], levelStarNum, changedReward);
                    m_starRewards.Add(item);
                    if (changedReward)
                    {
                        yield return new WaitForSeconds(item.GetRewardCount() * m_intervalTime);
                    }
                }
            }

            /// <summary>
            /// Returns true when any entry has the given star value. A null list counts as no
            /// change.
            /// </summary>
            private bool IsRewardChanged(int starId,List<LevelStarReward> rewards)
            {
                if (rewards == null)
                {
                    return false;
                }

                for (int i = 0; i < rewards.Count; i++)
                {
                    if (starId == rewards[i].star)
                    {
                        return true;
                    }
                }
                return false;
            }

            internal void OnReset()
            {
                for (int i = 0; i < m_starRewards.Count; i++)
                {
                    m_starRewards[i].OnReset();
                    GameEntry.GOPool.ReleaseObject(m_starRewards[i].gameObject);
                }
                m_starRewards.Clear();
            }
        }

        public class StarRewardItem : MonoBehaviour
        {
            [UIChild("grid_spoils1")]
            public GridLayoutGroup m_gridLayoutGroup;
            [UIChild("spoils2", 0 ,false, typeof(RewardItem))]
            public RewardItem m_prefabRewardItem;

            [UIChild("img_like", 0)]
            public Image m_img1;
            [UIChild("img_like", 1)]
            public Image m_img2;
            [UIChild("img_like", 2)]
            public Image m_img3;
            [UIChild("img_like1")]
            public Image m_icon;
            /// <summary>
            /// The like images show the stage number, so stage 2 enables the first two. Only
            /// rewards whose record is visible get an item, so the count used for waits covers
            /// visible rewards alone. Stages already reached that were not newly earned show their
            /// sign at once. Newly earned stages start without it and receive it in
            /// WaitTimePlayVfx.
            /// </summary>
            internal void SetData(int starStage, int reward, int levelStarNum, bool isShowVfx = false)
            {
                m_img1.enabled = starStage >= 1;
                m_img2.enabled = starStage >= 2;
                m_img3.enabled = starStage >= 3;
                UIExt.ChangeSprite(m_icon, 2004 + starStage);
                var records = RewardConfig.FindConfigBycollection(reward);
                for (int i = 0; i < records.Count; i++)
                {
                    if (records[i].visiable)
                    {
                        RewardItem item = GameEntry.GOPool.GetGameObjectByPrefab<RewardItem>(m_prefabRewardItem);
                        item.transform.SetParent(m_gridLayoutGroup.transform);
                        item.transform.localPosition = Vector3.zero;
                        item.transform.localScale = Vector3.one;
                        item.SetActive(true);
                        item.SetData(starStage <= levelStarNum && !isShowVfx , records[i]);
                        m_rewards.Add(item);
                    }
                }
                if (isShowVfx)
                {
                    StartCoroutine(WaitTimePlayVfx());
                }



            }

            List<RewardItem> m_rewards = new List<RewardItem>();
            private float m_intervalTime = 0.2f;
            private void Awake()
            {
                this.BindUIChildren();
            }

            /// <summary>
            /// Returns the number of items created for visible rewards, as a float so that callers
            /// can multiply it by an interval in seconds.
            /// </summary>
            internal float GetRewardCount()
            {
                return m_rewards.Count;
            }

            /// <summary>
            /// Shows each reward's sign and asks the open UIReward form to play an effect at that
            /// reward's icon, 0.2 seconds apart. This matches the pause RewardInfo takes after
            /// placing the row.
            /// </summary>
            IEnumerator WaitTimePlayVfx()
            {
                for (int i = 0; i < m_rewards.Count; i++)
                {
                    m_rewards[i].OnShowSign();
                    GameEntry.UI.GetUIForm<UIReward>().PlayVfx(0024, m_rewards[i].m_imgIcon.transform);
                    yield return new WaitForSeconds(m_intervalTime);
                }
            }

            internal void OnReset()
            {
                for (int i = 0; i < m_rewards.Count; i++)
                {
                    GameEntry.GOPool.ReleaseObject(m_rewards[i].gameObject);
                }
                m_rewards.Clear();
            }
        }

        public class RewardItem: MonoBehaviour
        {
            [UIChild("img_box")]
            public Image m_imgBg;
            [UIChild("img_spoilsicon")]
            public Image m_imgIcon;
            [UIChild("txt_spoilsnumber1")]
            public Text m_txtNum;
            [UIChild("good1", false)]
            public Transform m_sign;
            [UIChild("this")]
            public Animation m_animation;

            private void Awake()
            {
                this.BindUIChildren();
            }

            /// <summary>
            /// The number shown is the midpoint of the record's min and max. The item, card and
            /// playerexp types each pick the icon a different way, while dialogue, guide and favor
            /// only log a warning and leave the icon as it was.
            /// </summary>
            internal void SetData(bool v, RewardConfig.Record record)
            {
                m_sign.SetActive(v);
                m_txtNum.text = (record.num.max+record.num.min)/2 + "";
                switch (record.type)
                {
                    case RewardConfig_Type.item:
                        var itemConfig = ItemConfig.FindConfigByid(record.parameter);
                        UIExt.ChangeToItemIcon(m_imgIcon, itemConfig.id);
                        break;
                    case RewardConfig_Type.card:
                        var cardConfig = CardConfig.FindConfigByid(record.parameter);
                        UIExt.ChangeSprite(m_imgIcon, cardConfig.bg.bg1);
                        break;
                    case RewardConfig_Type.dialogue:
                        Debug.LogWarning("请检查，奖励类型为话题的，是否显示字段");
                        break;
                    case RewardConfig_Type.guide:
                        Debug.LogWarning("请检查，奖励类型为引导的，是否显示字段");
                        break;
                    case RewardConfig_Type.favor:
                        Debug.LogWarning("请检查，奖励类型为亲密度的，是否显示字段");
                        break;
                    case RewardConfig_Type.playerexp:
                        UIExt.ChangeSprite(m_imgIcon, record.parameter);
                        break;
                }
                m_animation.Play("UILiveReward_Kiss");
            }

            internal void OnShowSign()
            {
                m_sign.SetActive(true);
                
            }
        }

        public class CardItem : MonoBehaviour
        {
            [UIChild("this")]
            public Animation m_animation;
            [UIChild("img_headwhite")]
            public Image m_img;
            [UIChild("img_purple")]
            public Image m_imgPurple;
            [UIChild("img_orange")]
            public Image m_imgOrange;
            [UIChild("img_blue")]
            public Image m_imgBlue;
            [UIChild("img_green")]
            public Image m_imgGreen;
            [UIChild("txt_cardgradebig")]
            public Text m_lv;
            [UIChild("grid_starbig")]
            public GridLayoutGroup m_gridLayoutGroup;
            [UIChild("txt_levelup")]
            public Text m_exp;
            [UIChild("img_pinkbar")]
            public Image m_imgBar;
            [UIChild("starbig", 0, false, typeof(StarItem))]
            public StarItem m_starItemPrefab;

            private List<StarItem> m_stars = new List<StarItem>();
            private float m_addExpTime = 1f;
            private void Awake()
            {
                this.BindUIChildren();
            }

            /// <summary>
            /// Exactly one rarity frame is enabled for rare values 1 to 4, and none for any other
            /// value. The number of star slots is the rarity's rare_max_star, and slots with an
            /// index below cardInfo.star are filled, so a maximum of 5 with 3 stars gives three big
            /// stars and two small ones.
            /// </summary>
            internal void SetData(CardInfo cardInfo, CardExpInfo cardExpInfo)
            {
                var cardRecord = CardConfig.FindConfigByid(cardInfo.id);
                //背景图片
                UIExt.ChangeSprite(m_img, cardRecord.bg.bg1);
                m_imgOrange.enabled = cardRecord.rare == 4;
                m_imgPurple.enabled = cardRecord.rare == 3;
                m_imgBlue.enabled = cardRecord.rare == 2;
                m_imgGreen.enabled = cardRecord.rare == 1;
                m_lv.text = cardInfo.level + "";
                m_exp.text = "";
                var attrRecord = CardAttrConfig.FindConfigByid(cardRecord.rare);
                for (int i = 0; i < attrRecord.rare_max_star; i++)
                {
                    StarItem starItem = GameEntry.GOPool.GetGameObjectByPrefab<StarItem>(m_starItemPrefab);
                    starItem.transform.SetParent(m_gridLayoutGroup.transform);
                    starItem.transform.localScale = Vector3.one;
                    starItem.transform.localPosition = Vector3.zero;
                    starItem.SetActive(true);
                    starItem.SetData(i < cardInfo.star);
                    m_stars.Add(starItem);
                }
                m_animation.Play("UILiveReward_Kiss");
                if (cardExpInfo != null)
                {
                    var starAttrRecord = CardAttrConfig.FindConfigByid(cardInfo.star);
                    var starLvCofing = CardGrowUpConfig.FindConfigByid(starAttrRecord.rare_max_lv-1);
                    StartCoroutine(PlayAddExpAnimation(cardInfo, cardExpInfo));
                }
            }

            /// <summary>
            /// From this code, CardGrowUpConfig record n-1 holds the total experience needed to
            /// reach level n, and level 1 has a base of zero. The bar fills over m_addExpTime. Each
            /// time it overflows, the level goes up, the leftover experience carries into the next
            /// band and the timer restarts. Example: at level 2 with record 1 = 100, record 2 =
            /// 250, before = 180 and after = 300, the bar starts at 80 of 150 with 120 to add. It
            /// passes 150, moves to level 3 and then animates the remaining 50.
            /// </summary>
            private IEnumerator PlayAddExpAnimation(CardInfo card,CardExpInfo cardExpInfo)
            {
                float time = 0;
                int level = card.level;
                m_lv.text = "" + level;
                int curExp = 0, allExp = 0;
                float exp = 0;
                int addExp = cardExpInfo.afterExp - cardExpInfo.beforeExp;
                var lastRecord = CardGrowUpConfig.FindConfigByid(level - 1);
                var nextRecord = CardGrowUpConfig.FindConfigByid(level);
                // At level 1 there is no earlier threshold, so the raw exp is the progress and the
                // level-1 record is the whole band.
                if (level == 1)
                {
                    curExp = cardExpInfo.beforeExp;
                    allExp = nextRecord.exp;
                }
                else
                {
                    curExp = cardExpInfo.beforeExp - lastRecord.exp;
                    allExp = nextRecord.exp - lastRecord.exp;
                }

                m_imgBar.fillAmount = (float)curExp / allExp;
                float value = 0;
                yield return new WaitForSeconds(0.3f);
                while (time < m_addExpTime)
                {
                    time += Time.deltaTime;
                    exp = time / m_addExpTime * addExp * 1f;
                    value = exp + curExp;
                    m_imgBar.fillAmount = value / allExp * 1f;
                    if (value >= allExp)
                    {
                        level++;
                        lastRecord = CardGrowUpConfig.FindConfigByid(level - 1);
                        nextRecord = CardGrowUpConfig.FindConfigByid(level);
                        //addexp 前一级剩下的
                        addExp = curExp + addExp - allExp;
                        allExp = nextRecord.exp - lastRecord.exp;
                        curExp = 0;
                        m_exp.text = "Level Up";
                        // The level text is enlarged during a level-up and set back to normal size
                        // after the loop.
                        m_lv.transform.localScale = new Vector3(1.5f, 1.5f, 1);
                        m_lv.text = "" + level;
                        time = 0;
                    }
                    yield return null;
                }

                m_lv.transform.localScale = Vector3.one;
                m_lv.text = "" + level;
                // The final label shows the whole gain, not the leftover from the last band.
                m_exp.text = "+" + (cardExpInfo.afterExp - cardExpInfo.beforeExp);
                Debug.Log("加经验之后" + cardExpInfo.afterExp + "加之前" + cardExpInfo.beforeExp);
                m_imgBar.fillAmount = value / allExp * 1f;
            }

            /// <summary>
            /// Returns each star slot to the pool so a reused card does not keep stars from an
            /// earlier card.
            /// </summary>
            internal void OnReset()
            {
                for (int i = 0; i < m_stars.Count; i++)
                {
                    GameEntry.GOPool.ReleaseObject(m_stars[i].gameObject);
                }
                m_stars.Clear();
            }
        }

        public class StarItem : MonoBehaviour
        {
            [UIChild("img_star_small")]
            public Image m_imgSmall;
            [UIChild("img_starbig")]
            public Image m_star;

            private void Awake()
            {
                this.BindUIChildren();
            }

            /// <summary>
            /// Exactly one of the two star images is visible, the big one for a filled slot and the
            /// small one otherwise.
            /// </summary>
            internal void SetData(bool isShow)
            {
                m_imgSmall.enabled = !isShow;
                m_star.enabled = isShow;
            }
        }
    }

    /// <summary>
    /// This is the userData passed to UIReward.OnOpen. OnClose reads liveParam to get the level
    /// config and decide between opening the finish story and firing the level-finish event.
    /// </summary>
    public class UILiveRewardData
    {
        public UILiveParam liveParam;
        public ResultResponse resultResponse;
    }
}
