/*
 * Handles the User/substitution response, a purchase described by the PayConfig record looked up
 * from the echoed payId. On success it applies the bought item by item_id, removes the cost from
 * ItemData, and fires the generic event. Only after that does it request a player data refresh,
 * and only for the item ids that set isSync. Errors are only logged.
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
using DalveTec.UI.Common.Public;
using DalveTec.Language;
using DalveTec.Data;
using static DalveTec.UI.UIlotteryCard;
using Config;

namespace DalveTec.User
{
	[MessageHandler(URL = "User/substitution")]
	public class SubstitutionHandler : ResponsetHandlerBase
	{
		public SubstitutionHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<SubstitutionResponse> msg = response.GetData<ResponseMessage<SubstitutionResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<SubstitutionResponse> args = new CommonEventArgs<SubstitutionResponse>(msg.errno, msg.errmsg, msg.data);
			if (args.HasError())
			{
				Debug.LogWarning("User/substitution错误码:" + args.data.err?.errno + "错误信息：" + args.data.err?.msg + "框架错误码:" + args.errno);
			}
			else
			{
				PayConfig.Record payRd = PayConfig.FindConfigByid(args.data.request.payId);
				bool isSync = false;
				// Two item ids only set isSync and change no local store. 10011 updates
				// DungeonData for the echoed dungeonId with item_num. Any other id adds item_num
				// to that item in ItemData.
				switch (payRd.item_id)
				{
					case 10010://体力
						isSync = true;//请求玩家信息刷新
						break;
					case 10005://充值钻石
						isSync = true;//请求玩家信息刷新
						break;
					case 10011://副本重置
						GameEntry.Data.GetData<DungeonData>().UpdataDungeonDataById(args.data.request.dungeonId, payRd.item_num);
						break;
					default:
						GameEntry.Data.GetData<ItemData>().UpdataItemCount(payRd.item_id, payRd.item_num);
						break;
				}
				// The cost, pay_price of item pay_type, is removed for every branch, after the
				// purchase has been applied.
				GameEntry.Data.GetData<ItemData>().RemoveItem(payRd.pay_type, payRd.pay_price);
				evtComponent.Fire(CommonEventArgs<SubstitutionResponse>.EventId, args);
				if (isSync)
				{
					GameEntry.Net.Send<Sync_simpleRequest>(new Sync_simpleRequest());//请求玩家信息刷新
				}
			}
		}
	}
}
