/*
 * Handles the Social/sync response, which ConfirmationOfTheAwardHandler requests when an award
 * contains a type 3 reward. On success the whole SyncResponse goes to
 * SocialData.AddAllDialogInfoData before the generic event fires. On error only the codes are
 * logged.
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
	[MessageHandler(URL = "Social/sync")]
	public class SyncHandler : ResponsetHandlerBase
	{
		public SyncHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<SyncResponse> msg = response.GetData<ResponseMessage<SyncResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<SyncResponse> args = new CommonEventArgs<SyncResponse>(msg.errno, msg.errmsg, msg.data);
			if (args.HasError())
			{
				Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno);
			}
			else
			{
				// This runs before Fire, so event listeners read a SocialData that already holds
				// the synced dialogs.
				GameEntry.Data.GetData<DalveTec.Data.SocialData>().AddAllDialogInfoData(msg.data);
				evtComponent.Fire(CommonEventArgs<SyncResponse>.EventId, args);
			}
		}
	}
}
