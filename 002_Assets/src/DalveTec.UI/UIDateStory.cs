/*
 * Shows one date's screen: the role's name and favor grade, the date's picture and name, and a
 * horizontal row of pooled DateStepItem cards, one per configured stage. It drives the stage flow
 * through events. A Buy click asks for confirmation and sends PurchaseDateStageRequest; the
 * purchase response deducts the consumed items and opens UIPlot; when that story finishes,
 * FinishDateStageRequest is sent; the finish response marks the stage finished locally and
 * redraws. Play clicks open UIPlot directly and join the same path when the story completes. Event
 * subscriptions and pooled cards are taken in OnOpen and given back in OnClose, so the two must
 * stay paired.
 */
using System;
using System.Collections.Generic;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Language;
using DalveTec.Social;

namespace DalveTec.UI
{
	public class UIDateStory : UGuiForm
    {
        [UIChild("back")]
        public Button backbtn;
        [UIChild("txt_name")]
        public Text dateRoleName;
        [UIChild("txt_npcnumber")]
        public Text roleIntimacy;
        [UIChild("img_story")]
        public Image dateBg;
        [UIChild("txt_storyname")]
        public Text dateName;

        [UIChild("img_resources")]
        public Image needItemIcon;
        [UIChild("txt_big_number")]
        public Text needItemNum;

        [UIChild("card")]
        public ScrollRect dateStepScroll;
        [UIChild("card1")]
        public GridLayoutGroup dateStepGrid;

        [UIChild("card2", typeof(DateStepItem))]
        public DateStepItem dateStepItem;

        /// <summary>
        /// Replaced on every OnOpen from userData; every handler reads the date id from it.
        /// </summary>
        private Config.DateConfig.Record m_dateInfo;
        /// <summary>
        /// Cards reused across refreshes while the form is open; emptied in OnClose after each card
        /// is released to the pool.
        /// </summary>
        private List<DateStepItem> m_dateStepItems;


        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_dateStepItems = new List<DateStepItem>();
            // Read here as well as in OnOpen; the value set in OnOpen is the one used afterwards.
            m_dateInfo = (Config.DateConfig.Record) userData;
            backbtn.AddClickListener(() => { this.Close(); });
            dateBg.raycastTarget = true;
            // Together with the grid's left anchors set in RefresgDateStageItems, cells fill from
            // the left edge.
            dateStepGrid.childAlignment = TextAnchor.UpperLeft;
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RegisterEvent();
            m_dateInfo = (Config.DateConfig.Record) userData;
            // Starts the scroll view at its right end (normalized position 1).
            dateStepScroll.horizontalNormalizedPosition = 1f;
            RefresgDateStageItems();
        }

        /// <summary>
        /// Each subscription needs its matching Unsubscribe in UnRegisterEvent, called from
        /// OnClose; reopening without that would deliver every event twice.
        /// </summary>
        private void RegisterEvent()
        {
            GameEntry.Event.Subscribe(OnStoryFinishedEventArgs.EventID, OnSendStoryEvent);
            GameEntry.Event.Subscribe(CommonEventArgs<FinishDateStageResponse>.EventId, OnServerBackDateDone);
            GameEntry.Event.Subscribe(CommonEventArgs<PurchaseDateStageResponse>.EventId, OnServerBackDateBuy);
            GameEntry.Event.Subscribe(CommonEventArgs<SyncResponse>.EventId,OnUserSyncResponse);
        }

        private void UnRegisterEvent()
        {
            GameEntry.Event.Unsubscribe(OnStoryFinishedEventArgs.EventID, OnSendStoryEvent);
            GameEntry.Event.Unsubscribe(CommonEventArgs<FinishDateStageResponse>.EventId, OnServerBackDateDone);
            GameEntry.Event.Unsubscribe(CommonEventArgs<PurchaseDateStageResponse>.EventId, OnServerBackDateBuy);
            GameEntry.Event.Unsubscribe(CommonEventArgs<SyncResponse>.EventId, OnUserSyncResponse);
        }

        //画布主体数据刷新
        private void RefresgDateStageItems()
        {
            // Can run repeatedly while open: existing cards are reassigned by position, missing
            // ones are taken from the pool, and surplus ones are hidden rather than released.
            if (m_dateInfo != null)
            {
                Config.RoleConfig.Record roleConfig = Config.RoleConfig.FindConfigByid(m_dateInfo.role);
                dateRoleName.text = LanguageManager.GetLanguage(roleConfig.name+string.Empty);
                RoleData rData = GameEntry.Data.GetData<RoleData>();
                RoleInfo roleInfo = rData.FindRoleInfoByRoleId(m_dateInfo.role);
                if (roleInfo!=null)
                {
                    RoleFavorInfo favorInfo = roleInfo.favorData;
                    // The favor text keeps its previous value when the role has no RoleInfo; a
                    // missing favorData shows 0.
                    roleIntimacy.text = favorInfo == null ? "0" : favorInfo.grade + string.Empty;
                }
                dateBg.ChangeSprite(m_dateInfo.image);
                dateName.text = LanguageManager.GetLanguage(m_dateInfo.name + string.Empty);
                Config.DateStageConfig.Record config = null;
                for (int j = 0; j < m_dateInfo.date_stage.Count; j++)
                {
                    config = Config.DateStageConfig.FindConfigByid(m_dateInfo.date_stage[j]);
                    // A new card is created only when the list is shorter than the stage count,
                    // and its callback is wired once, here.
                    if (j >= m_dateStepItems.Count)
                    {
                        var item = GameEntry.GOPool.GetGameObjectByPrefab<DateStepItem>(dateStepItem);
                        item.transform.SetParent(dateStepGrid.transform);
                        item.transform.localScale=Vector3.one;
                        item.transform.SetLocalPositionZ(0);
                        item.SetActive(true);
                        item.SetDate(config, m_dateInfo, j);
                        item.actionOperate = OnClickDateStepBtn;
                        m_dateStepItems.Add(item);
                    }
                    else
                    {
                        m_dateStepItems[j].SetDate(config, m_dateInfo, j);
                    }
                }

                for (int j = 0; j < m_dateStepItems.Count; j++)
                {
                    // Hides cards left over when the list holds more cards than this date has
                    // stages.
                    m_dateStepItems[j].gameObject.SetActive(j < m_dateInfo.date_stage.Count);
                }
                
                var rect=dateStepScroll.GetComponent<RectTransform>();
                // Content width fits every cell plus a 100-unit margin; for example cell width
                // 300, spacing 20 and 4 stages give (300 + 20) * 4 + 100 = 1380. The height is
                // kept.
                dateStepScroll.content.sizeDelta = new Vector2(
                    (dateStepGrid.cellSize.x + dateStepGrid.spacing.x) *
                    m_dateInfo.date_stage.Count + 100f, dateStepScroll.content.sizeDelta.y);

                var gridRect=dateStepGrid.GetComponent<RectTransform>();
                // Pins the grid's horizontal anchors to its parent's left edge while keeping the
                // vertical anchor.
                gridRect.anchorMin=new Vector2(0,gridRect.anchorMax.y);
                gridRect.anchorMax=new Vector2(0,gridRect.anchorMax.y);
                

                
                
                //交互物品
                Config.ItemConfig.Record itemConfig = Config.ItemConfig.FindConfigByid(config.consume.itemID);
                if (itemConfig != null && itemConfig.icon > 0)
                {
                    needItemIcon.ChangeSprite(itemConfig.icon);
                }
                // The header icon and count use config as left by the loop, i.e. the last stage's
                // consumed item, and the count is how many of it the player owns.
                ItemData itemData = GameEntry.Data.GetData<ItemData>();
                ItemInfo itemInfo = itemData.FindItemInfoById(config.consume.itemID);
                needItemNum.text = itemInfo == null ? "0" : itemInfo.count + string.Empty;
            }
        }

        private void OnServerBackDateDone(object sender, GameEventArgs e)
        {
            CommonEventArgs<FinishDateStageResponse> ne = e as CommonEventArgs<FinishDateStageResponse>;
            // A non-zero errno only logs the code; the screen is left unchanged.
            if (ne.errno==0)
            {
                SocialData socialData = GameEntry.Data.GetData<SocialData>();
                DateInfo dateInfo = socialData.GetDateInfoByDateId(m_dateInfo.id);
                if (m_dateInfo != null && dateInfo != null)
                {
                    StageInfo stagei = null;
                    int finishNumber = 0;
                    // Marks the answered stage finished in the cached data without waiting for a
                    // sync, and counts finished stages in the same pass, including the one just
                    // marked.
                    for (int j = 0; j < dateInfo.stageList.Count; j++)
                    {
                        if (dateInfo.stageList[j].id == ne.data.request.stageId)
                        {
                            stagei = dateInfo.stageList[j];
                            stagei.state = DateStageState.finished;
                        }
                        if (dateInfo.stageList[j].state==DateStageState.finished)
                        {
                            finishNumber++;
                        }
                    }
                    // When every configured stage is finished the whole date is marked finished;
                    // for example 4 stages with 3 done before this response give 4 == 4.
                    if (finishNumber==m_dateInfo.date_stage.Count)
                    {
                        dateInfo.state = DialogState.finish;
                    }
                }
                // Fired whenever errno is 0, even if no cached date record was found.
                GameEntry.Event.Fire(OnDateFinishedEventArgs.EventID, new OnDateFinishedEventArgs());
                RefresgDateStageItems();
            }
            else
            {
                Debug.Log("OnServerBackDateStageDone-->err: 1.配置id查询不到 2.好感度不足 3.前置卡牌事件不足 4.前置约会未完成 5.当前step已完成 6.当前step对应卡牌未解锁 7.当前step道具消耗不足"+ ne.errno);
            }
        }

        private void OnServerBackDateBuy(object sender, GameEventArgs e)
        {
            CommonEventArgs<PurchaseDateStageResponse> ne = e as CommonEventArgs<PurchaseDateStageResponse>;
            if (ne.errno==0)
            {
                SocialData socialData = GameEntry.Data.GetData<SocialData>();
                // The server's date record is stored first so the refresh below sees the stage as
                // bought.
                socialData.AddDateInfo(ne.data.date);
                Config.DateStageConfig.Record dateStep = null;
                try
                {
                    if (ne.data.date.stageList != null)
                    {
                        for (int i = 0; i < ne.data.date.stageList.Count; i++)
                        {
                            // The first stage in doing state is taken as the one just bought; its
                            // configured cost is removed from the cached items here, since the Buy
                            // click only checked the count.
                            if (ne.data.date.stageList[i].state == DateStageState.doing)
                            {
                                int stageId = ne.data.date.stageList[i].id;
                                dateStep = Config.DateStageConfig.FindConfigByid(stageId);
                                //扣消耗物品
                                ItemData itemData = GameEntry.Data.GetData<ItemData>();
                                itemData.RemoveItem(dateStep.consume.itemID, dateStep.consume.num);
                                break;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Any exception while locating the stage or removing items is logged, and the
                    // return skips both the story and the refresh.
                    Debug.Log(exception);
                    return;
                }

                // No story opens when no stage in doing state was found; the cards still refresh.
                if (dateStep != null)
                {
                    UIExt.OpenUIForm<UIPlot>(GameEntry.UI, new UIPlot.StoryData()
                    {
                        id = dateStep.date_story,
                        param = dateStep
                    });
                }
                RefresgDateStageItems();
            }
            else
            {
               Debug.Log("OnServerBackDateBuy -->err: 1.配置id查询不到 2.好感度不足 3.前置卡牌事件不足 4.前置约会未完成 5.当前step已完成 6.当前step对应卡牌未解锁 7.当前step道具消耗不足"+ ne.errno);
            }
        }

        private void OnUserSyncResponse(object sender, GameEventArgs e)
        {
            CommonEventArgs<SyncResponse> ne = e as CommonEventArgs<SyncResponse>;
            if (ne.errno==0)
            {
                // Redraws after each successful sync so item counts and stage states follow the
                // server.
                RefresgDateStageItems();
            }
        }

        private void OnSendStoryEvent(object sender, GameEventArgs e)
        {
            OnStoryFinishedEventArgs ne = e as OnStoryFinishedEventArgs;
            UIPlot.StoryData storyData = (UIPlot.StoryData)ne.parameterData;
            // Only stories whose param is a date stage record trigger a finish request, sent for
            // the current date's id; stories opened with other params are ignored.
            if (storyData!=null && m_dateInfo!=null && storyData.param is Config.DateStageConfig.Record)
            {
                Config.DateStageConfig.Record stepConfig =(Config.DateStageConfig.Record) storyData.param;
                if (stepConfig != null)
                {
                   
                    FinishDateStageRequest finishDateStageRequest = new FinishDateStageRequest
                    { 
                        dateId = m_dateInfo.id,
                        stageId = stepConfig.id
                    };
                    GameEntry.Net.Send(finishDateStageRequest);
                }
            }
        }
        
        private void OnClickDateStepBtn(DateStepOperateStype _type,Config.DateStageConfig.Record _dateData)
        {
            // Buy compares the owned count against the cost but does not deduct; deduction happens
            // in OnServerBackDateBuy. Example: cost 3 with 5 owned opens the confirm dialog with 3
            // as its message parameter.
            if (_type==DateStepOperateStype.Buy)
            {
                ItemData itemData = GameEntry.Data.GetData<ItemData>();
                ItemInfo itemInfo = itemData.FindItemInfoById(_dateData.consume.itemID);
                if (itemInfo!=null && itemInfo.count>= _dateData.consume.num)
                {
                    UIExt.OpenUIForm<UIDialogOkCancle>(GameEntry.UI,UIGroup.Popup,false, new UIDialogOkCancle.DialogData("use_date_item", _dateData.consume.num)
                    {
                        onOK = () =>
                        {
                            //发送约会跳转协议
                            PurchaseDateStageRequest purchaseDateStageRequest = new PurchaseDateStageRequest() 
                            {dateId = m_dateInfo.id, stageId = _dateData.id};
                            GameEntry.Net.Send(purchaseDateStageRequest);
                        }
                    });
                }
                else
                {
                    // Too few items: an informational dialog whose OK does nothing.
                    UIExt.OpenUIForm<UIDialogOkCancle>(GameEntry.UI,UIGroup.Popup,false, new UIDialogOkCancle.DialogData("Lack_intimacy")
                    {
                        onOK = () =>
                        {
                        }
                    });
                }
            }
            else
            {
                // Play opens the stage story directly; its completion is picked up by
                // OnSendStoryEvent.
                UIExt.OpenUIForm<UIPlot>(GameEntry.UI, new UIPlot.StoryData()
                {
                    id = _dateData.date_story,
                    param = _dateData
                });
            }
        }

        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            if (m_dateStepItems!=null)
            {
                for (int i = 0; i < m_dateStepItems.Count; i++)
                {
                    // Each card is released to the pool and the list is cleared, so the next
                    // OnOpen takes fresh cards.
                    m_dateStepItems[i].OnClose();
                    GameEntry.GOPool.ReleaseObject(m_dateStepItems[i].gameObject);
                }
                m_dateStepItems.Clear();
            }
            UnRegisterEvent();
        }

        protected internal override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
