/*
 * Handles the Task/queryReceiveVit response. On success it passes the whole payload to
 * TaskData.UpdateReceiveVit and then fires the generic event, so listeners see the stored state.
 * On error it logs the payload code and message together with the framework errno, and fires
 * nothing.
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
using DalveTec.Data;

namespace DalveTec.Task
{
	[MessageHandler(URL = "Task/queryReceiveVit")]
	public class QueryReceiveVitHandler : ResponsetHandlerBase
	{
		public QueryReceiveVitHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<QueryReceiveVitResponse> msg = response.GetData<ResponseMessage<QueryReceiveVitResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<QueryReceiveVitResponse> args = new CommonEventArgs<QueryReceiveVitResponse>(msg.errno, msg.errmsg, msg.data);
			// Because failures fire nothing, a caller waiting on this event receives no signal
			// when the query fails.
			if (args.HasError())
			{
				Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "错误信息：" + args.data.err?.msg + "框架错误码:" + args.errno);
			}
			else
			{
				GameEntry.Data.GetData<TaskData>().UpdateReceiveVit(args.data);
				evtComponent.Fire(CommonEventArgs<QueryReceiveVitResponse>.EventId, args);
			}
		}
	}
}
