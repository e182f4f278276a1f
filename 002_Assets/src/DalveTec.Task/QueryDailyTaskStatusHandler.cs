/*
 * Handles the Task/queryDailyTaskStatus response, which ConfirmationOfTheAwardHandler requests
 * after every successful award. On success the whole payload is handed to TaskData.UpdateTaskData
 * and then the generic event fires. Errors are only logged with the payload code, the payload
 * message and the framework errno.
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
	[MessageHandler(URL = "Task/queryDailyTaskStatus")]
	public class QueryDailyTaskStatusHandler : ResponsetHandlerBase
	{
		public QueryDailyTaskStatusHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<QueryDailyTaskStatusResponse> msg = response.GetData<ResponseMessage<QueryDailyTaskStatusResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<QueryDailyTaskStatusResponse> args = new CommonEventArgs<QueryDailyTaskStatusResponse>(msg.errno, msg.errmsg, msg.data);
			if (args.HasError())
			{
				Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "错误信息：" + args.data.err?.msg + "框架错误码:" + args.errno);

			}
			else
			{
				// TaskData is updated before Fire, so listeners read the new task status.
				GameEntry.Data.GetData<TaskData>().UpdateTaskData(args.data);
				evtComponent.Fire(CommonEventArgs<QueryDailyTaskStatusResponse>.EventId, args);
			}
		}
	}
}
