/*
 * Runs the two-step store purchase flow over network events. InquireBuy sends a purchase-status
 * query. Its response handler checks for errors and for the store's purchase limit, then opens an
 * OK/Cancel dialog showing price, currency, amount and purchase count. Confirming sends a
 * SubstitutionRequest, and the substitution response shows a success toast. Init must run before
 * any request so both responses are heard, and Clean removes the same two handlers.
 */
using Config;
using GameFramework.Event;
using GarviRio;
using UnityGameFramework.Runtime;
using DalveTec.Data;
using DalveTec.Language;
using DalveTec.UI;
using DalveTec.UI.Common.Public;
using DalveTec.User;

namespace DalveTec.Buy
{
    public class BuyComponent : GameFrameworkComponent
    {
        #region 初始化与清除

        internal void Init()
        {
            //订阅查询是否可以支付响应
            GameEntry.Event.Subscribe(CommonEventArgs<QueryPurchaseStatusResponse>.EventId, OnQueryPurchaseStatusResponse);
            //订阅支付响应
            GameEntry.Event.Subscribe(CommonEventArgs<SubstitutionResponse>.EventId, OnSubstitutionResponse);
        }

        internal void Clean()
        {
            //取消订阅查询是否可以支付响应
            GameEntry.Event.Unsubscribe(CommonEventArgs<QueryPurchaseStatusResponse>.EventId, OnQueryPurchaseStatusResponse);
            //取消订阅支付响应
            GameEntry.Event.Unsubscribe(CommonEventArgs<SubstitutionResponse>.EventId, OnSubstitutionResponse);
        }
        #endregion

        #region 功能

        /// <summary>
        /// 事件  查询是否可购买响应
        /// </summary>
        private void OnQueryPurchaseStatusResponse(object sender, GameEventArgs e)
        {
            CommonEventArgs<QueryPurchaseStatusResponse> ne = e as CommonEventArgs<QueryPurchaseStatusResponse>;
            // A server error object or a nonzero framework errno stops here with a warning, and no
            // dialog opens.
            if (ne.data.err != null || ne.errno != 0)
            {
                UnityEngine.Debug.LogWarning("User/queryPurchaseStatus错误码:" + ne.data.err?.errno + "错误信息：" + ne.data.err?.msg + "框架错误码:" + ne.errno);
                return;
            }
            // The store id echoed back in the response's request selects which limit to check.
            StoreConfig.Record storeConfig = StoreConfig.FindConfigByid(ne.data.request.storeId);
            //判断次数是否到达上限
            if (storeConfig.limit_num == ne.data.currentPurchaseTimes)
            {
                // Only an exact match between purchases made and limit_num blocks here; a tip is
                // shown instead of the dialog.
                GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("bug_limit"));
                return;
            }
            // payId comes from the server. pay_type is read as an item id, giving the currency
            // whose name the dialog shows.
            PayConfig.Record payConfig = PayConfig.FindConfigByid(ne.data.payId);
            ItemConfig.Record itemConfig1 = ItemConfig.FindConfigByid(payConfig.item_id);
            ItemConfig.Record itemConfig2 = ItemConfig.FindConfigByid(payConfig.pay_type);

            string itemName = LanguageManager.GetLanguage(itemConfig1.name);
            string moneyName = LanguageManager.GetLanguage(itemConfig2.name);
            // Copied out so the OK callback sends the ids from this response.
            int storeId = ne.data.request.storeId;
            int dungeonId = ne.data.request.dungeonId;
            int payId = ne.data.payId;

            GameEntry.UI.OpenUIForm<UIDialogOkCancle>
            (
                UIGroup.Popup,
                false,
                new UIDialogOkCancle.DialogData("buy_tips", payConfig.pay_price, moneyName, payConfig.item_num, itemName, ne.data.currentPurchaseTimes, storeConfig.limit_num)
                {
                    onOK = () => {
                        bool showPurchase = true;
                        // Items 10010, 10011 and 10005 skip the balance check and always go ahead.
                        // Any other item passes the currency item id and pay_price to ItemData. A
                        // false result shows the buy_failure toast with the item name, and nothing
                        // is sent.
                        switch (payConfig.item_id)
                        {
                            case 10010:
                            case 10011:
                            case 10005:
                                showPurchase = true;
                                break;
                            default:
                                showPurchase = GameEntry.Data.GetData<ItemData>().CheckItemCountById(itemConfig2.id, payConfig.pay_price);
                                break;
                        }
                        if (!showPurchase)
                        {
                            string toast = LanguageManager.GetLanguage("buy_failure", LanguageManager.GetLanguage(itemConfig1.name));
                            GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, toast);
                            return;
                        }

                        // Sent only from the OK callback, after the player confirms.
                        SubstitutionRequest request = new SubstitutionRequest();
                        request.storeId = storeId;
                        request.payId = payId;
                        request.dungeonId = dungeonId;
                        GameEntry.Net.Send(request);
                    },
                }
            );
        }

        /// <summary>
        /// 事件  购买响应
        /// </summary>
        private void OnSubstitutionResponse(object sender, GameEventArgs e)
        {
            CommonEventArgs<SubstitutionResponse> ne = e as CommonEventArgs<SubstitutionResponse>;
            // On error only a warning is logged, so no success toast appears.
            if (ne.HasError())
            {
                UnityEngine.Debug.LogWarning("User/substitution错误码:" + ne.data.err?.errno + "错误信息：" + ne.data.err?.msg + "框架错误码:" + ne.errno);
                return;
            }
            // The item and amount come from the echoed request's payId.
            PayConfig.Record payConfig = PayConfig.FindConfigByid(ne.data.request.payId);
            ItemConfig.Record itemConfig = ItemConfig.FindConfigByid(payConfig.item_id);
            string toast = LanguageManager.GetLanguage("buy_succeed", payConfig.item_num, LanguageManager.GetLanguage(itemConfig.name));
            //通知客户端购买成功
            GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, toast);
            UnityEngine.Debug.Log("购买成功");
        }
        #endregion

        #region 请求发送
        /// <summary>
        /// 请求询问是否可购买
        /// </summary>
        internal void InquireBuy(int storeId, int dungeonId = 0)
        {
            // dungeonId defaults to 0 and is carried through the status response into the later
            // SubstitutionRequest.
            QueryPurchaseStatusRequest request = new QueryPurchaseStatusRequest();
            request.storeId = storeId;
            request.dungeonId = dungeonId;
            GameEntry.Net.Send(request);
        }
        #endregion
    }
}
