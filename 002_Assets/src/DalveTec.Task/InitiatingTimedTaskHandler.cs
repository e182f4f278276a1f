/*
 * Handles the Task/initiatingTimedTask response. An error, meaning a non-null payload err or a
 * nonzero framework errno, is logged under a fixed URL string and nothing else happens. On success
 * a Sync_simpleRequest is sent to the server before the generic event fires.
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
	[MessageHandler(URL = "Task/initiatingTimedTask")]
	public class InitiatingTimedTaskHandler : ResponsetHandlerBase
	{
		public InitiatingTimedTaskHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<InitiatingTimedTaskResponse> msg = response.GetData<ResponseMessage<InitiatingTimedTaskResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<InitiatingTimedTaskResponse> args = new CommonEventArgs<InitiatingTimedTaskResponse>(msg.errno, msg.errmsg, msg.data);
			// This tests data.err and errno directly instead of calling HasError. It reads
			// args.data, so the payload must be present.
			if (args.data.err != null || args.errno != 0)
			{
				Debug.LogWarning("task/initiatingTimedTask错误码:" + args.data.err?.errno + "错误信息：" + args.data.err?.msg + "框架错误码:" + args.errno);
			}
			else
			{
				//第一次请求玩家信息
				GameEntry.Net.Send<Sync_simpleRequest>(new Sync_simpleRequest());//请求玩家信息进行初始化
				evtComponent.Fire(CommonEventArgs<InitiatingTimedTaskResponse>.EventId, args);
			}
		}
	}
}
