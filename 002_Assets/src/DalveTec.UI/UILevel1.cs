/*
 * Shows the chapter map: it loads the current chapter's background and waypoint asset, then places
 * one pooled landmark node per configured scene, each holding the current level's bubble and the
 * role icons set for that scene. Level and role state are read from the data stores. The form
 * hands every node the shared template items and callbacks, so a role click closes every other
 * role's button ring, and newly unlocked scenes or roles feed the form's unlock queue. Reveals
 * play one at a time through a notice, and a rebuild requested while a reveal is showing or the
 * form is hidden waits until the reveal ends or the form resumes. Clicking a level bubble checks
 * subscribers and stamina, then opens a story or the live screens; their completion events come
 * back here to request results and fire the level-finished event.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using Config;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;
using DalveTec.Events;
using DalveTec.CustomData;
using DalveTec.Language;
using DalveTec.UI.Common.Public;

namespace DalveTec.UI
{
    /// <summary>
    /// Form for the chapter map. The npc, bubble, landmark and addbubble children act as templates:
    /// they stay hidden and are cloned through the game object pool whenever nodes, bubbles, popups
    /// or role icons are needed.
    /// </summary>
    public class UILevel1 : UGuiForm
    {
        #region 数据
        [UIChildAttribute("group1")]
        private RectTransform m_group1Tr;
        [UIChildAttribute("img_gray")]
        public Image m_levelBg;
        [UIChildAttribute("img_white")]
        public Image m_levelBk;
        /// <summary>
        /// Role icon template. OnInit hides it, and every visible role icon is a pooled clone made
        /// from it by CreateRoleIconitem.
        /// </summary>
        [UIChildAttribute("npc", typeof(RoleIconItem))]
        public RoleIconItem m_levelRoleIconItem;
        [UIChildAttribute("bubble", typeof(LevelIconItem))]
        public LevelIconItem m_levelIconItem;
        [UIChildAttribute("landmark",typeof(LevelPostitionItem))]
        public LevelPostitionItem m_levelPosItem;
        [UIChildAttribute("addbubble",typeof(MoreFunctionItem))]
        public MoreFunctionItem m_levelMoreFuncBtnItem;
        /// <summary>
        /// Banner that fades in over the map when the player reaches a chapter whose first level
        /// has no stars yet.
        /// </summary>
        [UIChildAttribute("group3", typeof(NewChapter))]
        NewChapter m_newChapter;
        [UIChildAttribute("txt_show_number")]
        public Text m_chapterLevelCount;
        [UIChildAttribute("txt_show")]
        public Text m_chapterLevelShow;
        [UIChildAttribute("img_pinklv")]
        public Image m_pinkLv;
        [UIChildAttribute("home")]
        Button m_homeButton;
        /// <summary>
        /// Chapter last read from the level data store by RefreshLevelInfoData. Every node is laid
        /// out against this value and m_currentLevelConfig, so both are re-read before each
        /// rebuild.
        /// </summary>
        private Config.ChapterConfig.Record m_chapterConfig;
        private Config.LevelConfig.Record m_currentLevelConfig;
        /// <summary>
        /// Waypoint asset for the chapter. Its points array gives the node positions, so nodes can
        /// only be built after it has loaded in SetData.
        /// </summary>
        private ChapterWaypointData m_waypoint;
        /// <summary>
        /// Pooled nodes indexed by scene order. Entries beyond the current chapter's scene count
        /// are kept but deactivated so they can be reused later; OnClose releases all of them to
        /// the pool.
        /// </summary>
        private List<LevelPostitionItem> m_chapterPosItemList;
        private bool m_isRefrshLevel = false;
        /// <summary>
        /// Set when a rebuild was requested while the form was hidden or a reveal was showing.
        /// OnResume consumes it, and so does PlayAnimiEndRefresh once the last queued reveal has
        /// finished.
        /// </summary>
        private bool m_suspendCreateLevel = false;
        /// <summary>
        /// Queue of pending unlock reveals, created on the first report. Its head is the entry
        /// currently showing, and a second entry with a function type that is already queued is
        /// rejected.
        /// </summary>
        private List<LevelFunctionUnlockData> m_currentLevelFunctionUnlockDataList = null;
        /// <summary>
        /// True from Showing until the reveal's animation callback runs. While it is set, new
        /// reveals wait in the queue and OnUpdateLevel defers its rebuild.
        /// </summary>
        private bool m_unlockIsShowing = false;

        #endregion
        public UILevel1() : base()
        {

        }
        /// <summary>
        /// Hides the templates so that only pooled clones appear, then wires the background tap and
        /// the home button.
        /// </summary>
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_chapterPosItemList = new List<LevelPostitionItem>();
            m_levelRoleIconItem.SetActive(false);
            m_levelIconItem.SetActive(false);
            m_levelPosItem.SetActive(false);
            m_levelMoreFuncBtnItem.SetActive(false);
            // A tap on empty map background passes null, which closes the button ring on every
            // role icon.
            m_levelBg.AddClickListener(() =>
            {
                ResetRoleIconFuncBtn(null);
            });
            // The home event is also handled by OnBackToHome, which closes this form while the
            // subscription is active.
            m_homeButton.AddClickListener(() =>
            {
                GameEntry.Event.Fire(BackToHomeEventArgs.EventId, new BackToHomeEventArgs());
            });
            m_levelBk.raycastTarget = false;
            // Currency bar settings for this form: the Vit and Diamond items, laid out downward.
            NeedDiamondParam = new UIDiamondParam()
            {
                 m_ViewDirection= UIDiamondDirection.Down,
                  m_ViewItemList=new System.Collections.Generic.List<UIDiamondItem>() { UIDiamondItem.Vit, UIDiamondItem.Diamond }
            };
        }

        /// <summary>
        /// Subscribes the twelve handlers that OnClose later removes, closes the tips form if it is
        /// open, and then starts the asynchronous chapter load.
        /// </summary>
        protected internal override void OnOpen(object userData)
        {
            GameEntry.Event.Subscribe(BackToHomeEventArgs.EventId, OnBackToHome);
            GameEntry.Event.Subscribe(UpdateLevelEventArgs.EventId, OnUpdateLevel);
            GameEntry.Event.Subscribe(LevelFinishEventArgs.EventID, FinishLevel);
            GameEntry.Event.Subscribe(OnStoryFinishedEventArgs.EventID, OnStoryFinished);
            GameEntry.Event.Subscribe(CommonEventArgs<Level.ResultResponse>.EventId, OnLevelResult);
            GameEntry.Event.Subscribe(LevelClickEventArgs.EventID, OnClickLevelOther);
            GameEntry.Event.Subscribe(UnlockFunctionEvenArgs.EventId, OnFunctionUnlock);
            GameEntry.Event.Subscribe(UnlockEndEventArgs.EventId, UnlockPlayOver);
            GameEntry.Event.Subscribe(LevelRedPointRefreshEventArgs.EventID, OnRefreshPoint);
            GameEntry.Event.Subscribe(ObtainMessageDialogEventArgs.EventID, OnRefreshPoint);
            GameEntry.Event.Subscribe(ObtainPhoneDialogEventArgs.EventID, OnRefreshPoint);
            GameEntry.Event.Subscribe(ObtainNewfeedDialogEventArgs.EventID, OnRefreshPoint);
            // An open tips form is closed so it does not remain on top of the map.
            if (UIExt.IsUIOpened<UIAppTips>(GameEntry.UI))
            {
                UIExt.GetUIForm<UIAppTips>(GameEntry.UI).Close();
            }

            SetData();
        }
        protected internal override void OnOpened(object userData)
        {
            base.OnOpened(userData);
            // SetData fills m_chapterConfig synchronously during OnOpen, so this guard only skips
            // the banner when that read produced no chapter.
            if (m_chapterConfig == null)
                return;
            CheackNewChapter();
        }
        /// <summary>
        /// Shows the banner when the chapter's first level has zero history stars. When no first
        /// level is found, the null-conditional comparison evaluates to false, so the banner is
        /// hidden.
        /// </summary>
        void CheackNewChapter()
        {
            LevelInfo record = GameEntry.Data.GetData<Data.LevelData>().FindChapterFirstLevel(m_chapterConfig.id);
            m_newChapter.Show(this, m_chapterConfig, record?.historyStar == 0);
        }

        /// <summary>
        /// Runs a rebuild deferred by OnUpdateLevel while the form was covered, clearing the flag
        /// first so the rebuild runs once.
        /// </summary>
        protected internal override void OnResume()
        {
            base.OnResume();
            if (m_suspendCreateLevel)
            {
                m_suspendCreateLevel = false;
                CreateChapterPosItem();
            }
        }

        /// <summary>
        /// Hides the banner while another form is over the map.
        /// </summary>
        protected internal override void OnPause()
        {
            base.OnPause();
            m_newChapter.SetActive(false);
        }

        protected internal override void OnCover()
        {
            base.OnCover();
        }

        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            if (m_isRefrshLevel)
            {
                m_isRefrshLevel = false;
            }

        }
        protected internal override void OnRefresh(object userData)
        {

        }
        #region 数据初始化
        /// <summary>
        /// 数据初始化
        /// </summary>
        private void SetData()
        {
            // Reads the chapter first, because both the sprite name and the waypoint path come
            // from m_chapterConfig.
            RefreshLevelInfoData();
            // The background sprite loads asynchronously. Native size is applied before the
            // waypoints load, so node positions set in the background's local space match the
            // image's real size.
            m_levelBg.ChangeSprite(m_chapterConfig.level_bg, () =>
            {
                m_levelBg.SetNativeSize();
                // The waypoint path is the config's position string prefixed with Assets/. Only a
                // success callback is given, so a failed load builds no nodes and fires no
                // load-finished event.
                GameEntry.Resource.LoadAsset($"Assets/{m_chapterConfig.position}", typeof(ChapterWaypointData), new LoadAssetCallbacks(
               (assetName, asset, duration, data) =>
               {
                   m_waypoint = asset as ChapterWaypointData;
                   // Nodes are built only at this point, because SetPosData reads
                   // m_waypoint.points.
                   CreateChapterPosItem();
                   EndLoadAsset();
                   RefocusHudUI();
                   // Announces that the map is ready, after the nodes exist and the HUD has been
                   // refocused.
                   GameEntry.Event.Fire(LoadFinishEventArgs.EventID, new LoadFinishEventArgs());
               }));
            });
        }
        /// <summary>
        /// 第一次进入游戏、进入新关卡、关卡点击时需调用数据刷新
        /// UpdateLevelEventArgs中调用 ，OnRefreshLevel()
        /// </summary>
        private void RefreshLevelInfoData()
        {
            // Refreshes the chapter title, the level counter and the progress bar from the level
            // data store's current chapter and level.
            Data.LevelData levelData = GameEntry.Data.GetData<Data.LevelData>();
            m_chapterConfig = levelData.NewChapterConfig;
            m_currentLevelConfig = levelData.NewLevelConfig;
            // The position is the one-based index of the current level in the chapter's level
            // list. A level missing from the list makes FindIndex return -1, which gives 0.
            float nowPos = Config.LevelConfig.GetChapterLevels(m_chapterConfig.id).FindIndex(a => a.id == m_currentLevelConfig.id) + 1;
            float maxPos = Config.LevelConfig.GetChapterLevels(m_chapterConfig.id).Count;
            m_chapterLevelShow.text = LanguageManager.GetLanguage("level_number", true,
                LanguageManager.GetLanguage(m_chapterConfig.name),
                m_currentLevelConfig.chapter + "-" + nowPos);
            // For the third of ten levels the counter reads 3/10 and the bar fill is 0.3. Both
            // values are floats, so the division keeps its fraction.
            m_chapterLevelCount.text = nowPos + "/" + maxPos;
            m_pinkLv.fillAmount = nowPos / maxPos;
            // The banner is re-evaluated on every refresh, because a rebuild may move the player
            // into a new chapter. NewChapter itself skips a chapter id it has already played.
            CheackNewChapter();
        }

        #endregion

        #region 创建 关卡、角色、更多、图标等布局
        /// <summary>
        /// 创建当前关卡的基础布局
        /// </summary>
        private void CreateChapterPosItem()
        {
            // Re-reads the current chapter and level so that a rebuild after a finished level
            // places the new level. Node i is reused when it exists; otherwise the landmark
            // template is cloned.
            RefreshLevelInfoData();
            for (int i = 0; i < m_chapterConfig.scene.Count; i++)
            {
                LevelPostitionItem temp = null;
                if (i >= m_chapterPosItemList.Count)
                {
                    // A new node is parented under the background at its origin with unit scale.
                    // SetPosData then moves it to its waypoint.
                    temp = GameEntry.GOPool.GetGameObjectByPrefab<LevelPostitionItem>(m_levelPosItem);
                    temp.transform.SetParent(m_levelBg.transform);
                    temp.transform.RectTransform().localPosition = Vector3.zero;
                    temp.transform.RectTransform().localScale = Vector3.one;
                    temp.SetActive(true);
                    // Unlock discoveries from this node and from its role icons feed the form's
                    // reveal queue.
                    temp.m_actionShowAnimEnd = ShowLevelUnlockWindow;
                    // Clicking a level bubble closes every role's button ring.
                    temp.m_actionClickLevel = () =>
                    {
                        ResetRoleIconFuncBtn(null);
                    };
                    // A role click passes the role, so that only that role's ring toggles and all
                    // the others close.
                    temp.m_actionClickRole = ResetRoleIconFuncBtn;
                    temp.name = "landmark" + i;
                    m_chapterPosItemList.Add(temp);
                }
                else
                {
                    temp = m_chapterPosItemList[i];
                    temp.SetActive(true);
                }
                // SetPosData does the actual layout. The shared templates are passed in so the
                // node can clone bubbles, popups and icons itself.
                temp.SetPosData(this, Config.SceneConfig.FindConfigByid(m_chapterConfig.scene[i]), m_waypoint, m_chapterConfig, m_currentLevelConfig,
                    m_levelRoleIconItem, m_levelIconItem, m_levelMoreFuncBtnItem,
                    m_levelBg);
            }
            // Nodes beyond the chapter's scene count stay in the list but inactive. For example,
            // five nodes left from an earlier chapter with three scenes now leave nodes 3 and 4
            // hidden.
            for (int i = 0; i < m_chapterPosItemList.Count; i++)
            {
                if (i >= m_chapterConfig.scene.Count)
                {
                    m_chapterPosItemList[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Re-lays out the single node whose current scene matches the given scene. If several
        /// nodes match, the last one wins.
        /// </summary>
        private void RefreshOnePosItem(Config.SceneConfig.Record _posConfig)
        {
            RefreshLevelInfoData();
            LevelPostitionItem temp = null;
            for (int i = 0; i < m_chapterPosItemList.Count; i++)
            {
                if (m_chapterPosItemList[i].m_currentScene.id == _posConfig.id)
                {
                    temp = m_chapterPosItemList[i];
                }
            }
            temp.SetPosData(this, _posConfig, m_waypoint, m_chapterConfig, m_currentLevelConfig,
                     m_levelRoleIconItem, m_levelIconItem, m_levelMoreFuncBtnItem,
                     m_levelBg);
        }
        #endregion

        #region 角色点击关闭其他角色
        /// <summary>
        /// Collects every role icon, both those placed directly on nodes and those inside the
        /// nodes' grid popups, and tells each whether it is the clicked role. ShowRoleIconFuncBtn
        /// then toggles the clicked one and closes the rest. With null, IsThisRole is false for
        /// every icon, so every ring closes.
        /// </summary>
        private void ResetRoleIconFuncBtn(Config.RoleConfig.Record _clickRole)
        {
            List<RoleIconItem> tempRoleList = new List<RoleIconItem>();
            if (m_chapterPosItemList != null)
            {
                for (int i = 0; i < m_chapterPosItemList.Count; i++)
                {
                    tempRoleList.AddRange(m_chapterPosItemList[i].GetRoleItemList);
                    if (m_chapterPosItemList[i].GetMoreFunction != null)
                    {
                        tempRoleList.AddRange(m_chapterPosItemList[i].GetMoreFunction.GetRoleItemList);
                    }
                }
            }
            for (int i = 0; i < tempRoleList.Count; i++)
            {
                RoleIconItem tempItem = tempRoleList[i];
                tempItem.ShowRoleIconFuncBtn(tempItem.IsThisRole(_clickRole));
            }
        }
        #endregion
        #region 监听刷新等
        /// <summary>
        /// 回到Home界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBackToHome(object sender, GameEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Rebuilds at once only when the form is visible and no reveal is playing. Otherwise it
        /// sets the deferral flag, which OnResume or PlayAnimiEndRefresh consume later.
        /// </summary>
        private void OnUpdateLevel(object sender, GameEventArgs e)
        {
            if (gameObject.activeInHierarchy && !m_unlockIsShowing)
            {
                CreateChapterPosItem();
            }
            else
            {
                m_suspendCreateLevel = true;
            }

        }

        /// <summary>
        /// Every level-finished event, whether fired by this form or from elsewhere, sends a sync
        /// request.
        /// </summary>
        private void FinishLevel(object sender, GameEventArgs e)
        {
            GameEntry.Net.Send(new Level.SyncRequest());
        }

        /// <summary>
        /// Decides what happens after a story ends, based on whether the current level is a live
        /// level and whether the story is the level's own dialog.
        /// </summary>
        private void OnStoryFinished(object sender, GameEventArgs e)
        {
            OnStoryFinishedEventArgs args = e as OnStoryFinishedEventArgs;
            LevelConfig.Record record = GameEntry.Data.GetData<Data.LevelData>().NewLevelConfig;
            // Live level: if the finished story is the level's dialog, the live screens open with
            // the current chapter, level and level info. Any other story fires the level-finished
            // event directly.
            if (record.is_live)
            {
                if (args.StoryData.id == record.dialog)
                {
                    UILiveParam userdata = new UILiveParam() { m_curLiveType = UILiveType.level, m_levelChapterConfig = GameEntry.Data.GetData<Data.LevelData>().NewChapterConfig, m_levelConfig = GameEntry.Data.GetData<Data.LevelData>().NewLevelConfig, m_levelInfo = GameEntry.Data.GetData<Data.LevelData>().NewLevelInfo };
                    UIExt.OpenUIForm<UIShadow>(GameEntry.UI);
                    UIExt.OpenUIForm<UILiveScene>(GameEntry.UI,UIGroup.Default,false,userdata);
                    UIExt.OpenUIForm<UISelect>(GameEntry.UI, UIGroup.Default, false, userdata);
                    UIExt.OpenUIForm<UILiveLike>(GameEntry.UI, UIGroup.Default, false, userdata);
                }
                else
                {
                    SendLevelFinishedEvent(record.id);
                }
            }
            else if (args.StoryData.id == record.dialog)
            {
                // For an ordinary level whose dialog has just finished, a result with a fixed star
                // value of 3 is sent. OnLevelResult continues when the response arrives.
                GameEntry.Net.Send(new Level.ResultRequest() { id = record.id, finalStar = 3 });
                Debug.Log(string.Format("结算关卡,id:{0},star:{1}", record.id, 3));
            }
        }

        /// <summary>
        /// Only a successful response (errno 0) continues. Live levels are skipped here, so only
        /// ordinary levels fire the level-finished event through a result response.
        /// </summary>
        private void OnLevelResult(object sender, GameEventArgs e)
        {
            CommonEventArgs<Level.ResultResponse> args = e as CommonEventArgs<Level.ResultResponse>;

            if (args.errno == 0)
            {
                Config.LevelConfig.Record record = Config.LevelConfig.FindConfigByid(args.data.request.id);
                if (!record.is_live)
                {
                    SendLevelFinishedEvent(args.data.request.id);
                }
            }
        }
        /// <summary>
        /// Runs for the red-point refresh event and the three obtain-dialog events.
        /// RefreshFunctionArrow recomputes every icon's badges and, through FuncBtnIsOpen, also
        /// refreshes each role's cached chat dialog.
        /// </summary>
        private void OnRefreshPoint(object sender, GameEventArgs e)
        {
            List<RoleIconItem> tempRoleList = new List<RoleIconItem>();
            if (m_chapterPosItemList != null)
            {
                for (int i = 0; i < m_chapterPosItemList.Count; i++)
                {
                    tempRoleList.AddRange(m_chapterPosItemList[i].GetRoleItemList);
                    if (m_chapterPosItemList[i].GetMoreFunction != null)
                    {
                        tempRoleList.AddRange(m_chapterPosItemList[i].GetMoreFunction.GetRoleItemList);
                    }
                }
            }
            for (int i = 0; i < tempRoleList.Count; i++)
            {
                RoleIconItem tempItem = tempRoleList[i];
                tempItem.RefreshFunctionArrow();
            }
        }
        private void SendLevelFinishedEvent(int id)
        {
            GameEntry.Event.Fire(LevelFinishEventArgs.EventID, new LevelFinishEventArgs(id));
        }
        /// <summary>
        /// Removes all twelve subscriptions made in OnOpen, then returns every node's children and
        /// the node itself to the pool. Clearing the list makes the next open clone fresh nodes.
        /// </summary>
        protected internal override void OnClose(object userData)
        {
            GameEntry.Event.Unsubscribe(BackToHomeEventArgs.EventId, OnBackToHome);
            GameEntry.Event.Unsubscribe(UpdateLevelEventArgs.EventId, OnUpdateLevel);
            GameEntry.Event.Unsubscribe(OnStoryFinishedEventArgs.EventID, OnStoryFinished);
            GameEntry.Event.Unsubscribe(CommonEventArgs<Level.ResultResponse>.EventId, OnLevelResult);
            GameEntry.Event.Unsubscribe(LevelClickEventArgs.EventID, OnClickLevelOther);
            GameEntry.Event.Unsubscribe(UnlockFunctionEvenArgs.EventId, OnFunctionUnlock);
            GameEntry.Event.Unsubscribe(UnlockEndEventArgs.EventId, UnlockPlayOver);
            GameEntry.Event.Unsubscribe(LevelFinishEventArgs.EventID, FinishLevel);
            GameEntry.Event.Unsubscribe(ObtainMessageDialogEventArgs.EventID, OnRefreshPoint);
            GameEntry.Event.Unsubscribe(ObtainPhoneDialogEventArgs.EventID, OnRefreshPoint);
            GameEntry.Event.Unsubscribe(ObtainNewfeedDialogEventArgs.EventID, OnRefreshPoint);
            GameEntry.Event.Unsubscribe(LevelRedPointRefreshEventArgs.EventID, OnRefreshPoint);
            if (m_chapterPosItemList != null && m_chapterPosItemList.Count > 0)
            {
                for (int i = 0; i < m_chapterPosItemList.Count; i++)
                {
                    // Each node's role icons, grid popup and level bubble go back to the pool
                    // before the node itself.
                    m_chapterPosItemList[i].ClearLevelItemData();
                    GameEntry.GOPool.ReleaseObject(m_chapterPosItemList[i].gameObject);
                }
                m_chapterPosItemList.Clear();
            }
            // Pending reveals are dropped with the form.
            if (m_currentLevelFunctionUnlockDataList!=null)
            {
                m_currentLevelFunctionUnlockDataList.Clear();
            }
        }
        /// <summary>
        /// 点击的时候点击其他关卡
        /// </summary>
        private void OnClickLevelOther(object sender, GameEventArgs e)
        {
            ResetRoleIconFuncBtn(null);
        }
        #endregion

        #region 解锁系统方法

        private void OnFunctionUnlock(object sender, GameEventArgs e)
        {
            var _data = e as UnlockFunctionEvenArgs;
        }

        private void RefreshFunctionLevel()
        {

        }

        /// <summary>
        /// Handles the end of an unlock notice. It finds the node whose scene matches the entry and
        /// plays its reveal: a role pop-in for role entries, or the landmark fade-in for position
        /// entries. Both reveals receive speBack, so the queue advances when the animation ends.
        /// </summary>
        private void UnlockPlayOver(object sender, GameEventArgs e)
        {
            UnlockEndEventArgs _playOverArgs = e as UnlockEndEventArgs;
            LevelFunctionUnlockData tempUnlockData = _playOverArgs.m_levelFunctionUnlockData;
            Action speBack = () =>
            {
                PlayAnimiEndRefresh(tempUnlockData);
            };
            for (int i = 0; i < m_chapterPosItemList.Count; i++)
            {
                if (m_chapterPosItemList[i].m_currentScene.id == tempUnlockData.m_sceneUnlock.id)
                {
                    if (tempUnlockData._type == UILevelFunctionUnlockType.role)
                    {
                        m_chapterPosItemList[i].ShowRolePos(tempUnlockData.m_roleUnlock, speBack);
                    }
                    else if (tempUnlockData._type == UILevelFunctionUnlockType.position)
                    {
                        m_chapterPosItemList[i].ShowLevelPos(speBack);
                    }
                }
            }
        }
        /// <summary>
        /// Removes the finished entry by reference and re-enables UI events. It then starts the
        /// next queued reveal or, if the queue is empty and the form is visible, runs a rebuild
        /// that was deferred while reveals were playing.
        /// </summary>
        private void PlayAnimiEndRefresh(LevelFunctionUnlockData tempUnlockData)
        {
            m_currentLevelFunctionUnlockDataList.Remove(tempUnlockData);
            m_unlockIsShowing = false;
            GameEntry.UI.EnableUIEvent();
            if (m_currentLevelFunctionUnlockDataList.Count > 0)
            {
                Showing(m_currentLevelFunctionUnlockDataList[0]);
            }
            else if (m_suspendCreateLevel && gameObject.activeInHierarchy)
            {
                m_suspendCreateLevel = false;
                CreateChapterPosItem();
            }
        }
        /// <summary>
        /// Entry point for unlock reports from nodes and role icons. A repeat report of a function
        /// type that is already queued is dropped; this covers, for example, a node that is re-laid
        /// out while still marked new. A new entry is shown at once only when nothing else is
        /// showing; otherwise it waits for PlayAnimiEndRefresh.
        /// </summary>
        private void ShowLevelUnlockWindow(LevelFunctionUnlockData _data)
        {
            if (m_currentLevelFunctionUnlockDataList == null)
            {
                m_currentLevelFunctionUnlockDataList = new List<LevelFunctionUnlockData>();
            }
            int tempIndex = m_currentLevelFunctionUnlockDataList.FindIndex(a => a._functionType == _data._functionType);
            if (tempIndex >= 0)
            {
                return;
            }
            m_currentLevelFunctionUnlockDataList.Add(_data);
            if (!m_unlockIsShowing && m_currentLevelFunctionUnlockDataList.Count > 0)
            {
                Showing(_data);
            }
        }
        /// <summary>
        /// Posts the unlock notice and marks a reveal as showing. PlayAnimiEndRefresh removes
        /// entries by reference, so the end event must carry an entry taken from this queue.
        /// </summary>
        private void Showing(LevelFunctionUnlockData _data)
        {
            GameNotice.Instance.AddNotice(GameNotice.NoticeType.Unlock, _data);
            m_unlockIsShowing = true;
            UnityEngine.Debug.Log("ShowLevelUnlockWindow" + _data._functionType);
        }
        #endregion
        protected internal override void OnDestroy()
        {

        }


        #region 内部类
        /// <summary>
        /// 一个关卡节点的基础布局
        /// </summary>
        public class LevelPostitionItem : MonoBehaviour
        {
            /// <summary>
            /// Scene name label. It and the box are faded to zero while their scene is locked or
            /// newly unlocked.
            /// </summary>
            [UIChildAttribute("txt_landmark")]
            public Text m_levelNeed;
            [UIChildAttribute("img_landmark_box")]
            public Image m_levelSceneBg;
            /// <summary>
            /// Name animation that plays at the end of the landmark reveal.
            /// </summary>
            [UIChildAttribute("this")]
            public Animation m_levelSceneNameAnim;
            /// <summary>
            /// Owning form, used to play the reveal effect and, through role icons, for sorting
            /// depth.
            /// </summary>
            private UGuiForm m_thisItemWindow;
            /// <summary>
            /// Role icons placed directly on this node when it holds at most one entry. Roles
            /// inside the grid popup live in the popup's own list.
            /// </summary>
            private List<RoleIconItem> m_chapterRoleItemList;
            /// <summary>
            /// Grid popup used when this node holds two or more entries; null when it is not in
            /// use.
            /// </summary>
            private MoreFunctionItem m_chapterMoreViewItem;
            private LevelIconItem m_levelIconViewItem;
            private Config.ChapterConfig.Record m_chapterConfig;
            private Config.LevelConfig.Record m_currentLevelConfig;
            /// <summary>
            /// Template items from the form, cloned through the pool when this node builds its
            /// children.
            /// </summary>
            private RoleIconItem m_levelRoleIconItem;
            private LevelIconItem m_levelIconItem;
            private MoreFunctionItem m_levelMoreFuncBtnItem;
            /// <summary>
            /// Map background. Its size is used as the bounds for role ring direction.
            /// </summary>
            public Image m_levelBg;
            #region 监听事件
            /// <summary>
            /// Reports a newly unlocked scene or role to the form's reveal queue.
            /// </summary>
            public Action<LevelFunctionUnlockData> m_actionShowAnimEnd = null;
            public Action m_actionClickLevel = null;
            public Action<Config.RoleConfig.Record> m_actionClickRole = null;
            #endregion
            /// <summary>
            /// /Role和Levle的布局动画播放结束后的回调
            /// </summary>
            private Action m_playBack;

            #region 数据
            public List<RoleIconItem> GetRoleItemList { get => m_chapterRoleItemList; private set => m_chapterRoleItemList = value; }
            public MoreFunctionItem GetMoreFunction { get => m_chapterMoreViewItem; }
            /// <summary>
            /// Scene this node was last laid out for. The form matches unlock entries and
            /// RefreshOnePosItem against its id.
            /// </summary>
            public Config.SceneConfig.Record m_currentScene { get; set; }
            #endregion
            #region 根据布局隐藏和显示
            private void Awake()
            {
                this.BindUIChildren();
            }
            /// <summary>
            /// Lays the node out for one scene: position, name, visibility by unlock state, and
            /// then its children. A newly unlocked scene stops early and defers its children to the
            /// reveal.
            /// </summary>
            public void SetPosData(UGuiForm _mWindow, Config.SceneConfig.Record _sceneConfig, ChapterWaypointData _locaPosData, Config.ChapterConfig.Record _chapterConfig, Config.LevelConfig.Record _currentLevelConfig,
                RoleIconItem _levelRoleIconItem, LevelIconItem _levelIconItem, MoreFunctionItem _levelMoreFuncBtnItem,
                Image _levelBg)
            {
                if (GetRoleItemList == null)
                {
                    GetRoleItemList = new List<RoleIconItem>();
                }

                // A scene with no config leaves the node's previous state untouched.
                if (_sceneConfig != null)
                {
                    this.m_currentScene = _sceneConfig;
                    this.m_chapterConfig = _chapterConfig;
                    this.m_currentLevelConfig = _currentLevelConfig;
                    this.m_levelRoleIconItem = _levelRoleIconItem;
                    this.m_levelIconItem = _levelIconItem;
                    this.m_levelMoreFuncBtnItem = _levelMoreFuncBtnItem;
                    this.m_levelBg = _levelBg;
                    this.m_thisItemWindow = _mWindow;
                    string language = LanguageManager.GetLanguage(_sceneConfig.name + string.Empty);
                    m_levelNeed.text = language;
                    // Placed at the waypoint indexed by the scene's location, clamped so a
                    // negative location uses point 0, and lowered by 80. For example, location 2
                    // with point (300, 500) puts the node at (300, 420).
                    transform.RectTransform().localPosition = _locaPosData.points[Mathf.Max(0, _sceneConfig.location)] - new Vector2(0, 80);
                    // Children from the previous layout go back to the pool before new ones are
                    // built.
                    ClearLevelItemData();
                    FunctionData functionData = GameEntry.CustomData.GetCustomData<FunctionData>();
                    // A scene unlock of 0 means no requirement, so the scene counts as unlocked.
                    bool funcIsUnLock = functionData.IsUnlock((FunctionUnlockConfig_Type)m_currentScene.scene_unlock) || m_currentScene.scene_unlock == 0;
                    // A scene is newly unlocked only if it is unlocked and the function manager
                    // still flags it as new.
                    bool newIsUnLock = GameEntry.Function.IsNewUnlock((FunctionUnlockConfig_Type)m_currentScene.scene_unlock) && funcIsUnLock;
                    if (m_currentScene.scene_unlock != 0)
                    {
                        // Label and box are visible only for a scene that is unlocked and already
                        // seen. A new scene stays transparent until ShowLevelPos fades it in.
                        m_levelNeed.Alpha(funcIsUnLock && !newIsUnLock ? 1 : 0);
                        m_levelSceneBg.Alpha(funcIsUnLock && !newIsUnLock ? 1 : 0);
                        if (newIsUnLock)
                        {
                            // A new scene is reported to the queue and builds no children yet.
                            // They are created when its reveal finishes in LevelSceneNameAnimiEnd.
                            m_actionShowAnimEnd?.Invoke(new LevelFunctionUnlockData() { _type = UILevelFunctionUnlockType.position, m_sceneUnlock = this.m_currentScene, _functionType = (FunctionUnlockConfig_Type)m_currentScene.scene_unlock });
                            return;
                        }
                    }
                    else
                    {
                        // Scenes without an unlock requirement never show the name label or box.
                        m_levelNeed.Alpha(0);
                        m_levelSceneBg.Alpha(0);
                    }
                    // A locked scene gets no level bubble and no role icons.
                    if (funcIsUnLock)
                    {
                        CreateLevelsItem();
                    }
                }
            }
            /// <summary>
            /// Stores the queue callback, plays a vfx at the label through the form, and when it
            /// finishes fades the label and box in over 0.3 s and starts the name animation.
            /// </summary>
            public void ShowLevelPos(Action _back)
            {
                m_playBack = _back;
                var tempVfx = m_thisItemWindow.PlayVfx(30, m_levelNeed.transform);
                tempVfx.OnFinished += (t) =>
                {
                    m_levelNeed.DOFade(1, 0.3F);
                    m_levelSceneBg.DOFade(1, 0.3F);
                    m_levelSceneNameAnim.Play();
                };
                Debug.Log("LevelPos Play End id =" + 30);
            }
            /// <summary>
            /// Builds the node's children after the reveal, plays the level bubble's show animation
            /// if a bubble exists, and invokes the stored callback once. Clearing the callback
            /// prevents a second call from advancing the queue twice.
            /// </summary>
            public void LevelSceneNameAnimiEnd()
            {
                CreateLevelsItem();
                if (m_levelIconViewItem != null)
                {
                    m_levelIconViewItem.ShowThisLevel();
                }
                m_playBack?.Invoke();
                m_playBack = null;
            }
            /// <summary>
            /// Rebuilds the node's children so the newly unlocked role's icon exists, then plays
            /// that icon's reveal.
            /// </summary>
            public void ShowRolePos(Config.RoleConfig.Record _roleConfig, Action _back)
            {
                CreateLevelsItem();
                RoleIconItem tempRolIcon = null;
                tempRolIcon = m_chapterRoleItemList.Find(a => a.GetCurrentRoleConfig.id == _roleConfig.id);
                // The role is searched for first among the direct icons, then in the grid popup's
                // list.
                if (tempRolIcon == null)
                {
                    List<RoleIconItem> _tempList = m_chapterMoreViewItem != null ? m_chapterMoreViewItem.GetRoleItemList : null;
                    if (_tempList != null)
                    {
                        tempRolIcon = _tempList.Find(a => a.GetCurrentRoleConfig.id == _roleConfig.id);
                    }
                }

                if (tempRolIcon != null)
                {
                    tempRolIcon.ShowRole(_back);
                }
                else
                {
                    // A role with no icon on this node still calls back, so the reveal queue keeps
                    // moving.
                    _back?.Invoke();
                }

            }
            #endregion

            #region 创建布局
            /// <summary>
            /// 创建关卡标签栏+Role位置
            /// </summary>
            private void CreateLevelsItem()
            {
                //创建关卡标签栏
                //先存储需要创建的个数
                List<MoreFunctionData> createBtnItem = new List<MoreFunctionData>();
                List<int> _tempRoleArr = new List<int>();
                // Holds the scene id when the current level's location is this scene, and 0
                // otherwise. Only its comparison with 0 is used below.
                int levelCreateCount = m_currentLevelConfig.level_location == m_currentScene.id ? m_currentLevelConfig.level_location : 0;
                if (levelCreateCount > 0)
                {
                    createBtnItem.Add(new MoreFunctionData() { _id = m_currentLevelConfig.id, _type = UILevelFuncBtnType.level });
                }
                FunctionData functionData = GameEntry.CustomData.GetCustomData<FunctionData>();
                // Roles of the current level placed in this scene are kept only if their config
                // exists and their role unlock is open.
                for (int i = 0; i < m_currentLevelConfig.role_location.Count; i++)
                {
                    Config.RoleConfig.Record tempRole = Config.RoleConfig.FindConfigByid(m_currentLevelConfig.role_location[i].roleid);
                    if (m_currentScene.id == m_currentLevelConfig.role_location[i].sceneid && tempRole != null && functionData.IsUnlock((FunctionUnlockConfig_Type)tempRole.role_unlock))
                    {
                        _tempRoleArr.Add(m_currentLevelConfig.role_location[i].roleid);
                        createBtnItem.Add(new MoreFunctionData() { _id = m_currentLevelConfig.role_location[i].roleid, _type = UILevelFuncBtnType.role });
                    }
                }
                // Two or more entries, such as the level plus one role, go into a pooled grid
                // popup. A single entry is placed directly on the node.
                if (createBtnItem.Count > 1)
                {
                    if (m_chapterMoreViewItem == null)
                    {
                        m_chapterMoreViewItem = GameEntry.GOPool.GetGameObjectByPrefab<MoreFunctionItem>(m_levelMoreFuncBtnItem);
                        m_chapterMoreViewItem.transform.SetParent(this.transform);
                        m_chapterMoreViewItem.transform.RectTransform().localPosition = Vector3.zero;
                        m_chapterMoreViewItem.transform.RectTransform().localScale = Vector3.one;
                    }
                    m_chapterMoreViewItem.SetActive(true);
                    // The popup receives this node's creation methods, so its bubble and icons are
                    // built with this node's templates and callbacks.
                    m_chapterMoreViewItem.SetMoreFuncData(createBtnItem, transform.RectTransform(), m_levelBg.rectTransform.sizeDelta,
                            CreateLevelItem, CreateRoleIconitem);
                }
                else
                {
                    if (_tempRoleArr.Count > 0)
                    {
                        CreateRoleIconitem(m_chapterRoleItemList, _tempRoleArr, this.transform, Vector3.one, RoleIconItem.RoleType.details);
                    }
                    if (levelCreateCount > 0)
                    {
                        CreateLevelItem(transform);
                    }
                }
            }
            /// <summary>
            /// 创建关卡样式
            /// </summary>
            /// <param name="_parent"></param>
            public void CreateLevelItem(Transform _parent)
            {
                Data.LevelData leveldata = GameEntry.Data.GetData<Data.LevelData>();
                LevelInfo levelInfo = leveldata.NewLevelInfo;
                if (levelInfo != null && levelInfo.historyStar == 0 && m_currentLevelConfig != null)
                {
                    if (m_levelIconViewItem == null)
                    {
                        m_levelIconViewItem = GameEntry.GOPool.GetGameObjectByPrefab<LevelIconItem>(m_levelIconItem);
                        m_levelIconViewItem.transform.SetParent(_parent);
                        m_levelIconViewItem.transform.RectTransform().localPosition = Vector3.zero;
                        m_levelIconViewItem.transform.RectTransform().localScale = Vector3.one;
                        // Clicking the bubble runs the node's level-click action, which closes
                        // every role ring.
                        m_levelIconViewItem.m_actionLevel = m_actionClickLevel;
                    }
                    m_levelIconViewItem.SetActive(true);
                    m_levelIconViewItem.SetLevlData(m_currentLevelConfig, levelInfo);
                }
            }
            /// <summary>
            /// 创建RorleIconItem
            /// </summary>
            /// <param name="_container"></param>
            /// <param name="_tempRoleIconList"></param>
            /// <param name="_parent"></param>
            private void CreateRoleIconitem(List<RoleIconItem> _container, List<int> _tempRoleIconList, Transform _parent, Vector3 _scale, RoleIconItem.RoleType _roleViewType)
            {
                if (_container == null)
                {
                    // A null container means no icons are created.
                    return;
                }
                RoleIconItem createItem;
                for (int j = 0; j < _tempRoleIconList.Count; j++)
                {
                    if (j >= _container.Count)
                    {
                        createItem = GameEntry.GOPool.GetGameObjectByPrefab<RoleIconItem>(m_levelRoleIconItem);
                        createItem.transform.SetParent(_parent);
                        createItem.transform.RectTransform().localPosition = Vector3.zero;
                        createItem.transform.RectTransform().localScale = Vector3.one;
                        createItem.SetActive(true);
                        createItem.m_actionClickIcon = m_actionClickRole;
                        createItem.m_actionShowAnimEnd = this.m_actionShowAnimEnd;
                        _container.Add(createItem);
                    }
                    else
                    {
                        createItem = _container[j];
                    }
                    // Each icon gets the map background size as its bounds and this node's scene
                    // for unlock reports.
                    createItem.SetRoleData(m_thisItemWindow, _tempRoleIconList[j], m_levelBg.rectTransform.sizeDelta, _scale, _roleViewType, m_currentScene, _parent);
                }
            }
            /// <summary>
            /// 释放当前一个节点关卡数据
            /// </summary>
            public void ClearLevelItemData()
            {
                if (m_chapterRoleItemList != null && m_chapterRoleItemList.Count > 0)
                {
                    for (int i = 0; i < m_chapterRoleItemList.Count; i++)
                    {
                        GameEntry.GOPool.ReleaseObject(m_chapterRoleItemList[i].gameObject);
                    }
                    m_chapterRoleItemList.Clear();
                }
                if (m_chapterMoreViewItem != null)
                {
                    GameEntry.GOPool.ReleaseObject(m_chapterMoreViewItem.gameObject);
                    m_chapterMoreViewItem = null;
                }
                if (m_levelIconViewItem != null)
                {
                    GameEntry.GOPool.ReleaseObject(m_levelIconViewItem.gameObject);
                    m_levelIconViewItem = null;
                }
            }
            #endregion
        }

        /// <summary>
        /// 一个角色节点的基础布局
        /// </summary>
        public class RoleIconItem : MonoBehaviour
        {
            [UIChildAttribute("coordinate")]
            public RectTransform m_roleInfoTr;
            [UIChildAttribute("img_head")]
            public Image m_roleIcon;
            [UIChildAttribute("img_intimacy")]
            public Image m_roleIntimacy;
            [UIChildAttribute("txt_intimacy_number")]
            public Text m_roleIntimacyNumber;
            [UIChildAttribute("img_mark1")]
            public Image m_roleMask;
            [UIChildAttribute("img_coordinate")]
            public Image m_roleIconBgArrow;
            /// <summary>
            /// Pop-in animation played by ShowRole.
            /// </summary>
            [UIChildAttribute("this")]
            public Animation m_roleIconAnimation;
            /// <summary>
            /// Holder of the four function buttons. ChangeFuncBallRotate rotates it to point the
            /// ring away from the map edges.
            /// </summary>
            [UIChildAttribute("ball")]
            public RectTransform m_roleFunctionBtnTr;
            [UIChildAttribute("instance", typeof(RoleFunctionBtn))]
            public RoleFunctionBtn m_roleFunctionInstanceBtn;
            [UIChildAttribute("roleInfo", typeof(RoleFunctionBtn))]
            public RoleFunctionBtn m_roleFunctionRoleInfoBtn;
            [UIChildAttribute("date", typeof(RoleFunctionBtn))]
            public RoleFunctionBtn m_roleFunctionDateBtn;
            [UIChildAttribute("chat", typeof(RoleFunctionBtn))]
            public RoleFunctionBtn m_roleFunctionChatBtn;
            private bool m_roleFunctionBtnIsOpen = false;
            /// <summary>
            /// 角色按钮是否打开
            /// </summary>
            public bool RoleFunctionBtnIsOpen
            {
                get
                {
                    return m_roleFunctionBtnIsOpen;
                }
                // Open icons sort one level above closed ones. For example, form depth 10 gives 12
                // when open and 11 when closed, so an open ring draws over neighbouring icons.
                set
                {
                    m_roleFunctionBtnIsOpen = value;
                    m_buttonCanvas.sortingOrder = m_thisWindow.Depth + (m_roleFunctionBtnIsOpen ? 2 : 1);
                }
            }
            public Config.RoleConfig.Record GetCurrentRoleConfig { get => m_currentRoleConfig; }

            private RoleInfo m_currentRoleInfo;
            private Config.RoleConfig.Record m_currentRoleConfig;
            /// <summary>
            /// The icon's own canvas, with override sorting, so each icon can set its sorting order
            /// independently of the form.
            /// </summary>
            private Canvas m_buttonCanvas;
            private GraphicRaycaster m_buttonGraphicRaycaster;
            private Transform m_thisParent;
            private UGuiForm m_thisWindow;
            /// <summary>
            /// Chat dialog cached by FuncBtnIsOpen for the chat button.
            /// </summary>
            private DialogInfo m_currentRoleDialogInfo;
            /// <summary>
            /// 距左下右上的距离
            /// </summary>
            private RoleType m_roleIconType = RoleType.details;//控制显示详细
            /// <summary>
            /// Map size from SetRoleData. Zero means no direction is computed.
            /// </summary>
            private Vector2 m_maxXY = Vector2.zero;
            /// <summary>
            /// Half-extent of the opened ring on each axis, measured once in Awake.
            /// </summary>
            private Vector2 m_roleIconMaxRange = Vector2.zero;
            public Action<Config.RoleConfig.Record> m_actionClickIcon;
            public Action<LevelFunctionUnlockData> m_actionShowAnimEnd;
            /// <summary>
            /// Offset of the icon from its parent. ComputeRoleIconDirection adds it to the parent's
            /// position.
            /// </summary>
            private Vector3 m_thisLocaPos = new Vector3(0, 100, 0);

            #region 广播事件
            /// <summary>
            /// Callback from ShowRole, run once by RoleIconAnimationEnd.
            /// </summary>
            private Action m_rolePlayEndBack;
            #endregion
            /// <summary>
            /// One-time setup: click handler, button layout reset, own canvas, ring extent, and the
            /// four function button actions.
            /// </summary>
            private void Awake()
            {
                this.BindUIChildren();
                m_roleIcon.AddClickListener(OnClikRoleIcon);
                ResetStarPos();
                AddCanvas();

                //获取气泡最大范围
                float tempX = 0;
                float tempY = 0;
                // The margin is the instance button's icon width plus 50, added on both axes. For
                // example, buttons reaching x 120 and y 160 with a 60-wide icon give a range of
                // (230, 270).
                float tempsizeX = Mathf.Abs(m_roleFunctionInstanceBtn.m_btnIcon.rectTransform.sizeDelta.x) + 50;
                tempX = Mathf.Max(Mathf.Abs(m_roleFunctionInstanceBtn.transform.RectTransform().localPosition.x),
                    Mathf.Abs(m_roleFunctionRoleInfoBtn.transform.RectTransform().localPosition.x),
                    Mathf.Abs(m_roleFunctionDateBtn.transform.RectTransform().localPosition.x),
                    Mathf.Abs(m_roleFunctionChatBtn.transform.RectTransform().localPosition.x)) + tempsizeX;
                tempY = Mathf.Max(Mathf.Abs(m_roleFunctionInstanceBtn.transform.RectTransform().localPosition.y),
                    Mathf.Abs(m_roleFunctionRoleInfoBtn.transform.RectTransform().localPosition.y),
                    Mathf.Abs(m_roleFunctionDateBtn.transform.RectTransform().localPosition.y),
                    Mathf.Abs(m_roleFunctionChatBtn.transform.RectTransform().localPosition.y)) + tempsizeX;
                m_roleIconMaxRange = new Vector2(tempX, tempY);
                // Each function button opens its form for this role and then re-sends the icon
                // click. Through ResetRoleIconFuncBtn, that click closes this open ring.
                m_roleFunctionInstanceBtn.m_actionOnClickFuncBtn = () =>
                {
                    UIExt.OpenUIForm<UIInstance>(GameEntry.UI, UIGroup.Default, true, m_currentRoleConfig.id);
                    OnClikRoleIcon();
                };
                m_roleFunctionRoleInfoBtn.m_actionOnClickFuncBtn = () =>
                {
                    UIExt.OpenUIForm<UIRoleInfo1>(GameEntry.UI, UIGroup.Default, true, m_currentRoleConfig.id);
                    OnClikRoleIcon();
                };
                m_roleFunctionDateBtn.m_actionOnClickFuncBtn = () =>
                {
                    UIExt.OpenUIForm<UIDateCard>(GameEntry.UI, UIGroup.Default, true, m_currentRoleConfig.id);
                    OnClikRoleIcon();
                };
                m_roleFunctionChatBtn.m_actionOnClickFuncBtn = () =>
                {
                    // The chat form opens only when FuncBtnIsOpen has cached a dialog for the
                    // role; otherwise the click just closes the ring.
                    if (m_currentRoleDialogInfo != null)
                    {
                        UIExt.OpenUIForm<UIAppMessage>(GameEntry.UI, UIGroup.Default, true, m_currentRoleDialogInfo);
                    }
                    OnClikRoleIcon();
                };
                m_roleIntimacy.fillOrigin = 0;
            }

            /// <summary>
            /// Called from both Awake and SetRoleData, so a pooled icon always has its canvas and a
            /// raycaster. The raycaster is what lets clicks reach graphics under a nested canvas.
            /// </summary>
            private void AddCanvas()
            {
                if (m_buttonCanvas == null)
                {
                    m_buttonCanvas = gameObject.GetOrAddComponent<Canvas>();
                    m_buttonCanvas.overrideSorting = true;
                }
                if (m_buttonGraphicRaycaster == null)
                {
                    m_buttonGraphicRaycaster = gameObject.GetOrAddComponent<GraphicRaycaster>();
                }
            }
            /// <summary>
            /// 修改星座位置
            /// </summary>
            private void ResetStarPos()
            {
                // Moves the ring holder and the info holder to the icon's origin and shifts every
                // button down by the sum of both holders' vertical offsets. The buttons are then
                // hidden until a ring opens.
                float tempLocaPos = Mathf.Abs(m_roleFunctionBtnTr.localPosition.y) + Mathf.Abs(m_roleInfoTr.localPosition.y);
                m_roleFunctionBtnTr.localPosition = Vector3.zero;
                m_roleInfoTr.localPosition = Vector3.zero;
                m_roleFunctionInstanceBtn.transform.RectTransform().SetLocalPositionY(m_roleFunctionInstanceBtn.transform.RectTransform().localPosition.y - tempLocaPos);
                m_roleFunctionRoleInfoBtn.transform.SetLocalPositionY(m_roleFunctionRoleInfoBtn.transform.RectTransform().localPosition.y - tempLocaPos);
                m_roleFunctionDateBtn.transform.SetLocalPositionY(m_roleFunctionDateBtn.transform.RectTransform().localPosition.y - tempLocaPos);
                m_roleFunctionChatBtn.transform.SetLocalPositionY(m_roleFunctionChatBtn.transform.RectTransform().localPosition.y - tempLocaPos);
                m_roleFunctionInstanceBtn.SetActive(false);
                m_roleFunctionRoleInfoBtn.SetActive(false);
                m_roleFunctionDateBtn.SetActive(false);
                m_roleFunctionChatBtn.SetActive(false);
            }
            #region 数据刷新
            /// <summary>
            /// 设置RoleData
            /// </summary>
            /// <param name="_winForm"></param>
            /// <param name="_roleId"></param>
            /// <param name="_maxRange">设置显示的最大范围</param>
            public void SetRoleData(UGuiForm _winForm, int _roleId, Vector2 _maxRange, Vector3 _scale, RoleType _roleViewType, Config.SceneConfig.Record _currentScene, Transform _parentTr)
            {
                AddCanvas();
                Data.RoleData roleData = GameEntry.Data.GetData<Data.RoleData>();
                m_thisWindow = _winForm;
                // Sorting starts one above the form's depth, which is the closed state.
                m_buttonCanvas.sortingOrder = m_thisWindow.Depth + 1;
                m_thisParent = _parentTr;
                m_roleIconType = _roleViewType;
                m_roleIconBgArrow.enabled = m_roleIconType == RoleType.details;
                m_currentRoleConfig = Config.RoleConfig.FindConfigByid(_roleId);
                // The game object is renamed to the role's localized name.
                name = LanguageManager.GetLanguage(m_currentRoleConfig.name);
                m_currentRoleInfo = roleData.FindRoleInfoByRoleId(_roleId);
                m_maxXY = _maxRange;
                m_roleIcon.ChangeSprite(m_currentRoleConfig.icon, null);
                // Intimacy level and bar change only when the role has favor data; otherwise the
                // values already on the icon stay.
                if (m_currentRoleInfo.favorData != null)
                {
                    m_roleIntimacyNumber.text = m_currentRoleInfo.favorData.grade + "";
                    Config.FavorConfig.Record record = Config.FavorConfig.FindConfigByid(m_currentRoleInfo.favorData.grade);
                    if (record != null)
                    {
                        m_roleIntimacy.fillAmount = 0f;
                        // The bar target is exp over the level's requirement for this role. For
                        // example, 30 of 120 gives 0.25, tweened up from 0 over 0.5 s.
                        float tempFil = (float)m_currentRoleInfo.favorData.exp / record.GetFavorExpRoleId(m_currentRoleConfig.id);
                        m_roleIntimacy.DOFillAmount(tempFil, 0.5f);
                    }
                }

                transform.RectTransform().localPosition = m_thisLocaPos;
                transform.RectTransform().localScale = _scale;
                RoleFunctionBtnIsOpen = false;
                bool funcDungeonBtnIsOpen = false;
                bool funcRoleInfoBtnIsOpen = false;
                bool funcDateBtnIsOpen = false;
                bool funcSocialBtnIsOpen = false;
                // Each button's colour and interactivity follow its unlock state. SetBtnIconOpen
                // also collapses and hides the button.
                CheckFunctionBtnIsUnlock(_roleId, out funcDungeonBtnIsOpen, out funcRoleInfoBtnIsOpen, out funcDateBtnIsOpen, out funcSocialBtnIsOpen);
                m_roleFunctionInstanceBtn.SetBtnIconOpen(funcDungeonBtnIsOpen);
                m_roleFunctionRoleInfoBtn.SetBtnIconOpen(funcRoleInfoBtnIsOpen);
                m_roleFunctionDateBtn.SetBtnIconOpen(funcDateBtnIsOpen);
                m_roleFunctionChatBtn.SetBtnIconOpen(funcSocialBtnIsOpen);
                RefreshFunctionArrow();
                // Rotation is reset before it is applied, because Rotate is relative. Without the
                // reset, a reused icon would add the new angle to the old one.
                ChangeFuncBallRotate(false);
                ChangeFuncBallRotate(true);
                FunctionData functionData = GameEntry.CustomData.GetCustomData<FunctionData>();
                bool funcIsUnLock = functionData.IsUnlock((FunctionUnlockConfig_Type)m_currentRoleConfig.role_unlock);
                bool newIsUnLock = GameEntry.Function.IsNewUnlock((FunctionUnlockConfig_Type)m_currentRoleConfig.role_unlock) && funcIsUnLock;
                // A newly unlocked role hides its icon and reports itself; ShowRole reveals it
                // later.
                if (newIsUnLock)
                {
                    this.SetActive(!newIsUnLock);
                    m_actionShowAnimEnd?.Invoke(new LevelFunctionUnlockData() { _type = UILevelFunctionUnlockType.role, m_roleUnlock = m_currentRoleConfig, m_sceneUnlock = _currentScene, _functionType = (FunctionUnlockConfig_Type)m_currentRoleConfig.role_unlock });
                }
            }
            /// <summary>
            /// 根据角色ID查询各功能是否解锁
            /// </summary>
            /// <param name="_roleId"></param>
            /// <param name="funcDungeonBtnIsUnLock"></param>
            /// <param name="funcRoleInfoBtnIsUnLock"></param>
            /// <param name="funcDateBtnIsUnLock"></param>
            /// <param name="funcSocialBtnIsUnLock"></param>
            private static void CheckFunctionBtnIsUnlock(int _roleId, out bool funcDungeonBtnIsUnLock, out bool funcRoleInfoBtnIsUnLock, out bool funcDateBtnIsUnLock, out bool funcSocialBtnIsUnLock)
            {
                Config.FunctionUnlockConfig_Type funcDungeonType = Config.FunctionUnlockConfig_Type.open_dungeon_adam;
                Config.FunctionUnlockConfig_Type funcBiosType = Config.FunctionUnlockConfig_Type.open_bios_adam;
                Config.FunctionUnlockConfig_Type funcDateType = Config.FunctionUnlockConfig_Type.date_adam;
                switch (_roleId)
                {
                    case 1:
                        funcDungeonType = Config.FunctionUnlockConfig_Type.open_dungeon__ben;
                        funcBiosType = Config.FunctionUnlockConfig_Type.open_bios_ben;
                        funcDateType = Config.FunctionUnlockConfig_Type.date_ben;
                        break;
                    case 2:
                        funcDungeonType = Config.FunctionUnlockConfig_Type.open_dungeon_charlie;
                        funcBiosType = Config.FunctionUnlockConfig_Type.open_bios_charlie;
                        funcDateType = Config.FunctionUnlockConfig_Type.date_charlie;
                        break;
                    case 3:
                        funcDungeonType = Config.FunctionUnlockConfig_Type.open_dungeon_naoh;
                        funcBiosType = Config.FunctionUnlockConfig_Type.open_bios_noah;
                        funcDateType = Config.FunctionUnlockConfig_Type.date_noah;
                        break;
                    case 4:
                        funcDungeonType = Config.FunctionUnlockConfig_Type.open_dungeon_adam;
                        funcBiosType = Config.FunctionUnlockConfig_Type.open_bios_adam;
                        funcDateType = Config.FunctionUnlockConfig_Type.date_adam;
                        break;
                    default:
                        break;
                }
                funcDungeonBtnIsUnLock = GameEntry.CustomData.GetCustomData<FunctionData>().IsUnlock(funcDungeonType);
                funcRoleInfoBtnIsUnLock = GameEntry.CustomData.GetCustomData<FunctionData>().IsUnlock(funcBiosType);
                funcDateBtnIsUnLock = GameEntry.CustomData.GetCustomData<FunctionData>().IsUnlock(funcDateType);
                funcSocialBtnIsUnLock = GameEntry.CustomData.GetCustomData<FunctionData>().IsUnlock(Config.FunctionUnlockConfig_Type.message);
            }
            /// <summary>
            /// 角色坐标大小需要关卡大小数据
            /// </summary>
            /// <param name="_isChange"></param>
            private void ChangeFuncBallRotate(bool _isChange)
            {
                if (_isChange)
                {
                    UILevelDirection _curDirection = ComputeRoleIconDirection();
                    m_roleFunctionBtnTr.Rotate(new Vector3(0, 0, (int)_curDirection));
                    Vector3 _curEulerAngles = new Vector3(0, 0, -(int)_curDirection);
                    m_roleFunctionInstanceBtn.SetRotation(_curEulerAngles);
                    m_roleFunctionRoleInfoBtn.SetRotation(_curEulerAngles);
                    m_roleFunctionDateBtn.SetRotation(_curEulerAngles);
                    m_roleFunctionChatBtn.SetRotation(_curEulerAngles);
                }
                else
                {
                    m_roleFunctionBtnTr.localEulerAngles = Vector3.zero;
                    m_roleFunctionInstanceBtn.transform.RectTransform().localEulerAngles = Vector3.zero;
                    m_roleFunctionRoleInfoBtn.transform.RectTransform().localEulerAngles = Vector3.zero;
                    m_roleFunctionDateBtn.transform.RectTransform().localEulerAngles = Vector3.zero;
                    m_roleFunctionChatBtn.transform.RectTransform().localEulerAngles = Vector3.zero;
                }
            }
            #endregion
            /// <summary>
            /// Reports a click only after a role has been assigned.
            /// </summary>
            private void OnClikRoleIcon()
            {
                if (m_currentRoleConfig != null)
                {
                    m_actionClickIcon?.Invoke(m_currentRoleConfig);
                }
            }
            #region 其他方法
            /// <summary>
            /// 是否是这个角色
            /// </summary>
            /// <param name="_role"></param>
            /// <returns></returns>
            public bool IsThisRole(Config.RoleConfig.Record _role)
            {
                // Null never matches, which is how a null click closes every ring.
                return _role != null && m_currentRoleConfig.id == _role.id;
            }
            /// <summary>
            /// 显示角色
            /// </summary>
            public void ShowRole(Action _back)
            {
                this.SetActive(true);
                m_rolePlayEndBack = _back;
                transform.RectTransform().localScale = new Vector3(0.1F, 0.1F, 0.1F);
                m_roleIconAnimation.Play();
                Debug.Log("LevelRole Play End id = ");
            }
            /// <summary>
            /// 动画执行完毕
            /// </summary>
            public void RoleIconAnimationEnd()
            {
                m_rolePlayEndBack?.Invoke();
                m_rolePlayEndBack = null;
                UnityEngine.Debug.Log("roleAnimitionPlayEnd");
            }
            /// <summary>
            /// 显示角色功能按钮
            /// </summary>
            /// <param name="_isShow"></param>
            public void ShowRoleIconFuncBtn(bool _isShow)
            {
                RoleFunctionBtnIsOpen = m_roleFunctionBtnIsOpen && _isShow ? !_isShow : _isShow;
                m_roleFunctionInstanceBtn.ShowBtnAnimi(m_roleFunctionBtnIsOpen, 0f);
                m_roleFunctionRoleInfoBtn.ShowBtnAnimi(m_roleFunctionBtnIsOpen, 0.1f);
                m_roleFunctionDateBtn.ShowBtnAnimi(m_roleFunctionBtnIsOpen, 0.2f);
                m_roleFunctionChatBtn.ShowBtnAnimi(m_roleFunctionBtnIsOpen, 0.3f);
            }
            /// <summary>
            /// 刷新解锁角标
            /// </summary>
            public void RefreshFunctionArrow()
            {
                bool funcDungeonBtnIsUnLock = false;
                bool funcRoleInfoBtnIsUnLock = false;
                bool funcDateBtnIsUnLock = false;
                bool funcSocialBtnIsUnLock = false;
                CheckFunctionBtnIsUnlock(m_currentRoleConfig.id, out funcDungeonBtnIsUnLock, out funcRoleInfoBtnIsUnLock, out funcDateBtnIsUnLock, out funcSocialBtnIsUnLock);
                bool _isShowDate = FuncBtnIsOpen(RoleFuncTipsType.Date) && funcDateBtnIsUnLock;
                m_roleFunctionDateBtn.SetFuncBtnMask(_isShowDate);
                bool _isShowRoleFile = FuncBtnIsOpen(RoleFuncTipsType.RoleFile) && funcRoleInfoBtnIsUnLock;
                m_roleFunctionRoleInfoBtn.SetFuncBtnMask(_isShowRoleFile);
                bool _isShowDungeon = FuncBtnIsOpen(RoleFuncTipsType.Copy) && funcDungeonBtnIsUnLock;
                m_roleFunctionInstanceBtn.SetFuncBtnMask(_isShowDungeon);
                bool _isShowMessage = FuncBtnIsOpen(RoleFuncTipsType.Chat) && funcSocialBtnIsUnLock;
                m_roleFunctionChatBtn.SetFuncBtnMask(_isShowMessage);
                bool _isShowMask = _isShowDate || _isShowRoleFile || _isShowDungeon || _isShowMessage;
                m_roleMask.enabled = _isShowMask;
            }
            /// <summary>
            /// 角色的功能按钮角标是否打开
            /// </summary>
            /// <param name="_type"></param>
            /// <returns></returns>
            private bool FuncBtnIsOpen(RoleFuncTipsType _type)
            {
                if (m_currentRoleConfig == null)
                {
                    return false;
                }
                bool _repoint = false;
                switch (_type)
                {
                    case RoleFuncTipsType.Date:
                        Data.CardData _cardData = GameEntry.Data.GetData<Data.CardData>();
                        for (int j = 0; j < Config.DateConfig.Count; j++)
                        {
                            // Date records are looked up by ids 1 through Count, and a missing id
                            // is skipped. Only records for this role are checked.
                            Config.DateConfig.Record _curDateRecord = Config.DateConfig.FindConfigByid(j + 1);
                            if (_curDateRecord != null && m_currentRoleConfig.id == _curDateRecord.role)
                            {
                                List<int> _curCardIdArr = _curDateRecord.pre_card;
                                for (int k = 0; k < _curCardIdArr.Count; k++)
                                {
                                    CardInfo _curCardInfo = _cardData.FindCardInfoById(_curCardIdArr[k]);
                                    // A pre card that exists with preEventUnlock 0 raises the
                                    // badge. The break leaves only the card loop; the outer loop
                                    // keeps scanning with the flag already set.
                                    if (_curCardInfo != null && _curCardInfo.preEventUnlock == 0)
                                    {
                                        _repoint = true;
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    case RoleFuncTipsType.RoleFile:
                        Data.RoleData _roleData = GameEntry.Data.GetData<Data.RoleData>();
                        RoleInfo _curRoleInfo = _roleData.FindRoleInfoByRoleId(m_currentRoleConfig.id);
                        if (_curRoleInfo != null)
                        {
                            //详情文件
                            for (int j = 0; j < m_currentRoleConfig.personal_file.Count; j++)
                            {
                                Config.PersonalFileConfig.Record _curFileRecord = Config.PersonalFileConfig.FindConfigByid(m_currentRoleConfig.personal_file[j]);
                                if (_curFileRecord.IsUnLock())
                                {
                                    // Each unlocked file has places 1 to 5. A place raises the
                                    // badge if it is not opened yet, needs a nonzero star count,
                                    // and the role's file stars reach it, for example 4 stars
                                    // against a place that needs 3.
                                    for (int k = 1; k <= 5; k++)
                                    {
                                        Config.PersonalFileConfig_Place _curPlaceData = _curFileRecord.GetPlaceByPlaceId(k);
                                        RoleFileInfo _curRoleFileInfo = _curRoleInfo.fileData.Find(a => a.id == m_currentRoleConfig.personal_file[j]);
                                        bool _isPlaceOpenStatus = _curRoleFileInfo != null && _curRoleFileInfo.openedPlaceArr.Contains(k);
                                        if (!_isPlaceOpenStatus && _curRoleInfo.fileStar >= _curPlaceData.star && _curPlaceData.star > 0)
                                        {
                                            _repoint = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case RoleFuncTipsType.Copy:
                        Data.DungeonData _dungeonData = GameEntry.Data.GetData<Data.DungeonData>();
                        // The dungeon badge follows whether a first-clear award is available for
                        // this role.
                        _repoint = _dungeonData.HasDungeonFristAward(m_currentRoleConfig.id);
                        return _repoint;
                    case RoleFuncTipsType.Chat:
                        Data.SocialData _socialData = GameEntry.Data.GetData<DalveTec.Data.SocialData>();
                        // This also stores the dialog for the chat button, so it must run before
                        // the chat button can open anything. A dialog that exists and is not
                        // finished raises the badge.
                        DialogInfo _curRoleDialog = m_currentRoleDialogInfo = _socialData.GetMessageDialogInfoByRoleId(m_currentRoleConfig.id);
                        return _curRoleDialog != null && !(_curRoleDialog.dialogState == DialogState.finish);
                    default:
                        break;
                }
                return _repoint;
            }
            /// <summary>
            /// Compares the ring's extent around the icon with half the map size to pick the
            /// direction the ring should open. For example, map (1000, 800) gives limits of ±500
            /// and ±400; an icon at (-450, 0) with range (200, 200) has a left edge of -650, beyond
            /// -500, while its other edges are inside, so the result is downRight.
            /// </summary>
            private UILevelDirection ComputeRoleIconDirection()
            {
                UILevelDirection _curDirection = UILevelDirection.none;
                if (m_maxXY == Vector2.zero)
                {
                    return UILevelDirection.none;
                }
                Vector3 _curLocalPosition = m_thisParent.localPosition + m_thisLocaPos;
                float _leftX = _curLocalPosition.x - m_roleIconMaxRange.x;
                float _rightX = _curLocalPosition.x + m_roleIconMaxRange.x;
                float _topY = _curLocalPosition.y + m_roleIconMaxRange.y;
                float _bottomY = _curLocalPosition.y - m_roleIconMaxRange.y;

                float _leftMax = -(m_maxXY.x / 2);
                float _rightMax = m_maxXY.x / 2;
                float _bottomMax = -(m_maxXY.y / 2);
                float _topMax = m_maxXY.y / 2;
                // Branches are tested in order and the first match wins. When none matches, the
                // result stays none.
                if (_topY < _topMax && _bottomY > _bottomMax && _leftX < _leftMax && _rightX < _rightMax)
                {
                    _curDirection = UILevelDirection.downRight;
                }
                else if (_topY < _topMax && _bottomY > _bottomMax && _leftX > _leftMax && _rightX > _rightMax)
                {
                    _curDirection = UILevelDirection.downLeft;
                }
                else if (_topY < _topMax && _bottomY < _bottomMax && _leftX > _leftMax && _rightX < _rightMax)
                {
                    _curDirection = UILevelDirection.up;
                }
                else if (_topY < _topMax && _bottomY < _bottomMax && _leftX < _leftMax && _rightX < _rightMax)
                {
                    _curDirection = UILevelDirection.upRight;
                }
                else if (_topY < _topMax && _bottomY < _bottomMax && _leftX > _leftMax && _rightX > _rightMax)
                {
                    _curDirection = UILevelDirection.upLeft;
                }
                else if (_topY < _topMax && _bottomY > _bottomMax && _leftX < _leftMax && _rightX < _rightMax)
                {
                    _curDirection = UILevelDirection.right;
                }
                else if (_topY < _topMax && _bottomY > _bottomMax && _leftX > _leftMax && _rightX > _rightMax)
                {
                    _curDirection = UILevelDirection.left;
                }
                return _curDirection;
            }

            #endregion
            #region 角色功能按钮
            /// <summary>
            /// 信息查看、约会等功能按钮
            /// </summary>
            public class RoleFunctionBtn : MonoBehaviour
            {
                [UIChildAttribute("*",1)]
                public Image m_btnIcon;
                [UIChildAttribute("this")]
                public Button m_btn;
                [UIChildAttribute("img_mark")]
                public Image m_btnIconMask;
                /// <summary>
                /// Tween for the current show or hide move. It is finished early when a new move
                /// starts.
                /// </summary>
                private Tweener m_ShowBtnTween;
                /// <summary>
                /// Open position, taken from the button's layout in Awake. The hidden position is
                /// the ring centre.
                /// </summary>
                private Vector3 m_endPostion = Vector3.zero;
                public Action m_actionOnClickFuncBtn;
                private void Awake()
                {
                    this.BindUIChildren();
                    m_endPostion = transform.RectTransform().localPosition;
                    m_btn.onClick.AddListener(OnClikBtn);
                }
                /// <summary>
                /// Collapses the button to the ring centre, sets one colour for unlocked and
                /// another for locked, enables the button only when unlocked, and hides it.
                /// </summary>
                public void SetBtnIconOpen(bool _isOpen)
                {
                    transform.RectTransform().localPosition = Vector3.zero;
                    m_btnIcon.color = _isOpen ? new Color(0.88235295F, 0.14509805F, 0.4392157F) : new Color(0.58431375F, 0.58431375F, 0.58431375F);
                    m_btn.SetEnable(_isOpen);
                    this.SetActive(false);
                }

                /// <summary>
                /// 显示按钮动画
                /// </summary>
                /// <param name="_isShow"></param>
                public void ShowBtnAnimi(bool _isShow, float _delay)
                {
                    // A running tween is completed first, so its end state, including a pending
                    // hide, applies before the new move starts.
                    if (m_ShowBtnTween != null && m_ShowBtnTween.IsPlaying())
                    {
                        m_ShowBtnTween.Complete();
                    }
                    if (_isShow)
                    {
                        this.SetActive(_isShow);
                        m_ShowBtnTween = transform.RectTransform().DOLocalMove(m_endPostion, 0.1F);
                    }
                    else
                    {
                        m_ShowBtnTween = transform.RectTransform().DOLocalMove(Vector3.zero, 0.1F);
                        // The button is deactivated only after it has slid back to the centre.
                        m_ShowBtnTween.onComplete = () =>
                        {
                            this.SetActive(_isShow);
                        };
                    }
                    // The delay comes from ShowRoleIconFuncBtn and staggers the four buttons.
                    m_ShowBtnTween.SetDelay<Tweener>(_delay);
                }
                /// <summary>
                /// Relative rotation. ChangeFuncBallRotate resets the angles before calling it.
                /// </summary>
                public void SetRotation(Vector3 _rotate)
                {
                    transform.RectTransform().Rotate(_rotate);
                }
                /// <summary>
                /// Shows or hides the button's badge.
                /// </summary>
                public void SetFuncBtnMask(bool _isShow)
                {
                    m_btnIconMask.enabled = _isShow;
                }
                private void OnClikBtn()
                {
                    m_actionOnClickFuncBtn?.Invoke();
                }
            }

            #endregion
            /// <summary>
            /// Badge kinds checked by FuncBtnIsOpen, one for each function button.
            /// </summary>
            public enum RoleFuncTipsType
            {
                Date, RoleFile, Copy, Chat
            }
            /// <summary>
            /// details shows the arrow background and is used for icons placed on nodes; simple is
            /// used inside grid popups.
            /// </summary>
            public enum RoleType
            {
                simple, details
            }
        }

        /// <summary>
        /// 关卡图标样式
        /// </summary>
        public class LevelIconItem : MonoBehaviour
        {
            [UIChildAttribute("img_bubble")]
            public Image m_levelBubbleBg;
            [UIChildAttribute("txt_hp_samll")]
            public Text m_levelNeed;
            [UIChildAttribute("img_heart_small")]
            public Image m_levelBubbleHeart;
            [UIChildAttribute("img_line")]
            public Image m_levelBubbleLine;
            [UIChildAttribute("img_live")]
            public Image m_levelLiveMask;
            [UIChildAttribute("img_mark_big")]
            public Image m_levelLiveBigMask;
            [UIChildAttribute("img_lock")]
            public Image m_levelLiveLock;
            [UIChildAttribute("this")]
            public Animation m_levelShowAnim;
            /// <summary>
            /// Same child as m_levelLiveBigMask, bound as its Animation.
            /// </summary>
            [UIChildAttribute("img_mark_big")]
            public Animation m_levelIconMaskAnim;
            private Config.LevelConfig.Record m_currentLevelConfig;
            private Config.ChapterConfig.Record m_currentChapterConfig;
            private LevelInfo m_currentLevelInfo;
            public Action m_actionLevel;
            public Config.LevelConfig.Record GetCurrentConfig { get => m_currentLevelConfig; }
            private void Awake()
            {
                this.BindUIChildren();
                m_levelBubbleBg.AddClickListener(OnClickLevel);
                // Pivot at the lower-left corner, so the (0, 35) position set in SetLevlData
                // places the bubble's corner above its parent's origin.
                transform.RectTransform().pivot = Vector2.zero;
            }
            /// <summary>
            /// Shows the level's stamina cost and lock state, based on whether the user's exp meets
            /// the level's subscriber requirement, and starts its animations.
            /// </summary>
            public void SetLevlData(Config.LevelConfig.Record _levelConfig, LevelInfo _levelInfo)
            {
                m_currentLevelConfig = _levelConfig;
                m_currentLevelInfo = _levelInfo;
                Data.LevelData _levelData = GameEntry.Data.GetData<Data.LevelData>();
                m_currentChapterConfig = _levelData.NewChapterConfig;
                Data.UserData _userData = GameEntry.Data.GetData<Data.UserData>();
                transform.RectTransform().localPosition = new Vector2(0, 35);
                bool isUnlock = false;
                if (m_currentLevelConfig != null && m_currentLevelInfo != null)
                {
                    m_levelNeed.text = "-" + m_currentLevelConfig.vit_cost;
                    // The level is unlocked when the user's exp reaches the subscriber
                    // requirement, for example 500 against 450.
                    isUnlock = _userData.currExp >= m_currentLevelConfig.subscribers;
                    m_levelNeed.enabled = isUnlock;
                    m_levelBubbleHeart.enabled = isUnlock;
                    m_levelBubbleLine.enabled = isUnlock;
                    m_levelLiveMask.enabled = isUnlock && m_currentLevelConfig.is_live;
                    m_levelLiveBigMask.enabled = isUnlock;
                    // The lock icon and grey tint appear whenever the level is locked.
                    m_levelLiveLock.enabled = m_currentLevelInfo == null || !isUnlock;
                    transform.SetGray(!isUnlock);
                }

                // The show animation plays here only for an unlocked level whose scene has no
                // unlock requirement. A level on a newly unlocked scene waits for ShowThisLevel at
                // the end of the landmark reveal.
                SceneConfig.Record schaptConfig = Config.SceneConfig.FindConfigByid(_levelConfig.level_location);
                if (schaptConfig != null && schaptConfig.scene_unlock == 0 && isUnlock)
                {
                    m_levelShowAnim.Play();
                }
                // The mask animation plays for every bubble.
                m_levelIconMaskAnim.Play();
            }
            public void ShowThisLevel()
            {
                this.SetActive(true);
                m_levelShowAnim.Play();
            }
            /// <summary>
            /// Click flow: lock check, then the live or ordinary branch, each with a first-play
            /// stamina check, then the story or the live screens.
            /// </summary>
            private void OnClickLevel()
            {
                // The click action runs first and closes every role ring, even when the level
                // turns out to be locked.
                m_actionLevel?.Invoke();
                Data.UserData _userData = GameEntry.Data.GetData<Data.UserData>();
                if (_userData.currExp < m_currentLevelConfig.subscribers)
                {
                    UIExt.OpenUIForm<UIUnlockTips>(GameEntry.UI, UIGroup.Popup, false);
                    GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("UILevel_unlock", true, m_currentLevelConfig.subscribers));
                }
                else
                {
                    if (m_currentLevelConfig.is_live)
                    {
                        Data.LevelData levelData = GameEntry.Data.GetData<Data.LevelData>();
                        LevelInfo levelInfo = levelData.FindLevel(m_currentLevelConfig.id);
                        //这种直播性质的关卡，检查体力
                        if (levelInfo != null && levelInfo.historyStar == 0 && GameEntry.Data.GetData<Data.UserData>().CurrentVit < m_currentLevelConfig.vit_cost)
                        {
                            // Stamina is checked only for a first play, with zero history stars,
                            // and only if the level info exists. Too little stamina opens a
                            // confirm dialog and stops.
                            UIExt.OpenUIForm<UIDialogOkCancle>(GameEntry.UI, UIGroup.Popup, false, new UIDialogOkCancle.DialogData("200003")
                            {
                                onOK = () => {
                                   GameEntry.Buy.InquireBuy(2, 0);
                                }
                            });
                            return;
                        }
                        // Sets this level as current before any story or live screen opens,
                        // because OnStoryFinished and the live parameters read the current level.
                        levelData.InitCurrentLevelData(m_currentChapterConfig, m_currentLevelConfig);
                        // The pre-live story plays first when the level has a dialog and GameData
                        // allows it; OnStoryFinished then opens the live screens.
                        if (m_currentLevelConfig.dialog != 0 && GameEntry.CustomData.GetCustomData<GameData>().CanPlayLiveStory(m_currentLevelConfig.dialog))
                        {
                            UIPlot.StoryData itemProperty = new UIPlot.StoryData() { id = m_currentLevelConfig.dialog };
                            //直播前剧情，如果没查看过，先播放
                            UIExt.OpenUIForm<UIPlot>(GameEntry.UI, itemProperty);
                        }
                        else
                        {
                            // Without a story to play, the live screens open directly with the
                            // now-current chapter, level and level info.
                            UILiveParam userdata = new UILiveParam() { m_curLiveType = UILiveType.level, m_levelChapterConfig = GameEntry.Data.GetData<Data.LevelData>().NewChapterConfig, m_levelConfig = GameEntry.Data.GetData<Data.LevelData>().NewLevelConfig, m_levelInfo = GameEntry.Data.GetData<Data.LevelData>().NewLevelInfo };
                            UIExt.OpenUIForm<UIShadow>(GameEntry.UI);
                            UIExt.OpenUIForm<UILiveScene>(GameEntry.UI, UIGroup.Default, false, userdata);
                            UIExt.OpenUIForm<UISelect>(GameEntry.UI, UIGroup.Default, false, userdata);
                            UIExt.OpenUIForm<UILiveLike>(GameEntry.UI, UIGroup.Default, false, userdata);
                        }
                    }
                    else
                    {
                        Data.LevelData levelData = GameEntry.Data.GetData<Data.LevelData>();
                        LevelInfo levelInfo = levelData.FindLevel(m_currentLevelConfig.id);
                        //这种普通的剧情，检查体力
                        if (levelInfo != null && levelInfo.historyStar == 0 && GameEntry.Data.GetData<Data.UserData>().CurrentVit < m_currentLevelConfig.vit_cost)
                        {
                            UIExt.OpenUIForm<UIDialogOkCancle>(GameEntry.UI, UIGroup.Popup, false, new UIDialogOkCancle.DialogData("200003")
                            {
                                onOK = () => {
                                    UnityEngine.Debug.Log("购买体力");
                                }
                            });
                            return;
                        }
                        // Ordinary levels always open their dialog story. Its completion goes to
                        // OnStoryFinished, which sends the result.
                        levelData.InitCurrentLevelData(m_currentChapterConfig, m_currentLevelConfig);
                        UIPlot.StoryData storyData = new UIPlot.StoryData() { id = m_currentLevelConfig.dialog };
                        UIExt.OpenUIForm<UIPlot>(GameEntry.UI, storyData);
                    }
                }
            }
        }
        /// <summary>
        /// 更多样式，存放的否是关卡样式或者角色关卡样式
        /// </summary>
        public class MoreFunctionItem : MonoBehaviour
        {
            [UIChildAttribute("img_white_box")]
            public Image m_levelMoreFuncBg;
            [UIChildAttribute("img_white_arrow")]
            public Image m_levelMoreFuncArrow;
            [UIChildAttribute("img_content")]//默认的小图标
            public Image m_defultIcon;
            [UIChildAttribute("add")]
            public GridLayoutGroup m_moreFuncGrid;
            /// <summary>
            /// Role icons placed inside this popup's grid, separate from the owning node's list.
            /// </summary>
            private List<RoleIconItem> m_chapterRoleItemList;
            private LevelIconItem m_levelIconViewItem;
            private UILevelDirection m_moreFunctionDirection = UILevelDirection.left;
            /// <summary>
            /// Padding of the background around one grid cell, measured in Awake from the prefab
            /// sizes.
            /// </summary>
            private Vector2 m_bgGridInterval = Vector2.zero;
            public List<RoleIconItem> GetRoleItemList { get => m_chapterRoleItemList; private set => m_chapterRoleItemList = value; }
            private void Awake()
            {
                this.BindUIChildren();
                // The grid is fixed at three columns, which SetMoreBg relies on when sizing the
                // background.
                m_moreFuncGrid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                m_moreFuncGrid.constraintCount = 3;
                m_bgGridInterval = new Vector2(m_levelMoreFuncBg.rectTransform.sizeDelta.x - m_moreFuncGrid.cellSize.x, m_levelMoreFuncBg.rectTransform.sizeDelta.y - m_moreFuncGrid.cellSize.y);
                m_defultIcon.SetActive(false);
            }
            /// <summary>
            /// 配置个数不为0、1时候创建
            /// </summary>
            /// <param name="_moreData"></param>
            /// <param name="_posTr"></param>
            public void SetMoreFuncData(List<MoreFunctionData> _moreData, RectTransform _posTr, Vector2 m_maxXY, Action<Transform> _createLevelItem, Action<List<RoleIconItem>, List<int>, Transform, Vector3, RoleIconItem.RoleType> _createRoleItem)
            {
                if (GetRoleItemList == null)
                {
                    GetRoleItemList = new List<RoleIconItem>();
                }
                ClearMoreFuncItemData();
                MoreFunctionData _levelData = null;
                List<int> _tempRoleArr = new List<int>();
                int _createRoleItemCount = 0;
                for (int i = 0; i < _moreData.Count; i++)
                {
                    if (_moreData[i]._type == UILevelFuncBtnType.level)
                    {
                        _levelData = _moreData[i];
                        _createRoleItemCount++;
                    }
                    else if (_moreData[i]._type == UILevelFuncBtnType.role)
                    {
                        _tempRoleArr.Add(_moreData[i]._id);
                        _createRoleItemCount++;
                    }
                }
                // The popup sits 100 above the node's origin.
                transform.RectTransform().localPosition = new Vector2(0, 100);
                float _posX = _posTr.transform.localPosition.x;
                float _posY = _posTr.transform.localPosition.y;

                //计算方向
                m_moreFunctionDirection = UILevelDirection.left;
                // The popup opens toward the map centre: a node in the upper left opens
                // down-right, upper right opens down-left, lower right opens up-left, and lower
                // left opens up-right. A node lying on an axis keeps left.
                if (_posX < 0 && _posY > 0)
                {
                    m_moreFunctionDirection = UILevelDirection.downRight;
                }
                else if (_posX > 0 && _posY > 0)
                {
                    m_moreFunctionDirection = UILevelDirection.downLeft;
                }
                else if (_posX > 0 && _posY < 0)
                {
                    m_moreFunctionDirection = UILevelDirection.upLeft;
                }
                else if (_posX < 0 && _posY < 0)
                {
                    m_moreFunctionDirection = UILevelDirection.upRight;
                }
                Vector2 _tempAnchorVec = Vector2.zero;
                TextAnchor _tempMoreAnchor = SetMoreFunc(out _tempAnchorVec);
                if (_tempRoleArr.Count > 0)
                {
                    // Roles go into the grid at 0.85 scale in the simple style and are stored in
                    // this popup's own list.
                    _createRoleItem?.Invoke(GetRoleItemList, _tempRoleArr, m_moreFuncGrid.transform, new Vector3(0.85F, 0.85F, 0), RoleIconItem.RoleType.simple);
                }
                if (_levelData != null)
                {
                    // The level bubble goes into the grid, but CreateLevelItem stores it on the
                    // owning node.
                    _createLevelItem?.Invoke(m_moreFuncGrid.transform);
                }


                SetMoreBg(_tempAnchorVec, _tempMoreAnchor, _createRoleItemCount);
            }
            /// <summary>
            /// Aligns the grid and anchors the background at the corner for the chosen direction,
            /// sizes the background by columns and rows, and places the arrow under it. For
            /// example, 4 entries give 3 columns and 2 rows, so the width is 3 times cell plus
            /// spacing, plus the padding.
            /// </summary>
            private void SetMoreBg(Vector2 tempDirectionVec, TextAnchor moreAnchor, int _count)
            {
                m_moreFuncGrid.childAlignment = moreAnchor;
                m_moreFuncGrid.startAxis = GridLayoutGroup.Axis.Horizontal;
                m_levelMoreFuncBg.rectTransform.anchorMin = tempDirectionVec;
                m_levelMoreFuncBg.rectTransform.anchorMax = tempDirectionVec;
                m_levelMoreFuncBg.rectTransform.pivot = tempDirectionVec;

                int ChildCount = _count;
                int Column = Mathf.Min(ChildCount, m_moreFuncGrid.constraintCount);
                int Line = Mathf.CeilToInt((ChildCount / (float)m_moreFuncGrid.constraintCount));
                m_levelMoreFuncBg.rectTransform.sizeDelta = new Vector2((m_moreFuncGrid.cellSize.x + m_moreFuncGrid.spacing.x) * Column + m_bgGridInterval.x, (m_moreFuncGrid.cellSize.y + m_moreFuncGrid.spacing.y) * Line + m_bgGridInterval.y);
                float tempDelta = 0;
                // The arrow sits half its height below the background's bottom edge, found from
                // the pivot: pivot 1 subtracts the full height, 0.5 half of it, and 0 nothing. For
                // example, y 0, height 180, pivot 1 and an arrow 20 high give -190.
                if (m_levelMoreFuncBg.rectTransform.pivot.y == 1)
                {
                    tempDelta = m_levelMoreFuncBg.rectTransform.localPosition.y - m_levelMoreFuncBg.rectTransform.sizeDelta.y;
                }
                else if (m_levelMoreFuncBg.rectTransform.pivot.y == 0.5F)
                {
                    tempDelta = m_levelMoreFuncBg.rectTransform.localPosition.y - m_levelMoreFuncBg.rectTransform.sizeDelta.y / 2;
                }
                else if (m_levelMoreFuncBg.rectTransform.pivot.y == 0)
                {
                    tempDelta = m_levelMoreFuncBg.rectTransform.localPosition.y;
                }
                m_levelMoreFuncArrow.rectTransform.localPosition =
                    new Vector3(0, tempDelta - m_levelMoreFuncArrow.rectTransform.sizeDelta.y / 2, 0);
            }
            /// <summary>
            /// Maps the direction to the corner used as anchor and pivot and to the grid alignment.
            /// left and any other direction keep the (0, 0) corner with upper-right alignment.
            /// </summary>
            private TextAnchor SetMoreFunc(out Vector2 _anchorVec)
            {
                Vector2 tempAnchorVec = new Vector2();
                TextAnchor tempMoreAnchor = TextAnchor.UpperRight;
                switch (m_moreFunctionDirection)
                {
                    case UILevelDirection.upLeft:
                        tempAnchorVec = new Vector2(1, 0);
                        tempMoreAnchor = TextAnchor.LowerRight;
                        break;
                    case UILevelDirection.upRight:
                        tempAnchorVec = new Vector2(0, 0);
                        tempMoreAnchor = TextAnchor.LowerLeft;
                        break;
                    case UILevelDirection.downLeft:
                        tempAnchorVec = new Vector2(1, 1);
                        tempMoreAnchor = TextAnchor.UpperRight;
                        break;
                    case UILevelDirection.downRight:
                        tempAnchorVec = new Vector2(0, 1);
                        tempMoreAnchor = TextAnchor.UpperLeft;
                        break;
                    default:
                        break;
                }
                _anchorVec = tempAnchorVec;
                return tempMoreAnchor;
            }
            #region 其他方法
            /// <summary>
            /// 界面调用关闭窗口
            /// </summary>
            public void Close()
            {
                // Releases the popup's role icons and bubble back to the pool.
                ClearMoreFuncItemData();
            }

            /// <summary>
            /// 释放当前一个节点关卡数据
            /// </summary>
            private void ClearMoreFuncItemData()
            {
                if (m_chapterRoleItemList != null && m_chapterRoleItemList.Count > 0)
                {
                    for (int i = 0; i < m_chapterRoleItemList.Count; i++)
                    {
                        GameEntry.GOPool.ReleaseObject(m_chapterRoleItemList[i].gameObject);
                    }
                    m_chapterRoleItemList.Clear();
                }
                if (m_levelIconViewItem != null)
                {
                    GameEntry.GOPool.ReleaseObject(m_levelIconViewItem.gameObject);
                    m_levelIconViewItem = null;
                }
            }
            #endregion
        }
        /// <summary>
        /// Chapter banner with its own canvas. It fades in for a chapter once, holds for a second,
        /// then fades out, and a tap on it skips ahead.
        /// </summary>
        private class NewChapter : MonoBehaviour
        {
            [UIChildAttribute("txt_chapter_big")]
            Text m_txtChapter = null;
            [UIChildAttribute("img_white")]
            Image m_newChapterBg = null;
            [UIChildAttribute("txt_chapter_name_big")]
            Text m_txtChapterName = null;
            [UIChildAttribute("this")]
            CanvasGroup m_canvasGroup = null;
            Canvas m_newChapterCanvas;
            GraphicRaycaster m_newChapterRaycaster;

            int m_playAnimiState = 0;//0未开始 1开始放着呢 2消失动画播放
            int m_isPlayNewChapter=0;//是否播放过新章节通知 用于防止重复播放
            void Awake()
            {
                this.BindUIChildren();
                m_newChapterBg.AddClickListener(() =>
                {
                    AddSpeedClose();
                });
                m_newChapterBg.raycastTarget = false;
            }

            internal void Show(UGuiForm _winForm, Config.ChapterConfig.Record chapterConfig, bool visibility)
            {
                if (m_newChapterCanvas == null)
                {
                    m_newChapterCanvas = gameObject.GetOrAddComponent<Canvas>();
                }
                if (m_newChapterRaycaster == null)
                {
                    m_newChapterRaycaster = gameObject.GetOrAddComponent<GraphicRaycaster>();
                }
                m_newChapterCanvas.overrideSorting = true;
                // Sorting five above the form keeps the banner over role icons, which use depth
                // plus 1 or 2.
                m_newChapterCanvas.sortingOrder = _winForm.Depth + 5;
                // The object is activated or deactivated to match visibility before the repeat
                // check, so a hidden call still hides it.
                gameObject.SetActive(visibility);
                m_txtChapter.text = chapterConfig.id + "";
                m_txtChapterName.text = LanguageManager.GetLanguage(chapterConfig.name);
                if (visibility)
                {
                    // A chapter id already played returns here, so reopening the map for the same
                    // chapter shows no new fade.
                    if (chapterConfig.id == m_isPlayNewChapter)//为了防止多次播放
                        return;
                    m_isPlayNewChapter=chapterConfig.id;
                    m_newChapterBg.raycastTarget = true;
                    // The background takes taps only while the banner is playing, and the hold
                    // starts when the fade-in completes.
                    var tweenAlpha = m_canvasGroup.DOFade(1, 0.5F);
                    tweenAlpha.onComplete = () =>
                    {
                        StartCoroutine(ViewNext());
                    };
                }
            }

            /// <summary>
            /// Marks the hold state, waits one second, then starts the fade-out.
            /// </summary>
            IEnumerator<WaitForSeconds> ViewNext()
            {
                m_playAnimiState = 1;
                yield return new WaitForSeconds(1.0f);
                CloseNewChapter();
            }

            /// <summary>
            /// Fades out over 0.3 s and stops the background from taking taps.
            /// </summary>
            void CloseNewChapter()
            {
                m_playAnimiState = 2;
                var tweenAlpha = m_canvasGroup.DOFade(0, 0.3F);
                m_newChapterBg.raycastTarget = false;
            }

            /// <summary>
            /// A tap during the fade-in (state 0) or the hold (state 1) starts the fade-out early.
            /// In state 1 the pending coroutine is stopped so it does not fade out a second time.
            /// Taps in state 2 are ignored.
            /// </summary>
            void AddSpeedClose()
            {
                if (m_playAnimiState == 0)
                {
                    CloseNewChapter();
                }
                else if (m_playAnimiState == 1)
                {
                    StopAllCoroutines();
                    CloseNewChapter();
                }
            }
        }
        /// <summary>
        /// 列表样式
        /// </summary>
        public class MoreFunctionData
        {
            /// <summary>
            /// Level entries carry the level id; role entries carry the role id.
            /// </summary>
            public UILevelFuncBtnType _type;
            public int _id;
        }

        /// <summary>
        /// 关卡级解锁数据
        /// </summary>
        public class LevelFunctionUnlockData
        {
            /// <summary>
            /// Duplicate key for the reveal queue.
            /// </summary>
            public FunctionUnlockConfig_Type _functionType;
            public UILevelFunctionUnlockType _type;
            /// <summary>
            /// Set only for role reveals.
            /// </summary>
            public Config.RoleConfig.Record m_roleUnlock;
            /// <summary>
            /// Scene whose node plays the reveal. UnlockPlayOver matches nodes by its id.
            /// </summary>
            public Config.SceneConfig.Record m_sceneUnlock;
        }
        #endregion
    }
}
