/*
 * Handles the Task/queryTimedTask response without touching any data store; the payload is only
 * forwarded to listeners through the generic event. Errors, meaning a non-null payload err or a
 * nonzero framework errno, are logged and not forwarded.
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

namespace DalveTec.Task
{
	[MessageHandler(URL = "Task/queryTimedTask")]
	public class QueryTimedTaskHandler : ResponsetHandlerBase
	{

		public QueryTimedTaskHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<QueryTimedTaskResponse> msg = response.GetData<ResponseMessage<QueryTimedTaskResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<QueryTimedTaskResponse> args = new CommonEventArgs<QueryTimedTaskResponse>(msg.errno, msg.errmsg, msg.data);
			// args.data is dereferenced here, so the payload must be present even on failure.
			if (args.data.err != null || args.errno != 0)
			{
				Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "错误信息：" + args.data.err?.msg + "框架错误码:" + args.errno);
			}
			else
			{
				evtComponent.Fire(CommonEventArgs<QueryTimedTaskResponse>.EventId, args);
			}
		}
	}
}
