/*
 * Handles the User/pushGuideStep response by forwarding it as the generic CommonEventArgs when
 * HasError is false. Otherwise it logs the payload error code and the framework errno and fires
 * nothing. No data store is touched, so only listeners of the typed event learn of a success.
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

namespace DalveTec.User
{
	[MessageHandler(URL = "User/pushGuideStep")]
	public class PushGuideStepHandler : ResponsetHandlerBase
	{
		public PushGuideStepHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<PushGuideStepResponse> msg = response.GetData<ResponseMessage<PushGuideStepResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<PushGuideStepResponse> args = new CommonEventArgs<PushGuideStepResponse>(msg.errno, msg.errmsg, msg.data);
			if (args.HasError())
			{
				Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno);
			}
			else
			{
				evtComponent.Fire(CommonEventArgs<PushGuideStepResponse>.EventId, args);
			}
		}
	}
}
