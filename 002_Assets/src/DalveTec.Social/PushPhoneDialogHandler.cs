/*
 * Handles the Social/pushPhoneDialog response without changing any stored data. On success it
 * raises a parameterless UpdataPhoneEventArgs and then the generic CommonEventArgs carrying the
 * payload. On error it only logs the codes and fires neither event.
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
	[MessageHandler(URL = "Social/pushPhoneDialog")]
	public class PushPhoneDialogHandler : ResponsetHandlerBase
	{

		public PushPhoneDialogHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<PushPhoneDialogResponse> msg = response.GetData<ResponseMessage<PushPhoneDialogResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<PushPhoneDialogResponse> args = new CommonEventArgs<PushPhoneDialogResponse>(msg.errno, msg.errmsg, msg.data);
			if (args.HasError())
			{
				Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno);
			}
			else
			{
				// UpdataPhoneEventArgs is built with no arguments, so it carries no ids. It is
				// raised before the typed event that holds the response.
				GameEntry.Event.Fire(DalveTec.Events.UpdataPhoneEventArgs.EventID, new DalveTec.Events.UpdataPhoneEventArgs());

				evtComponent.Fire(CommonEventArgs<PushPhoneDialogResponse>.EventId, args);
			}
		}
	}
}
