/*
 * Declares the request and response shapes for the dungeon endpoints: syncing progress, starting a
 * run, submitting its result and claiming a first-clear reward. Requests carry their endpoint path
 * in RequestMsg, and responses derive from ResBase and echo their request. The same class names
 * appear under the Level namespace with different fields, so the namespace decides which endpoint
 * a type targets.
 */
using Google.Protobuf;
using GameFramework.Net;
using DalveTec.Network;
using System.Collections.Generic;
using Google.Protobuf.Collections;
namespace DalveTec.Dungeon
{
    /// <summary>
    /// /Dungeon/sync协议
    /// </summary>
    [RequestMsg(URL = "Dungeon/sync")]
    public class SyncRequest
    {
    }

    public class SyncResponse : ResBase
    {
        public SyncRequest request;
        public List<LevelInfo> list;
    }

    /// <summary>
    /// /Dungeon/start协议
    /// </summary>
    [RequestMsg(URL = "Dungeon/start")]
    public class StartRequest
    {
        public int id;
        /// <summary>
        /// Extra card ids sent at start; the result request sends its own appendCards list.
        /// </summary>
        public List<int> appendCards;
    }

    public class StartResponse : ResBase
    {
        public StartRequest request;
        public int viewer;
        public int assistCount;
        public int chatFlushSpeed;
    }

    /// <summary>
    /// /Dungeon/result协议
    /// </summary>
    [RequestMsg(URL = "Dungeon/result")]
    public class ResultRequest
    {
        public int id;
        public int finalViewer;
        public int finalStar;
        public List<int> appendCards;
        public LevelOperationType opType; //操作类型,0为站内信领取,1为普通通关
        public int sweepTime; //扫荡次数
    }

    public class ResultResponse : ResBase
    {
        public ResultRequest request;
        /// <summary>
        /// 剧情关宝箱奖励
        /// </summary>
        public List<RewardInfo> finalReward;

        /// <summary>
        /// 剧情关卡牌EXP加成信息
        /// </summary>
        public List<CardExpInfo> cardExpAddition;
    }

    /// <summary>
    /// /Dungeon/ReceiveFirstReward协议
    /// </summary>
    [RequestMsg(URL = "Dungeon/ReceiveFirstReward")]
    public class ReceiveFirstRewardRequest
    {
        public int id;
    }

    public class ReceiveFirstRewardResponse : ResBase
    {
        public ReceiveFirstRewardRequest request;
        public List<RewardInfo> rewards;
    }

}
