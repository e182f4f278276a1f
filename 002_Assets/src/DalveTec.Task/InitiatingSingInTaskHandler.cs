/*
 * Handles the Task/initiatingSingInTask response. If the framework errno is nonzero or the payload
 * has an error, it logs and returns without touching any data. Otherwise each reward is applied to
 * its data store and queued as a public tip, each type 2 card-list entry is queued as a card
 * notice, the user's sign-in state is set to 0, and the generic event fires.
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
using System.Collections.Generic;
using DalveTec.Data;
using System;
using static DalveTec.UI.UIlotteryCard;
using DalveTec.Language;
using DalveTec.UI.Common.Public;
using Config;

namespace DalveTec.Task
{
	[MessageHandler(URL = "Task/initiatingSingInTask")]
	public class InitiatingSingInTaskHandler : ResponsetHandlerBase
	{
		public InitiatingSingInTaskHandler() : base()
		{

		}

		public override void Handle(object sender, ResponseEventArgs response)
		{
			ResponseMessage<InitiatingSingInTaskResponse> msg = response.GetData<ResponseMessage<InitiatingSingInTaskResponse>>();
			//...处理消息报文
			UnityGameFramework.Runtime.EventComponent evtComponent = GameEntry.Event;
			CommonEventArgs<InitiatingSingInTaskResponse> args = new CommonEventArgs<InitiatingSingInTaskResponse>(msg.errno, msg.errmsg, msg.data);
			// Unlike the handlers that call HasError, this tests errno and data.err directly. It
			// dereferences args.data, so the payload must not be null.
			if (args.errno != 0 || (args.data.err != null && args.data.err != null))
			{
				Debug.Log("InitiatingSingInTaskResponse  Error" + args.data.err?.msg);
				return;
			}
			List<RewardInfo> rewards = new List<RewardInfo>();
			if (args.data.rewardList != null)
			{
				rewards.AddRange(args.data.rewardList);
			}

			for (int i = 0; i < rewards.Count; i++)
			{
				// noticeContent starts empty for each reward. Only types 1 and 2 fill it, using
				// the config name formatted into the sign_in_reward text with the count. AddNotice
				// is still called for every reward.
				String noticeContent = string.Empty;
				RewardInfo temp = rewards[i];
				switch (temp.type)
				{
					case 1:
						GameEntry.Data.GetData<ItemData>().UpdataItemCount(temp.id, temp.count);
						ItemConfig.Record itemRecord = ItemConfig.FindConfigByid(temp.id);
						noticeContent = LanguageManager.GetLanguage("sign_in_reward", true, LanguageManager.GetLanguage(itemRecord.name, true), temp.count);
						break;
					case 2:
						CardData cardData = GameEntry.Data.GetData<CardData>();
						cardData.AddCard(temp.id, true);
						CardConfig.Record cardRd = CardConfig.FindConfigByid(temp.id);
						noticeContent = LanguageManager.GetLanguage("sign_in_reward", true, LanguageManager.GetLanguage(cardRd.name, true), temp.count);
						break;
					case 3:
						break;
					case 5:
						GameEntry.Data.GetData<RoleData>().AddFavorInfoByRoleIdAndAddNum(temp.id, temp.count);
						break;
					case 6:
						GameEntry.Data.GetData<UserData>().AddPlayerExp(temp.count);
						break;
					default:
						break;
				}
				GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, noticeContent);
			}
			// cardList is used without a null test, unlike rewardList. Each type 2 entry keeps
			// only its id and gets fixed level, stage and star of 1, with m_isNew set to false.
			if (args.data.cardList.Count > 0)
			{
				for (int i = 0; i < args.data.cardList.Count; i++)
				{
					if (args.data.cardList[i].type == 2)
					{
						GameNotice.Instance.AddNotice(GameNotice.NoticeType.Card, new LotteryCardInfo()
						{
							m_cardinfo = new CardInfo
							{
								id = args.data.cardList[i].id,
								level = 1,
								stage = 1,
								star = 1
							},
							m_isNew = false
						});
					}
				}
			}
			UserData userData = GameEntry.Data.GetData<UserData>();
			// m_signState is set to 0 only on the success path, and before the event fires, so
			// listeners already see the updated state.
			userData.m_signState = 0;
			evtComponent.Fire(CommonEventArgs<InitiatingSingInTaskResponse>.EventId, args);
		}
	}
}
