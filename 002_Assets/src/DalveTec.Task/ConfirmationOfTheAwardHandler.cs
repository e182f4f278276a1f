/*
 * Handles the Task/confirmationOfTheAward response. On success it marks the task given by the
 * echoed taskId in TaskData and applies each reward to a data store chosen by reward type. It then
 * sends a full Social sync if any reward had type 3, always queries daily task status, and fires
 * the generic event last. On error it only logs the codes.
 */
using DalveTec;
using DalveTec.Task;
using GameFramework;
using GameFramework.Event;
using GameFramework.Net;
using GarviRio;
using UnityEngine;
using ProtoBuf;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System.Collections.Generic;
using DalveTec.Social;
using DalveTec.Data;
using DalveTec.UI.Common.Public;
using static DalveTec.UI.UIlotteryCard;

namespace DalveTec.Task
{
	[MessageHandler(URL = "Task/confirmationOfTheAward")]
	public class ConfirmationOfTheAwardHandler : ResponsetHandlerBase
	{
		public ConfirmationOfTheAwardHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<ConfirmationOfTheAwardResponse> msg = response.GetData<ResponseMessage<ConfirmationOfTheAwardResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<ConfirmationOfTheAwardResponse> args = new CommonEventArgs<ConfirmationOfTheAwardResponse>(msg.errno, msg.errmsg, msg.data);
			if (args.HasError())
			{
				Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "错误信息：" + args.data.err?.msg + "框架错误码:" + args.errno);
			}
			else
			{
				// Copying into a new list lets a null rewardList behave as an empty one, so the
				// loop simply runs zero times.
				List<RewardInfo> rewards = new List<RewardInfo>();
				if (args.data.rewardList != null)
				{
					rewards.AddRange(args.data.rewardList);
				}
				GameEntry.Data.GetData<TaskData>().ChangedTaskState(args.data.request.taskId);
				bool isSync = false;
				for (int i = 0; i < rewards.Count; i++)
				{
					RewardInfo temp = rewards[i];
					switch (temp.type)
					{
						// Types 1, 2, 5 and 6 update ItemData counts, CardData, RoleData favor and
						// UserData experience respectively. Type 4 and any other type fall to
						// default and are ignored.
						case 1:
							GameEntry.Data.GetData<ItemData>().UpdataItemCount(temp.id, temp.count);
							break;
						case 2:
							GameEntry.Data.GetData<CardData>().AddCard(temp.id, true);
							break;
						case 3:
							isSync = true;//状态点,需要请求传统登录下的三个内容
							break;
						case 5:
							GameEntry.Data.GetData<RoleData>().AddFavorInfoByRoleIdAndAddNum(temp.id, temp.count);
							break;
						case 6:
							GameEntry.Data.GetData<UserData>().AddPlayerExp(temp.count);
							break;
						default:
							break;
					}
				}
				// Only one SyncRequest is sent even when several type 3 rewards arrive, because
				// the flag records only that one was seen.
				if (isSync)
				{
					GameEntry.Net.Send<DalveTec.Social.SyncRequest>(new DalveTec.Social.SyncRequest
					{
						socialType = SocialType.All
					});
				}
				GameEntry.Net.Send<DalveTec.Task.QueryDailyTaskStatusRequest>(new DalveTec.Task.QueryDailyTaskStatusRequest());
				evtComponent.Fire(CommonEventArgs<ConfirmationOfTheAwardResponse>.EventId, args);
			}
		}
	}
}
