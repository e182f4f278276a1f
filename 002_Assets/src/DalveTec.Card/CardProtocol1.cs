/*
 * Handles the card synthesis, card draw and draw chance purchase replies. Each builds a
 * CommonEventArgs from the reply and fires it under that payload type's event id. On success,
 * synthesis also tells the player about any leftover item, adds the returned card and item to
 * CardData and ItemData, and fires CompoundResolveItemEventArgs before the common event. On
 * failure it only logs and returns, so no common event is fired. A draw reply, whatever its error
 * state, triggers a User/sync_simple request before its event fires and a daily task status
 * request after.
 */
using Google.Protobuf;
using GameFramework.Net;
using DalveTec.Network;
using Config;
using GameFramework.Event;
using UnityEngine;
using UnityGameFramework.Runtime;
using GarviRio;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Google.Protobuf.Protocol;
using DalveTec.Language;
using DalveTec.UI.MenuCommon;

namespace DalveTec.Card
{
    /// <summary>
    /// /Card/buyDrawCardChance协议 购买抽卡晋升概率
    /// </summary>
    [MessageHandler(URL = "Card/buyDrawCardChance")]
    public class BuyDrawCardChanceHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var rsp = response.GetData<ResponseMessage<BuyDrawCardChanceResponse>>();

            UnityGameFramework.Runtime.EventComponent gameEvent = GameEntry.Event;

            gameEvent.Fire(this, CommonEventArgs<BuyDrawCardChanceResponse>.EventId,
                new CommonEventArgs<BuyDrawCardChanceResponse>(rsp.errno, rsp.errmsg, rsp.data));
        }
    }

    
    /// <summary>
    /// /Card/cardSynthesis协议 卡片合成
    /// </summary>
    [MessageHandler(URL = "Card/cardSynthesis")]
    public class CardSynthesisHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var rsp = response.GetData<ResponseMessage<CardSynthesisResponse>>();

            UnityGameFramework.Runtime.EventComponent gameEvent = GameEntry.Event;

            var commonEventArgs = new CommonEventArgs<CardSynthesisResponse>(rsp.errno, rsp.errmsg, rsp.data);
            
            // HasError covers both the framework errno and the err inside the payload.
            if (commonEventArgs.HasError())
            {
                // Logs both codes: the payload's own err code first, then the framework errno.
                Debug.LogWarning(this.URL + "错误码:" + commonEventArgs.data.err?.errno+"框架错误码:"+commonEventArgs.errno);
                // Returning here skips the event at the end, so subscribers to
                // CardSynthesisResponse never hear about a failed synthesis.
                return;
            }else
            {
                if (commonEventArgs.data.itemInfo != null)
                {
                    var c = ItemConfig.FindConfigByid(commonEventArgs.data.itemInfo.id);
                    // The notice text takes the item count as its first parameter and, as its
                    // second, the localized item name looked up from ItemConfig by item id.
                    UI.Common.Public.GameNotice.Instance.AddNotice(
                        UI.Common.Public.GameNotice.NoticeType.PublicTip,
                        LanguageManager.GetLanguage("Redundant_Menory_Fragment",
                            param: new object[] {commonEventArgs.data.itemInfo.count,
                                LanguageManager.GetLanguage(c.name)}));
                }
                
                //刷新卡牌数据
                var eed_CardData = GameEntry.Data.GetData<CardData>();
                eed_CardData.AddCard(commonEventArgs.data.card, true);
                //刷新物品数据
                var eed_ItemData = GameEntry.Data.GetData<ItemData>();
                eed_ItemData.AddItem(commonEventArgs.data.itemInfo);
                //合成分解
                GameEntry.Event.Fire(this,CompoundResolveItemEventArgs.EventID,
                    new CompoundResolveItemEventArgs(commonEventArgs.data.card,commonEventArgs.data.itemInfo));
            }
            
            gameEvent.Fire(this, CommonEventArgs<CardSynthesisResponse>.EventId,
                commonEventArgs);
        }
    }

        
    /// <summary>
    /// /Card/drawCard协议  
    /// </summary>
    [MessageHandler(URL = "Card/drawCard")]
    public class DrawCardHandler : ResponsetHandlerBase
    {
        public override void Handle(object sender, ResponseEventArgs response)
        {
            var rsp = response.GetData<ResponseMessage<DrawCardResponse>>();

            UnityGameFramework.Runtime.EventComponent gameEvent = GameEntry.Event;
            var e = new CommonEventArgs<DrawCardResponse>(rsp.errno, rsp.errmsg, rsp.data);

            // The sync request is sent before the draw event fires, and no error is checked first.
            GameEntry.Net.Send(new User.Sync_simpleRequest());
            gameEvent.Fire(this, CommonEventArgs<DrawCardResponse>.EventId,e);

            //请求任务数据
            GameEntry.Net.Send(new Task.QueryDailyTaskStatusRequest());
        }
    }
}
