/*
 * Handles the Task/receiveVit response. On success it passes the echoed request id to
 * TaskData.GetVitReward, sends a Sync_simpleRequest for player data, and fires the generic event.
 * On error it only logs the payload code and message with the framework errno.
 */
using DalveTec;
using DalveTec.Task;
using DalveTec.User;
using GameFramework;
using GameFramework.Event;
using GameFramework.Net;
using GarviRio;
using UnityEngine;
using ProtoBuf;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace DalveTec.Task
{
	[MessageHandler(URL = "Task/receiveVit")]
	public class ReceiveVitHandler : ResponsetHandlerBase
	{
		public ReceiveVitHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<ReceiveVitResponse> msg = response.GetData<ResponseMessage<ReceiveVitResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<ReceiveVitResponse> args = new CommonEventArgs<ReceiveVitResponse>(msg.errno, msg.errmsg, msg.data);
			if (args.HasError())
			{
				Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "错误信息：" + args.data.err?.msg + "框架错误码:" + args.errno);
			}
			else
			{
				GameEntry.Data.GetData<DalveTec.Data.TaskData>().GetVitReward(args.data.request.id);
				// This is sent only on success, after TaskData has been updated and before the
				// typed event is fired.
				GameEntry.Net.Send<Sync_simpleRequest>(new Sync_simpleRequest());//请求玩家信息进行初始化
				evtComponent.Fire(CommonEventArgs<ReceiveVitResponse>.EventId, args);
			}
		}
	}
}
