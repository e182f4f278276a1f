/*
 * Declares the request and response shapes for the user endpoints. User/sync returns the full
 * player snapshot of items, cards, levels, user info, roles, custom data and dungeon area data.
 * sync_simple returns only the UserInfo and is requested by DrawCardHandler after each draw.
 * syncServerTime returns a server timestamp, pushGuideStep reports a guide id and step, and
 * syncCustom sends the client's custom data list. queryPurchaseStatus returns a purchase count and
 * payId for a store entry and dungeon, and substitution sends storeId, payId and dungeonId.
 */
using Google.Protobuf;
using GameFramework.Net;
using DalveTec.Network;
using System.Collections.Generic;
using Google.Protobuf.Collections;
namespace DalveTec.User
{
    /// <summary>
    /// /User/sync协议
    /// </summary>
    [RequestMsg(URL = "User/sync")]
    public class SyncRequest
    {
    }

    public class SyncResponse : ResBase
    {
        public SyncRequest request;
        public List<ItemInfo> itemData;
        public List<CardInfo> cardData;
        public List<LevelInfo> levelData;
        public UserInfo UserData;
        public List<RoleInfo> roleData;
        public List<CustomInfo> customData;

        /// <summary>
        /// 区域选择数据
        /// </summary>
        public List<LevelInfo> dungeonData;
    }

    /// <summary>
    /// /User/syncServerTime协议
    /// </summary>
    [RequestMsg(URL = "User/syncServerTime")]
    public class SyncServerTimeRequest
    {
    }

    public class SyncServerTimeResponse : ResBase
    {
        public SyncServerTimeRequest request;
        public long timeStamp;
    }

    /// <summary>
    /// /User/sync_simple协议
    /// </summary>
    [RequestMsg(URL = "User/sync_simple")]
    public class Sync_simpleRequest
    {
    }

    public class Sync_simpleResponse : ResBase
    {
        public Sync_simpleRequest request;
        public UserInfo UserData;
    }

    /// <summary>
    /// /User/pushGuideStep协议
    /// </summary>
    [RequestMsg(URL = "User/pushGuideStep")]
    public class PushGuideStepRequest
    {
        public int guideId;
        public int stepId;
    }

    public class PushGuideStepResponse : ResBase
    {
        public PushGuideStepRequest request;
    }

    /// <summary>
    /// /User/syncCustom协议
    /// </summary>
    [RequestMsg(URL = "User/syncCustom")]
    public class SyncCustomRequest
    {
        /// <summary>
        /// The client's whole custom data list is sent; the response only echoes it.
        /// </summary>
        public List<CustomInfo> data;
    }

    public class SyncCustomResponse : ResBase
    {
        public SyncCustomRequest request;
    }

    /// <summary>
    /// /User/queryPurchaseStatus协议
    /// </summary>
    [RequestMsg(URL = "User/queryPurchaseStatus")]
    public class QueryPurchaseStatusRequest
    {
        public int storeId;
        public int dungeonId;
    }

    public class QueryPurchaseStatusResponse : ResBase
    {
        public QueryPurchaseStatusRequest request;
        public int currentPurchaseTimes;
        public int payId;
    }

    /// <summary>
    /// /User/substitution协议
    /// </summary>
    [RequestMsg(URL = "User/substitution")]
    public class SubstitutionRequest
    {
        public int storeId;
        public int payId;
        public int dungeonId;
    }

    public class SubstitutionResponse : ResBase
    {
        public SubstitutionRequest request;
    }

}
