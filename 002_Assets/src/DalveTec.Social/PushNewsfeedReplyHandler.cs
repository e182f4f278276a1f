/*
 * Handles the Social/pushNewsfeedReply response. Failures are only logged with the payload and
 * framework error codes. On success the echoed request's socialId and eventId are written into
 * SocialData through UpdataNewfeedData, and then the generic CommonEventArgs fires.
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
	[MessageHandler(URL = "Social/pushNewsfeedReply")]
	public class PushNewsfeedReplyHandler : ResponsetHandlerBase
	{
		public PushNewsfeedReplyHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<PushNewsfeedReplyResponse> msg = response.GetData<ResponseMessage<PushNewsfeedReplyResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<PushNewsfeedReplyResponse> args = new CommonEventArgs<PushNewsfeedReplyResponse>(msg.errno, msg.errmsg, msg.data);
			if (args.HasError())
			{
				Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno);
			}
			else
			{
				// The ids come from args.data.request, the request echoed back inside the
				// response. The store is updated before the event, so listeners already read the
				// new newsfeed state.
				GameEntry.Data.GetData<DalveTec.Data.SocialData>().UpdataNewfeedData(args.data.request.socialId, args.data.request.eventId);

				evtComponent.Fire(CommonEventArgs<PushNewsfeedReplyResponse>.EventId, args);
			}
		}
	}
}
