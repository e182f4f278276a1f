/*
 * Handles the Social/pushMessageReply response. On error it only logs the payload error code and
 * the framework errno, and fires nothing, so subscribers get no event for a failure. On success it
 * records the replied socialId and eventId in SocialData, raises UpdataMessageEventArgs for the
 * same pair, and then fires the generic CommonEventArgs.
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
	[MessageHandler(URL = "Social/pushMessageReply")]
	public class PushMessageReplyHandler : ResponsetHandlerBase
	{
		public PushMessageReplyHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<PushMessageReplyResponse> msg = response.GetData<ResponseMessage<PushMessageReplyResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<PushMessageReplyResponse> args = new CommonEventArgs<PushMessageReplyResponse>(msg.errno, msg.errmsg, msg.data);
			if (args.HasError())
			{
				Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno);
			}
			else
			{
				Debug.Log(string.Format("推送短信返回:socialId{0}eventId{1}", args.data.request.socialId, args.data.request.eventId));
				// SocialData is updated before either event fires, so the handlers of both events
				// already see the new message state.
				GameEntry.Data.GetData<DalveTec.Data.SocialData>().UpdataMessageData(args.data.request.socialId, args.data.request.eventId);
				GameEntry.Event.Fire(DalveTec.Events.UpdataMessageEventArgs.EventID, new DalveTec.Events.UpdataMessageEventArgs(args.data.request.socialId, args.data.request.eventId));
				evtComponent.Fire(CommonEventArgs<PushMessageReplyResponse>.EventId, args);
			}
		}
	}
}
