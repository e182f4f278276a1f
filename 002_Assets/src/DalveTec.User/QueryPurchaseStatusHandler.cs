/*
 * Handles the User/queryPurchaseStatus response by wrapping errno, errmsg and payload in
 * CommonEventArgs and firing it unconditionally. Nothing is logged or stored here, so every reply,
 * including failed ones, reaches listeners. Listeners must check errno and the payload before
 * using the data.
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
	[MessageHandler(URL = "User/queryPurchaseStatus")]
	public class QueryPurchaseStatusHandler : ResponsetHandlerBase
	{
		public QueryPurchaseStatusHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<QueryPurchaseStatusResponse> msg = response.GetData<ResponseMessage<QueryPurchaseStatusResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<QueryPurchaseStatusResponse> args = new CommonEventArgs<QueryPurchaseStatusResponse>(msg.errno, msg.errmsg, msg.data);
			evtComponent.Fire(CommonEventArgs<QueryPurchaseStatusResponse>.EventId, args);
		}
	}
}
