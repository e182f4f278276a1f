/*
 * Declares the request and response shapes for the social endpoints. Sync asks for one SocialType
 * and gets back a SocialInfo. The push requests send events for a social entry by its socialId:
 * message and newsfeed replies send a single eventId, and phone dialogs send a list of eventIds.
 * The finish-reward and date-stage completion requests return reward lists, and purchasing a date
 * stage returns the updated DateInfo. Each response derives from ResBase and echoes its request.
 */
using Google.Protobuf;
using GameFramework.Net;
using DalveTec.Network;
using System.Collections.Generic;
using Google.Protobuf.Collections;

namespace DalveTec.Social
{
    /// <summary>
    /// /Social/sync协议
    /// </summary>
    [RequestMsg(URL = "Social/sync")]
    public class SyncRequest
    {
        public SocialType socialType;
    }

    public class SyncResponse : ResBase
    {
        public SyncRequest request;
        public SocialInfo data;
    }

    /// <summary>
    /// /Social/pushMessageReply协议
    /// </summary>
    [RequestMsg(URL = "Social/pushMessageReply")]
    public class PushMessageReplyRequest
    {
        public int socialId;
        /// <summary>
        /// One event id per call here; PushPhoneDialogRequest sends several at once.
        /// </summary>
        public string eventId;
    }

    public class PushMessageReplyResponse : ResBase
    {
        public PushMessageReplyRequest request;
    }

    /// <summary>
    /// /Social/pushNewsfeedReply协议
    /// </summary>
    [RequestMsg(URL = "Social/pushNewsfeedReply")]
    public class PushNewsfeedReplyRequest
    {
        public int socialId;
        public string eventId;
    }

    public class PushNewsfeedReplyResponse : ResBase
    {
        public PushNewsfeedReplyRequest request;
    }

    /// <summary>
    /// /Social/pushPhoneDialog协议
    /// </summary>
    [RequestMsg(URL = "Social/pushPhoneDialog")]
    public class PushPhoneDialogRequest
    {
        public int socialId;
        public List<string> eventIds;
    }

    public class PushPhoneDialogResponse : ResBase
    {
        public PushPhoneDialogRequest request;
    }

    /// <summary>
    /// /Social/soicalFinishReward协议
    /// </summary>
    [RequestMsg(URL = "Social/soicalFinishReward")]
    public class SoicalFinishRewardRequest
    {
        public SocialType socailType;
        /// <summary>
        /// The reward request names both the social type and the entry id.
        /// </summary>
        public int socialId;
    }

    public class SoicalFinishRewardResponse : ResBase
    {
        public SoicalFinishRewardRequest request;
        public List<RewardInfo> rewardList;
    }

    /// <summary>
    /// /Social/finishCardPreEvent协议 约会前置事件
    /// </summary>
    [RequestMsg(URL = "Social/finishCardPreEvent")]
    public class FinishCardPreEventRequest
    {
        public int cardId;
        /// <summary>
        /// Ties a card to a date id; the response carries nothing but the echoed request.
        /// </summary>
        public int dateId;
    }

    public class FinishCardPreEventResponse : ResBase
    {
        public FinishCardPreEventRequest request;
    }

    /// <summary>
    /// /Social/finishDateStage协议
    /// </summary>
    [RequestMsg(URL = "Social/finishDateStage")]
    public class FinishDateStageRequest
    {
        public int dateId;
        public int stageId;
    }

    public class FinishDateStageResponse : ResBase
    {
        public FinishDateStageRequest request;
        public List<RewardInfo> rewards;
    }

    /// <summary>
    /// /Social/purchaseDateStage协议
    /// </summary>
    [RequestMsg(URL = "Social/purchaseDateStage")]
    public class PurchaseDateStageRequest
    {
        public int dateId;
        /// <summary>
        /// Same dateId and stageId pair as FinishDateStageRequest, but the response returns the
        /// DateInfo instead of rewards.
        /// </summary>
        public int stageId;
    }

    public class PurchaseDateStageResponse : ResBase
    {
        public PurchaseDateStageRequest request;
        public DateInfo date;
    }
}
