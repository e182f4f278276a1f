/*
 * Caches the player's owned cards by id and keeps them in step with incoming card lists and local
 * upgrades. SyncCardData and the two AddCard overloads fill the dictionary. The update methods
 * change the stored CardInfo objects in place, fire card events, and use ItemData to take spent
 * items or grant star rewards. SetSelectedCard keeps the chosen ids together with value copies of
 * those cards, so callers can compare pre-upgrade values with the live objects after AddCardExp or
 * UpdateCardInfo. Claimed star rewards are kept per card as a semicolon-separated string of star
 * numbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarviRio;
using Config;
using DalveTec.Events;

namespace DalveTec.Data
{
    public class CardData : BaseData
    {
        /// <summary>
        /// Owned cards by id; the stored CardInfo objects are handed out directly, so changes made
        /// through returned references change this cache.
        /// </summary>
        Dictionary<int, DalveTec.CardInfo> m_cards;

        public List<int> m_selectCardIds;//所有已选择卡牌
        List<DalveTec.CardInfo> m_selectCards;//强化前的已选择卡牌信息

        public CardData()
        {
            m_selectCardIds = new List<int>(); 
            m_selectCards = new List<CardInfo>();
            m_cards = new Dictionary<int, CardInfo>();
        }

        public override void Clear()
        {
            m_cards.Clear();
            m_selectCardIds.Clear();
            m_selectCards.Clear();
        }

        internal void SyncCardData(List<CardInfo> cardData)
        {
            if (cardData == null)
            {
                return;
            }

            for (int i = 0; i < cardData.Count; i++)
            {
                var card = cardData[i];
                // Stage is clamped to at least 1 before storing, so a stage of 0 is kept as 1.
                card.stage = Mathf.Max(1,card.stage);
                // The key check is required because AddCard uses Dictionary.Add, which throws on
                // an id already present; known ids are replaced by the incoming object rather than
                // merged.
                if (m_cards.ContainsKey(card.id))
                {
                    m_cards[card.id] = card;
                }
                else
                {
                    // New cards go through AddCard with its default tip, so a new-card notice
                    // appears unless ProcedureStart is the running procedure.
                    AddCard(card);
                }
            }
        }

        public void AddCard(CardInfo cardInfo,bool _needAddTip = true)
        {
            if (cardInfo == null)
            {
                return;
            }
            // Throws ArgumentException when the id is already owned, so callers must check first,
            // as SyncCardData does.
            m_cards.Add(cardInfo.id, cardInfo);
            if(_needAddTip&&GameEntry.Procedure.CurrentProcedure.GetType() != typeof(DalveTec.Procedures.ProcedureStart))
            {
                UI.Common.Public.GameNotice.Instance.AddNotice(UI.Common.Public.GameNotice.NoticeType.Card, new UI.UIlotteryCard.LotteryCardInfo()
                {
                    m_cardinfo = cardInfo,
                    m_isNew = true
                });
            }
        }

        public void AddCard(int _cardId,bool _needAddTip = true)
        {
            if (_cardId == 0)
                return;
            // An owned card only posts a notice marked not new and returns, adding nothing and
            // skipping the red-point check.
            if (m_cards.ContainsKey(_cardId))
            {
                UI.Common.Public.GameNotice.Instance.AddNotice(UI.Common.Public.GameNotice.NoticeType.Card, new UI.UIlotteryCard.LotteryCardInfo()
                {
                    m_cardinfo = m_cards[_cardId],
                    m_isNew = false
                });
                return;
            }
            // A newly granted card starts at level 1, star 1 and stage 1, with no claimed star
            // rewards.
            CardInfo _card = new CardInfo() { id = _cardId,level =1,star=1,stage = 1 };
            m_cards.Add(_card.id, _card);

            if (_needAddTip && GameEntry.Procedure.CurrentProcedure.GetType() != typeof(DalveTec.Procedures.ProcedureStart))
            {
                UI.Common.Public.GameNotice.Instance.AddNotice(UI.Common.Public.GameNotice.NoticeType.Card, new UI.UIlotteryCard.LotteryCardInfo()
                {
                    m_cardinfo = _card,
                    m_isNew = true
                });
            }

            //检验红点是否需要刷新
            var item = CardConfig.FindConfigByid(_cardId);
            // The red-point refresh fires only when the card config's date_icon1 is positive.
            if (item.date_icon.date_icon1 > 0)
            {
                GameEntry.Event.Fire(LevelRedPointRefreshEventArgs.EventID, new LevelRedPointRefreshEventArgs());
            }
            return;
        }

        /// <summary>
        /// Snapshots each selected card into a new CardInfo, so later in-place changes to m_cards
        /// do not reach m_selectCards; an id that is not owned throws KeyNotFoundException.
        /// </summary>
        public void SetSelectedCard(List<int> id)
        {
            //清除所有选中卡牌 
            m_selectCardIds.Clear();
            m_selectCards.Clear();

            // From here m_selectCardIds is the caller's own list object, so later changes the
            // caller makes to it show up in GetSelectCardInfo.
            m_selectCardIds = id;
            for (int i = 0; i < id.Count; i++)
            {
                CardInfo data = new CardInfo()
                {
                    id = m_cards[id[i]].id,
                    exp = m_cards[id[i]].exp,
                    level = m_cards[id[i]].level,
                    star = m_cards[id[i]].star,
                    stage = m_cards[id[i]].stage,
                    ownRewardStars = m_cards[id[i]].ownRewardStars,
                };
                m_selectCards.Add(data);
            }
        }

        /// <summary>
        /// Returns the snapshot list itself, which stays filled until ClearSelectCards, Clear or
        /// the next SetSelectedCard.
        /// </summary>
        public List<CardInfo> GetExpChangedBeforeCardInfo()
        {
            return m_selectCards;
        }
        public void ClearSelectCards()
        {
            m_selectCards.Clear();
        }

        internal List<CardInfo> GetAllCardInfo()
        {
            List<CardInfo> cardInfos = new List<CardInfo>();
            foreach (CardInfo card in m_cards.Values)
            {
                cardInfos.Add(card);
            }
            return cardInfos;
        }

        /// <summary>
        /// Unlike the snapshot, this returns the live stored cards in selection order; every
        /// selected id must still be owned or the indexer throws.
        /// </summary>
        internal List<CardInfo> GetSelectCardInfo()
        {
            List<CardInfo> cardInfos = new List<CardInfo>();
            for (int i = 0; i < m_selectCardIds.Count; i++)
            {
                cardInfos.Add(m_cards[m_selectCardIds[i]]);
            }
            return cardInfos;
        }

        /// <summary>
        /// 通过Id查询卡牌信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal CardInfo FindCardInfoById(int id)
        {
            m_cards.TryGetValue(id, out var card);
            return card;
        }

        /// <summary>
        /// For each entry the level climbs while afterExp reaches the CardGrowUpConfig exp of the
        /// current level; then level and exp are written. Example with thresholds 100 at level 2
        /// and 250 at level 3: a level 2 card with afterExp 180 passes 100, fails 250, and ends at
        /// level 3 with exp 180.
        /// </summary>
        internal void AddCardExp(List<CardExpInfo> cardExpAddition)
        {
            if (cardExpAddition == null)
            {
                return;
            }
            for (int i = 0; i < cardExpAddition.Count; i++)
            {
                var card = FindCardInfoById(cardExpAddition[i].id);
                if (card == null)
                {
                    return;
                }
                int level = card.level;
                while (true)
                {
                    var config = CardGrowUpConfig.FindConfigByid(level);
                    // With no row for the current level, the climb stops at that level.
                    if (config == null)
                    {
                        break;
                    }
                    if (cardExpAddition[i].afterExp < config.exp)
                    {
                        break;
                    }
                    level++;
                    Debug.Log(string.Format("卡牌id{0}升级:当前等级:{1}", card.id, level));
                }
                card.level = level;
                card.exp = cardExpAddition[i].afterExp;
            }
        }

        /// <summary>
        /// Overwrites the stored card's exp, level, star, stage and claimed stars on the same
        /// object; ids that are not owned do nothing.
        /// </summary>
        internal void UpdateCardInfo(CardInfo cardInfo, List<ItemInfo> itemInfos)
        {
            if (cardInfo == null)
            {
                return;
            }
            CardInfo card;
            if (m_cards.TryGetValue(cardInfo.id, out card))
            {
                // The copy must be taken before the writes below, or the level event would receive
                // new values for both old and new.
                CardInfo cacheCard = new CardInfo()
                {
                    id = card.id,
                    exp = card.exp,
                    level = card.level,
                    star = card.star,
                    stage = Mathf.Max(1, card.stage),
                    ownRewardStars = card.ownRewardStars,
                };
                // A level that is equal or lower fires no level event.
                bool lvChange = (cardInfo.level > card.level);
                card.exp = cardInfo.exp;
                card.level = cardInfo.level;
                card.star = cardInfo.star;
                card.stage = Mathf.Max(1, cardInfo.stage);
                card.ownRewardStars = cardInfo.ownRewardStars;
                // Each spent item goes through RemoveItem, which leaves the count unchanged and
                // only logs when it is short.
                if (itemInfos != null)
                {
                    ItemData itemData = GameEntry.Data.GetData<ItemData>();
                    for (int i = 0; i < itemInfos.Count; i++)
                    {
                        itemData.RemoveItem(itemInfos[i].id, itemInfos[i].count);
                    }
                }

                GameEntry.Event.Fire(UpdateCardInfoEventArgs.EventId, new UpdateCardInfoEventArgs(card));
                if (lvChange)
                {
                    GameEntry.Event.Fire(UpdateCardLevelEventArgs.EventId, new UpdateCardLevelEventArgs(cacheCard, card));
                }
            }
        }

        internal void UpdateCardStar(int cardId, int star)
        {
            CardInfo card;
            if (m_cards.TryGetValue(cardId, out card))
            {
                card.star = star;
                GameEntry.Event.Fire(UpdateCardInfoEventArgs.EventId, new UpdateCardInfoEventArgs(card));
            }
        }

        /// <summary>
        /// 更新苏醒奖励信息
        /// </summary>
        /// <param name="cardId"></param>
        /// <param name="star"></param>
        internal void UpdateCardStarRewardInfo(int cardId, int star)
        {
            // Records the claimed star and grants its reward through item 10007.
            CardInfo card;
            if (m_cards.TryGetValue(cardId, out card))
            {
                if (string.IsNullOrEmpty(card.ownRewardStars))
                {
                    card.ownRewardStars = star.ToString();
                }
                else
                {
                    //查询数组中是否存在相同数据  若不存在则添加
                    string[] isstar = m_cards[cardId].ownRewardStars.Split(';');
                    // ishave stays true only when no token equals the star, and only then is the
                    // star appended; for example "1;3" with star 5 becomes "1;3;5", while star 3
                    // leaves it unchanged.
                    bool ishave = true;
                    for(int i=0;i< isstar.Length; i++)
                    {
                        if (isstar[i] == star.ToString())
                        {
                            ishave = false;
                            break;
                        }
                    }
                    if (ishave)
                    {
                        string suffix = ";" + star.ToString();//领取后添加新信息
                        card.ownRewardStars = card.ownRewardStars + suffix;
                    }
                    
                }
                
                // The reward count comes from the first config entry whose star matches, or 0 if
                // none does, and is added as a delta before both events fire.
                var config = CardConfig.FindConfigByid(cardId);
                int count = 0;
                //populate reward
                for (int i = 0; i < config.reward.Count; i++)
                {
                    if (config.reward[i].star == star)
                    {
                        count = config.reward[i].count;
                        break;
                    }
                }
                ItemData itemData = GameEntry.Data.GetData<ItemData>();
                itemData.UpdataItemCount(10007, count);
                GameEntry.Event.Fire(OnStarRewardEventArgs.EventId, new OnStarRewardEventArgs(10007, count));
                GameEntry.Event.Fire(UpdateCardInfoEventArgs.EventId, new UpdateCardInfoEventArgs(card));//推送卡牌信息修改
            }
        }

        /// <summary>
        /// 检查苏醒奖励信息是否已领取
        /// </summary>
        /// <param name="cardId"></param>
        /// <param name="starNum"></param>
        /// <returns></returns>
        internal bool CheckStarRewardInfoByStarNum(int cardId, int starNum)
        {
            // Tokens are compared as whole strings, so "1;13" matches 13 but not 3; an unknown
            // cardId throws KeyNotFoundException.
            bool isTrue = false;

            if(string.IsNullOrEmpty(m_cards[cardId].ownRewardStars))
            {
                return isTrue;
            }

            string[] isstar = m_cards[cardId].ownRewardStars.Split(';');
            for (int i = 0; i < isstar.Length; i++)
            {
                if (isstar[i] == starNum.ToString())
                {
                    isTrue = true;
                    break;
                }
            }
            return isTrue;
        }

        /// <summary>
        /// 检查是否有剩余可领取奖励（最大值）
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        internal bool CheckStarRewardInfo(int cardId)
        {
            return string.IsNullOrEmpty(m_cards[cardId].ownRewardStars);//为空则代表全未领取
        }

        /// <summary>
        /// 获取所拥有的最大星阶领取数量
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        internal int GetStarRewardInfoNumById(int cardId)
        {
            // Returns 0 when nothing is claimed. Otherwise the highest claimed star is mapped to
            // its 1-based position in the config reward list: claims "3;1;5" with reward stars 1,
            // 3, 5 give max 5 at index 2, so 3. If the max has no entry, the token count is
            // returned; a non-numeric token makes int.Parse throw.
            if (string.IsNullOrEmpty(m_cards[cardId].ownRewardStars))
            {
                return 0;
            }

            //截取星阶奖励数组信息  查询最大值
            string[] isstar = m_cards[cardId].ownRewardStars.Split(';');
            int star = int.Parse(isstar[0]);
            for (int i = 1; i < isstar.Length; i++)
            {
                if (int.Parse(isstar[i]) > star)
                {
                    star = int.Parse(isstar[i]);
                }
            }

            var config = CardConfig.FindConfigByid(cardId);
            //populate reward
            for (int i = 0; i < config.reward.Count; i++)
            {
                if (star == config.reward[i].star)
                {
                    return i + 1;
                }
            }

            return isstar.Length;
        }
    }
}
