/*
 * Handles the Task/confirmReceive response by wrapping errno, errmsg and payload in
 * CommonEventArgs and firing it on the event component. There is no error check and no data
 * update, so every response, failed or not, reaches listeners, who must test errno and the payload
 * themselves.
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
	[MessageHandler(URL = "Task/confirmReceive")]
	public class ConfirmReceiveHandler : ResponsetHandlerBase
	{
		public ConfirmReceiveHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<ConfirmReceiveResponse> msg = response.GetData<ResponseMessage<ConfirmReceiveResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<ConfirmReceiveResponse> args = new CommonEventArgs<ConfirmReceiveResponse>(msg.errno, msg.errmsg, msg.data);
			evtComponent.Fire(CommonEventArgs<ConfirmReceiveResponse>.EventId, args);
		}
	}
}
