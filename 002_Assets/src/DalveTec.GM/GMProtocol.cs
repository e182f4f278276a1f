/*
 * Declares the GM/cmd request, which sends one command string, and its response, which returns
 * item, card, level and user data.
 */
using Google.Protobuf;
using GameFramework.Net;
using DalveTec.Network;
using System.Collections.Generic;
using Google.Protobuf.Collections;

namespace DalveTec.GM
{
/// <summary>
/// /GM/cmd协议
/// </summary>
[RequestMsg(URL="GM/cmd")]
public class CmdRequest
{
public string cmd;
}

public class CmdResponse : ResBase
{
public CmdRequest request;
 public List<ItemInfo> itemData;
 public List<CardInfo> cardData;
 public List<LevelInfo> levelData;
 public UserInfo UserData;
}

}
