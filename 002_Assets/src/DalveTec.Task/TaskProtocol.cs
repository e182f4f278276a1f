/*
 * Declares the request and response shapes for the task endpoints: confirming receipt, timed
 * tasks, sign-in, daily task status, award confirmation and the Vit calls. Several requests have
 * no fields at all; the others name a task or entry by id. Responses derive from ResBase, echo
 * their request and add reward lists, timer data or task states. Timed tasks use two calls:
 * initiatingTimedTask sends a taskId and timeId, and queryTimedTask returns those ids with an end
 * timestamp in seconds. DrawCardHandler sends QueryDailyTaskStatusRequest after every draw reply.
 */
using System;
using Google.Protobuf;
using GameFramework.Net;
using DalveTec.Network;

using System.Collections.Generic;
using Google.Protobuf.Collections;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using UnityGameFramework.Runtime;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.UI.Menu;
using DalveTec.UI.MenuCommon;
using DalveTec.UI.Story;
using Object = UnityEngine.Object;

namespace DalveTec.Task
{
    /// <summary>
    /// /Task/confirmReceive协议
    /// </summary>
    [RequestMsg(URL = "Task/confirmReceive")]
    public class ConfirmReceiveRequest
    {
    }

    public class ConfirmReceiveResponse : ResBase
    {
        public ConfirmReceiveRequest request;
        public List<RewardInfo> rewardList;
    }

    /// <summary>
    /// /Task/queryTimedTask协议
    /// </summary>
    [RequestMsg(URL = "Task/queryTimedTask")]
    public class QueryTimedTaskRequest
    {
    }

    public class QueryTimedTaskResponse : ResBase
    {
        public QueryTimedTaskRequest request;
    
        /// <summary>
        /// 任务外键id
        /// </summary>
        public int taskId;
        /// <summary>
        /// 触发倒计时的外键Id
        /// </summary>
        public int timeId;
        /// <summary>
        ///到期时间戳(秒)
        /// </summary>
        public long endTime;
    }

    /// <summary>
    /// /Task/initiatingTimedTask协议
    /// </summary>
    [RequestMsg(URL = "Task/initiatingTimedTask")]
    public class InitiatingTimedTaskRequest
    {
        /// <summary>
        /// 任务外键id
        /// </summary>
        public int taskId;
        /// <summary>
        /// 触发倒计时的外键Id
        /// </summary>
        public int timeId;
    }

    public class InitiatingTimedTaskResponse : ResBase
    {
        public InitiatingTimedTaskRequest request;
    }
    
    /// <summary>
    /// /Task/initiatingSingInTask协议
    /// </summary>
    [RequestMsg(URL = "Task/initiatingSingInTask")]
    public class InitiatingSingInTaskRequest
    {
    }

    public class InitiatingSingInTaskResponse : ResBase
    {
        public InitiatingSingInTaskRequest request;
 
        /// <summary>
        /// Sign-in rewards arrive in two lists: general rewards here and card rewards in cardList.
        /// </summary>
        public List<RewardInfo> rewardList;
        /// <summary>
        /// 卡片奖励
        /// </summary>
        public List<RewardInfo> cardList;
    }
    
    /// <summary>
    /// /Task/queryDailyTaskStatus协议
    /// </summary>
    [RequestMsg(URL = "Task/queryDailyTaskStatus")]
    public class QueryDailyTaskStatusRequest
    {
    }

    public class QueryDailyTaskStatusResponse : ResBase
    {
        public QueryDailyTaskStatusRequest request;
        public int                   cycleActivity;
        public int                   diurnalActivity;
        /// <summary>
        /// Per-task states come back together with the two activity totals in a single reply.
        /// </summary>
        public List<TaskState>       taskStates;
    }
    
    /// <summary>
    /// /Task/confirmationOfTheAward协议
    /// </summary>
    [RequestMsg(URL = "Task/confirmationOfTheAward")]
    public class ConfirmationOfTheAwardRequest
    {
        /// <summary>
        /// Names the task whose award is being confirmed; rewards come back in rewardList.
        /// </summary>
        public int       taskId;
    }

    public class ConfirmationOfTheAwardResponse : ResBase
    {
        
        public ConfirmationOfTheAwardRequest request;
        public List<RewardInfo> rewardList;
    }
    
    /// <summary>
    /// /Task/queryReceiveVit协议
    /// </summary>
    [RequestMsg(URL = "Task/queryReceiveVit")]
    public class QueryReceiveVitRequest
    {
    }

    public class QueryReceiveVitResponse : ResBase
    {
        public QueryReceiveVitRequest request;
        public List<int> dailyVitList;
    }
    
    /// <summary>
    /// /Task/receiveVit协议
    /// </summary>
    [RequestMsg(URL = "Task/receiveVit")]
    public class ReceiveVitRequest
    {
        /// <summary>
        /// Takes a single id; the response only echoes the request.
        /// </summary>
        public int id;
    }

    public class ReceiveVitResponse : ResBase
    {
        public ReceiveVitRequest request;
    }
}
