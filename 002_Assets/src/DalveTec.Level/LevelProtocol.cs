/*
 * Declares request and response shapes for the level endpoints: sync, start and result. Unlike the
 * dungeon versions, the start request carries opType, and the result response returns star rewards
 * as LevelStarReward plus a separate storyReward list.
 */
using Google.Protobuf;
using GameFramework.Net;
using DalveTec.Network;
using System.Collections.Generic;
using Google.Protobuf.Collections;
namespace DalveTec.Level
{
/// <summary>
/// /Level/sync协议
/// </summary>
[RequestMsg(URL="Level/sync")]
public class SyncRequest
{
}

public class SyncResponse : ResBase
{
public SyncRequest request;
 public List<LevelInfo> list;
}
/// <summary>
/// /Level/start协议
/// </summary>
[RequestMsg(URL="Level/start")]
public class StartRequest
{
public int id;
 public LevelOperationType opType;//操作类型,0为站内信领取,1为普通通关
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
/// /Level/result协议
/// </summary>
[RequestMsg(URL="Level/result")]
public class ResultRequest
{
public int id;
 public int finalViewer;
 public int finalStar;
 /// <summary>
 /// Extra card ids are sent again with the result, as with start.
 /// </summary>
 public List<int> appendCards;
}

public class ResultResponse : ResBase
{
public ResultRequest request;
 public List<LevelStarReward> finalReward;
 public List<CardExpInfo> cardExpAddition;
 public List<RewardInfo> storyReward;
}

}
