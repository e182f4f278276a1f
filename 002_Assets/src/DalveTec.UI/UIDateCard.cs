/*
 * Shows a paged strip of date cards for one role, whose id comes in as userData. On open it
 * gathers every date record whose role matches that id, fills in the role name and intimacy, and
 * builds or reuses one page dot and one card item per record. It then sizes the scroll content and
 * ends the loading state once every card reports it has loaded. A finished story sends a
 * FinishCardPreEventRequest, and the server replies refresh the cards, sometimes after a heart
 * animation. The dot and item lists only grow across openings, with surplus entries hidden, and
 * pooled items go back to the pool only on destroy.
 */
using System;
using GameFramework.Event;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GarviRio;
using UGuiTable;
using GameFramework.Sound;
using GameFramework;
using DalveTec;
using DalveTec.Data;
using Config;
using DalveTec.Events;
using DalveTec.Language;
using DalveTec.Social;
using DalveTec.UI;

namespace DalveTec.UI
{
public class UIDateCard : UGuiForm
{
    [UIChild("back")]
    public Button m_backbtn;
    //约会角色名称
    [UIChild("txt_name")]
    public Text m_dateRoleName;
    //约会角色亲密度
    [UIChild("txt_npcnumber")]
    public Text m_roleIntimacy;

    [UIChild("dot")]
    public GridLayoutGroup m_pageDotGrid;
    /// <summary>
    /// Template dot: page 0 uses this object itself, and later pages use copies of it.
    /// </summary>
    [UIChild("reddot",typeof(DatePrePageDot))]
    public DatePrePageDot m_pageDot;

    [UIChild("date",typeof(ScrollRectPaging))]
    public ScrollRectPaging m_dateScroll;

    [UIChild("date2")]
    public GridLayoutGroup m_pageGrid;
    /// <summary>
    /// Prefab handed to the object pool, which creates one card item per date record.
    /// </summary>
    [UIChild("date_item",0,false,typeof(DatePreItem))]
    public DatePreItem m_datePreItem;

    // 约会开启或者完成条件提示弹窗
    [UIChild("group7",typeof(DateTipsBox))]
    public DateTipsBox m_datePreCardTip;
    
    /// <summary>
    /// Both lists line up with m_curRoleDateDataList by index and keep their entries between
    /// openings, so a reopen reuses what an earlier one created.
    /// </summary>
    private List<DatePrePageDot> m_prePageDotList;
    private List<DatePreItem>  m_prePageItemList;
    //获得当前角色已解锁约会事件
    private List<DateConfig.Record> m_curRoleDateDataList;
    //选中的角色Id
    private int m_chooseRoleId;

    /// <summary>
    /// Subscribed in OnOpen and removed in OnClose, so the handlers run only while the form is
    /// open.
    /// </summary>
    private void RegisterEvent()
    {
        GameEntry.Event.Subscribe(OnStoryFinishedEventArgs.EventID, OnSendStoryEvent);
        GameEntry.Event.Subscribe(OnDateFinishedEventArgs.EventID, OnServerBackDateStoryDone);
        GameEntry.Event.Subscribe(CommonEventArgs<FinishCardPreEventResponse>.EventId, OnServerBackPreCardStoryDone);
    }

    private void UnRegisterEvent()
    {
        GameEntry.Event.Unsubscribe(OnStoryFinishedEventArgs.EventID, OnSendStoryEvent);
        GameEntry.Event.Unsubscribe(OnDateFinishedEventArgs.EventID, OnServerBackDateStoryDone);
        GameEntry.Event.Unsubscribe(CommonEventArgs<FinishCardPreEventResponse>.EventId, OnServerBackPreCardStoryDone);
    }
    
    protected internal override void OnInit(object userData)
    {
        base.OnInit(userData);
        // userData must be a boxed int or this cast throws; OnOpen reads it again, so each opening
        // can show a different role.
        m_chooseRoleId = (int) userData;

        UGUIExtend.AddClickListener(m_backbtn, () =>
        {
            Close();
        });

        m_prePageDotList = new List<DatePrePageDot>();
        m_prePageItemList = new List<DatePreItem>();
        m_curRoleDateDataList = new List<DateConfig.Record>();
        
        // These delegates are hooked once at init rather than per open, so reopening the form adds
        // no duplicate handlers.
        m_datePreCardTip.m_actionClickClose += OnClickDatePreTipClose;
        m_datePreCardTip.m_actionClickButton += OnClickDatePreTipButton;
        m_dateScroll.OnPageChanged += RefreshDatePageDot;
    }

    
    protected internal override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        m_chooseRoleId = (int) userData;
        Debug.Log($"UIDateCardId :{m_chooseRoleId}");
        RegisterEvent();
        
        //筛选当前Id对应的约会事件
        for (int id = 1; id <= DateConfig.Count; id++)
        {
            // Assumes config ids run from 1 to Count with no gaps; matching records are appended
            // in id order, which sets the page order.
            var dateInfo = DateConfig.FindConfigByid(id);
            if (dateInfo.role == m_chooseRoleId)
            {
                m_curRoleDateDataList.Add(dateInfo);
            }   
        }

        // Plays looped track 11 while the form is open; OnClose restores the main music with
        // ResumeMainMusic.
        GameEntry.Audio.PlayMusic(11, new PlaySoundParams() {Loop = true}, false);
        
        //获取约会配置数据
        m_dateScroll.PageCount = m_curRoleDateDataList.Count;
        //设置角色名称
        var cdateData = RoleConfig.FindConfigByid(m_chooseRoleId);
        m_dateRoleName.text = LanguageManager.GetLanguage(cdateData.name);

        var roleData = GameEntry.Data.GetData<Data.RoleData>();
        // If the player has no info for this role, the intimacy text is left as it was.
        var roleInfo = roleData.FindRoleInfoByRoleId(m_chooseRoleId);
        if (roleInfo != null)
        {
            var roleFavorInfo = roleInfo.favorData;
            // A role with no favor data shows intimacy "0".
            m_roleIntimacy.text = roleFavorInfo == null ? "0":$"{roleFavorInfo.grade}";
        }

        m_datePreCardTip.SetActive(false);
        // The loading state ends only when RefreshDateData calls back: after every card has
        // loaded, or at once when there are no records.
        BeginLoadAsset();
        RefreshDateData(() =>
        {
            EndLoadAsset();
        }) ;
    }

    protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
        base.OnUpdate(elapseSeconds, realElapseSeconds);
    }
    
    private void RefreshDateData(Action onFinish)
    {
        if (m_curRoleDateDataList == null && m_curRoleDateDataList.Count == 0)
        {
            return;
        }

        // Shared by every SetData callback below; each index i also gets the record before it, and
        // index 0 gets its own record as that previous record.
        int loadCount = 0;
        for (int i = 0; i < m_curRoleDateDataList.Count; i++)
        {
            // Creates a view only when the index passes what exists. For example, 3 earlier pages
            // and 5 records now means indexes 3 and 4 are created and 0 to 2 are reused.
            if (i >= m_prePageDotList.Count)
            {
                //生成约会分页导航栏
                var newDot = i == 0 ? m_pageDot.gameObject : GameObject.Instantiate(m_pageDot.gameObject);
                newDot.SetActive(true);
                newDot.transform.SetParent(m_pageDotGrid.transform);
                newDot.transform.localScale = Vector3.one;
                newDot.transform.SetLocalPositionZ(0);
                var preDot = newDot.GetComponent<DatePrePageDot>();
                m_prePageDotList.Add(preDot);
            }

            if (i >= m_prePageItemList.Count)
            {
                // 生成约会卡片预制体实例对象
                var datePreItem = GameEntry.GOPool.GetGameObjectByPrefab<DatePreItem>(m_datePreItem);
                datePreItem.SetActive(true);
                datePreItem.transform.SetParent(m_pageGrid.transform);
                datePreItem.transform.localScale = Vector3.one;
                datePreItem.transform.SetLocalPositionZ(0);
                var curItem = datePreItem.GetComponent<DatePreItem>();
                // Subscribed only when the item is first created, because reused items keep this
                // handler.
                curItem.actionDatePreItemCardClick += SetTipDate;
                m_prePageItemList.Add(curItem);
            }
            //设置事件分页小点
            m_prePageDotList[i].SetCurrentDot(false);
            //设置约会卡片详情信息
            m_prePageItemList[i]
                .SetData(this,
                    m_curRoleDateDataList[i],
                    i == 0 ? m_curRoleDateDataList[i] : m_curRoleDateDataList[i - 1],
                    () =>
                    {
                        // The count is read when each callback fires, so onFinish runs once, on
                        // the callback that brings loadCount up to the number of records.
                        loadCount++;
                        if (loadCount == m_curRoleDateDataList.Count)
                        {
                            onFinish?.Invoke();
                        }
                    });
        }
        //设置ScrollRect的ScrollViewport
        var viewport = m_dateScroll.GetComponent<ScrollRect>().content;
        //设置Scrollviewport的size,需要保证分页滑动过程中是平滑的，所以需要在前后多一个cellSize.x/2f的回弹
        var maskSize =  m_dateScroll.GetComponent<RectTransform>();
        // Width is pages times cell width plus half the leftover viewport width. For example, 5
        // pages, a 400 cell and a 600 viewport give 5*400 + (600-400)/2 = 2100.
        viewport.sizeDelta = new Vector2(m_curRoleDateDataList.Count *  m_pageGrid.cellSize.x + (maskSize.sizeDelta.x -  m_pageGrid.cellSize.x)/2f , viewport.sizeDelta.y);
        // Pins the horizontal anchors to the left edge, so sizeDelta.x above is the real width of
        // the content.
        viewport.anchorMin = new Vector2(0, viewport.anchorMin.y);
        viewport.anchorMax = new Vector2(0, viewport.anchorMax.y);
        //调整父节点的锚点和约会卡片自身的锚点一致
        var content = m_pageGrid.GetComponent<RectTransform>();
        content.anchorMin = new Vector2(0, content.anchorMax.y);
        content.anchorMax = new Vector2(0, content.anchorMax.y);
        //隐藏分页数据
        for (int i = 0; i < m_prePageDotList.Count; i++)
        {
            // Hides views left from an earlier, longer list instead of destroying them.
            m_prePageDotList[i].SetActive(i < m_curRoleDateDataList.Count);
        }
        for (int i = 0; i < m_prePageItemList.Count; i++)
        {
            m_prePageItemList[i].SetActive( i < m_curRoleDateDataList.Count);
        }
        //刷新分页数据
        RefreshDatePageDot(0);
        // With no records no SetData callback ever runs, so onFinish is called directly.
        if (m_curRoleDateDataList.Count == 0)
        {
            onFinish?.Invoke();
        }
    }

    /// <summary>
    /// 改变约会页码
    /// </summary>
    /// <param name="_currentPageId"></param>
    private void RefreshDatePageDot(int _currentPageId)
    {
        // Exactly one dot is highlighted: the one whose index equals the page index. An index out
        // of range lights none.
        for (int i = 0; i < m_prePageDotList.Count; i++)
        {
            m_prePageDotList[i].SetCurrentDot(i == _currentPageId);
        }
    }

    /// <summary>
    /// 卡片约会心动条结算回包
    /// </summary>
    private void OnServerBackPreCardStoryDone(object sender, GameEventArgs e)
    {
        var args = e as CommonEventArgs<FinishCardPreEventResponse>;
        // A non-zero errno is only logged and causes no refresh.
        if (args.errno == 0)
        {
            var hasLock = false;
            var cardData = GameEntry.Data.GetData<Data.CardData>();
            var cardInfo = cardData.FindCardInfoById(args.data.request.cardId);
            if (cardInfo != null)
            {
                if (m_prePageItemList != null)
                {
                    // The heart animation plays only while the card's unlock state is still
                    // invalid. Every item whose pre_card list holds the card animates, and each
                    // refreshes when its animation ends.
                    if (cardInfo.preEventUnlock == GameBoolenState.invalid)
                    {
                        for (int i = 0; i < m_prePageItemList.Count; i++)
                        {
                            var js = m_prePageItemList[i].DateInfo;
                            if (js.pre_card.Contains(args.data.request.cardId))
                            {
                                hasLock = true;
                                m_prePageItemList[i].PlaySmallHeartMove(args.data.request.cardId,
                                    () => { RefreshDateData(null); });
                            }
                        }
                    }
                }
               
                // Marked active after the check, so a later response for the same card skips the
                // animation and refreshes at once.
                cardInfo.preEventUnlock = GameBoolenState.active;
            }

            // When no item animated, nothing else will trigger the refresh, so it happens here.
            if (!hasLock)
            {
                RefreshDateData(null);
            }
        }
        else
        {
            Debug.Log("OnServerBackPreCardStoryDone -->err: 1.配置id查询不到 2.好感度不足 3.前置卡牌事件不足 4.前置约会未完成 5.当前step已完成 6.当前step对应卡牌未解锁 7.当前step道具消耗不足" + args.errno);
        }
    }
    
    /// <summary>
    /// 约会播放完成回包，
    /// </summary>
    private void OnServerBackDateStoryDone(object sender, GameEventArgs e)
    {
        var args = e as OnDateFinishedEventArgs;
        if (args != null)
        {
            // The whole card list is rebuilt from the current record list.
            RefreshDateData(null);
        }
    }

    /// <summary>
    /// 向服务器发送完成约会相关请求
    /// </summary>
    private void OnSendStoryEvent(object sender, GameEventArgs e)
    {
        var args = e as OnStoryFinishedEventArgs;
        // Only stories started with a DatePreCardItem as their param lead to a request; other
        // story results are ignored.
        var data = (UIPlot.StoryData) args.parameterData;
        if (data != null)
        {
            if (data.param is DatePreItem.DatePreCardItem param)
            {
                Debug.Log(string.Format("FinshCardPreEventRequest,CardId:{0},DateId:{1}", param.m_preCardInfo.id, param.DateInfo.id).RichColor("yellow"));
                // The server's reply comes back as CommonEventArgs<FinishCardPreEventResponse> and
                // is handled in OnServerBackPreCardStoryDone.
                GameEntry.Net.Send<FinishCardPreEventRequest>(
                    new FinishCardPreEventRequest()
                    {
                        cardId = param.m_preCardInfo.id,
                        dateId = param.DateInfo.id
                    });
            }
        }
    }

    /// <summary>
    /// 打开tips弹窗
    /// </summary>
    /// <param name="_dateInfo"></param>
    /// <param name="_cardInfo"></param>
    private void SetTipDate(DateConfig.Record _dateInfo, CardConfig.Record _cardInfo)
    {
        // Activated before SetData so that the box is visible when its content is filled.
        m_datePreCardTip.SetActive(true);
        m_datePreCardTip.SetData(this, _dateInfo, _cardInfo);
    }
    
    private void OnClickDatePreTipClose()
    {
        m_datePreCardTip.SetActive(false);
    }

    private void OnClickDatePreTipButton(DBObject _data)
    {
        // Opens the goods tips form with the clicked data, then hides the tip box.
        GameEntry.UI.OpenUIForm<UIGoodsTips>(UIGroup.Default, false, _data);
        OnClickDatePreTipClose();
    }

    protected internal override void OnClose(object userData)
    {
        base.OnClose(userData);
        if (m_curRoleDateDataList != null)
        {
            // OnOpen appends to this list without clearing it, so clearing here stops records from
            // piling up on the next opening.
            m_curRoleDateDataList.Clear();
        }
        UnRegisterEvent();

        OnClickDatePreTipClose();

        if (m_datePreCardTip != null)
        {
            // After the tip box is hidden above, it also gets its own close call.
            m_datePreCardTip.OnClose();
        }
        if (m_prePageItemList != null)
        {
            for (int i = 0; i < m_prePageItemList.Count; i++)
            {
                // Items are only closed here and stay in the list, so the next opening can reuse
                // them.
                m_prePageItemList[i].OnClose();
            }
        }
        GameEntry.Audio.ResumeMainMusic();
    }

    protected internal override void OnDestroy()
    {
        base.OnDestroy();

        m_prePageDotList?.Clear();

        if (m_prePageItemList != null)
        {
            for (int i = 0; i < m_prePageItemList.Count; i++)
            {
                m_prePageItemList[i].OnClose();
                // Items go back to the object pool only when the form is destroyed; the page dots
                // are just dropped from their list.
                GameEntry.GOPool.ReleaseObject(m_prePageItemList[i].gameObject);
            }
            m_prePageItemList.Clear();
        }
    }
}
}
