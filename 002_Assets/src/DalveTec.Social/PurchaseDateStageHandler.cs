/*
 * Handles the reply to Social/purchaseDateStage. It unwraps the typed response and raises it on
 * the event component as CommonEventArgs carrying the framework errno, errmsg and payload. It does
 * no error check and updates no local data, so listeners must inspect errno themselves.
 */
using DalveTec;
using DalveTec.Social;
using GameFramework;
using GameFramework.Event;
using GameFramework.Net;
using GarviRio;
using UnityEngine;
using ProtoBuf;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace DalveTec.Social
{
	[MessageHandler(URL = "Social/purchaseDateStage")]
	public class PurchaseDateStageHandler : ResponsetHandlerBase
	{
		public PurchaseDateStageHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<PurchaseDateStageResponse> msg = response.GetData<ResponseMessage<PurchaseDateStageResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<PurchaseDateStageResponse> args = new CommonEventArgs<PurchaseDateStageResponse>(msg.errno, msg.errmsg, msg.data);
			evtComponent.Fire(CommonEventArgs<PurchaseDateStageResponse>.EventId, args);
		}
	}
}
