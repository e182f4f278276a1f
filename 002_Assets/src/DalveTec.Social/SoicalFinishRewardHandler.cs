/*
 * Handles the Social/soicalFinishReward response. On success it credits favor from the reward list
 * to RoleData, marks the dialog identified by the echoed socialId and socailType in SocialData,
 * and fires the generic event. On error nothing is updated or fired; only the kind of log call
 * differs between the two error branches.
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
	[MessageHandler(URL = "Social/soicalFinishReward")]
	public class SoicalFinishRewardHandler : ResponsetHandlerBase
	{
		public SoicalFinishRewardHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<SoicalFinishRewardResponse> msg = response.GetData<ResponseMessage<SoicalFinishRewardResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<SoicalFinishRewardResponse> args = new CommonEventArgs<SoicalFinishRewardResponse>(msg.errno, msg.errmsg, msg.data);
			if (args.HasError())
			{
				// A nonzero framework errno is logged with errno and errmsg through Debug.Log.
				// Otherwise the error is taken from the payload and logged as a warning. Neither
				// path fires the event.
				if (args.errno != 0)
				{
					Debug.Log(string.Format("协议:{0}框架错误码:{1}错误信息:{2}", URL, args.errno, args.errmsg));
				}
				else
				{
					Debug.LogWarning(URL + "错误码:" + args.data.err?.errno + "框架错误码:" + args.errno);
					return;
				}
			}
			else
			{
				GameEntry.Data.GetData<DalveTec.Data.RoleData>().AddFavorInfoByRewardInfos(args.data.rewardList);
				GameEntry.Data.GetData<DalveTec.Data.SocialData>().ChangedDialogState(args.data.request.socialId, args.data.request.socailType);
				evtComponent.Fire(CommonEventArgs<SoicalFinishRewardResponse>.EventId, args);
			}
		}
	}
}
