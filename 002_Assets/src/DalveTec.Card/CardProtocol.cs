/*
 * Declares the request and response shapes for the card endpoints: star-up, star reward, level-up,
 * synthesis, piece resolution, draw-role sync, draw chance purchase and drawing. Requests carry
 * their endpoint path in RequestMsg and hold the ids or lists the call needs, or nothing at all.
 * Responses derive from ResBase, echo the request and add the updated card, items or rewards.
 * CardSynthesisHandler updates local card and item data from CardSynthesisResponse's card and
 * itemInfo.
 */
using Google.Protobuf;
using GameFramework.Net;
using DalveTec.Network;
using System.Collections.Generic;
using Google.Protobuf.Collections;
namespace DalveTec.Card
{
    /// <summary>
    /// /Card/starup协议
    /// </summary>
    [RequestMsg(URL = "Card/starup")]
    public class StarupRequest
    {
        public int id;
        public int star;
    }

    public class StarupResponse : ResBase
    {
        public StarupRequest request;
    }

    /// <summary>
    /// /Card/starReward协议
    /// </summary>
    [RequestMsg(URL = "Card/starReward")]
    public class StarRewardRequest
    {
        public int id;
        public int star;
    }

    public class StarRewardResponse : ResBase
    {
        public StarRewardRequest request;
    }

    /// <summary>
    /// /Card/levellup协议
    /// </summary>
    [RequestMsg(URL = "Card/levellup")]
    public class LevellupRequest
    {
        public int id;
        /// <summary>
        /// Items spent on the level-up; the upgraded card comes back in LevellupResponse.card.
        /// </summary>
        public List<ItemInfo> items;
    }

    public class LevellupResponse : ResBase
    {
        public LevellupRequest request;
        public CardInfo card;
    }

    /// <summary>
    /// /Card/cardSynthesis协议
    /// </summary>
    [RequestMsg(URL = "Card/cardSynthesis")]
    public class CardSynthesisRequest
    {
        public int cardId;
    }

    public class CardSynthesisResponse : ResBase
    {
        public CardSynthesisRequest request;
        public CardInfo card;
        /// <summary>
        /// When not null, CardSynthesisHandler shows a notice with its count and item name.
        /// </summary>
        public ItemInfo itemInfo;
    }

    /// <summary>
    /// /Card/resolvePiece协议
    /// </summary>
    [RequestMsg(URL = "Card/resolvePiece")]
    public class ResolvePieceRequest
    {
        /// <summary>
        /// Cards and items to resolve are sent as two separate id lists.
        /// </summary>
        public List<int> cardIds;
        public List<int> itemIds;
    }

    public class ResolvePieceResponse : ResBase
    {
        public ResolvePieceRequest request;
        public ItemInfo itemInfo;
    }

    /// <summary>
    /// /Card/syncDrawRole协议
    /// </summary>
    [RequestMsg(URL = "Card/syncDrawRole")]
    public class SyncDrawRoleRequest
    {
        public int status; //状态 1开启 2关闭
    }

    public class SyncDrawRoleResponse : ResBase
    {
        public SyncDrawRoleRequest request;
        public ItemInfo diamonds;
        public List<CardRoleStatusInfo> roleStatusList;
    }

    /// <summary>
    /// /Card/buyDrawCardChance协议
    /// </summary>
    [RequestMsg(URL = "Card/buyDrawCardChance")]
    public class BuyDrawCardChanceRequest
    {
    }

    /// <summary>
    /// The request body is empty; the purchase result comes back as a list of items.
    /// </summary>
    public class BuyDrawCardChanceResponse : ResBase
    {
        public BuyDrawCardChanceRequest request;
        public List<ItemInfo> ItemInfoList;
    }

    /// <summary>
    /// /Card/drawCard协议
    /// </summary>
    [RequestMsg(URL = "Card/drawCard")]
    public class DrawCardRequest
    {
        public int roleId;
        public int recollectionBoxId;
    }

    /// <summary>
    /// DrawCardHandler fires this response, with a user sync request sent before the event and a
    /// daily task status request after it.
    /// </summary>
    public class DrawCardResponse : ResBase
    {
        public DrawCardRequest request;
        /// <summary>道具信息</summary>
        public RewardInfo RewardInfo;

        /// <summary>
        /// 卡片信息
        /// </summary>
        public RewardInfo CardInfo;

        /// <summary>
        /// 下一次抽卡概率
        /// </summary>
        public int addProbability;
    }
}
