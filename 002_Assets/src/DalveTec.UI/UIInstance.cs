/*
 * Builds the dungeon selection screen for one chosen role: the role id passed on open picks every
 * dungeon of that role, and each dungeon becomes one horizontal page. The page index drives
 * everything else. `Dungone` pages through chapter cards, `DungoneChangePage` draws the dots and
 * arrows, and `ChangeDungeonPage` decides per dungeon whether to show its level list
 * (`DungoneLevel`) or its locked or unplayed story panel (`DungoneStartLevel`). Child panels
 * report clicks back through `Action` fields that `OnInit` wires up, so `OnInit` must run before
 * any click. Story-finished, sync and first-reward events rebuild the whole view through
 * `OnOpenRefreshData`, and `OnClose` returns pooled items and unsubscribes those events.
 */
using GarviRio;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.UI.UIListener;
using DalveTec;
using DalveTec.Conditions;
using DalveTec.Data;
using DalveTec.Dungeon;
using DalveTec.Events;
using DalveTec.GOPool;
using DalveTec.Language;
using DalveTec.UI;
using DalveTec.UI.Common.Public;
using DalveTec.UI.Public;

namespace DalveTec.UI
{
    /// <summary>
    /// Form hosting nested panel classes, each bound to a named child object through UIChild
    /// attributes and reused across open and close cycles.
    /// </summary>
    public class UIInstance : UGuiForm
    {
        [UIChild("group1", 0, true, typeof(DungoneBg))]
        public DungoneBg m_dungoneBg;
        [UIChild("btn_back")]
        public Button m_backButton;
        [UIChild("group2", 0, true, typeof(DungoneLevel))]
        public DungoneLevel m_dungoneLevel;
        [UIChild("group4", 0, true, typeof(DungoneStartLevel))]
        public DungoneStartLevel m_dungoneStartLevel;
        [UIChild("group3", 0, true, typeof(Dungone))]
        public Dungone m_dungone;
        [UIChild("group5", 0, true, typeof(DungoneChangePage))]
        public DungoneChangePage m_dungoneDot;
        [UIChild("group7", 0, true, typeof(DungeonLevelRewardPage))]
        public DungeonLevelRewardPage m_dungoneRewardTip;
        [UIChild("btn_hp")]
        public Button m_btnHp;

        //当前副本配置
        private Config.DungeonConfig.Record m_currentPageDungeon;
        /// <summary>
        /// Maps dungeon id to its level records. Key enumeration order defines page order, so page
        /// index i is the i-th key here.
        /// </summary>
        private Dictionary<int, List<Config.LevelConfig.Record>> m_copyDic;
        /// <summary>
        /// Role id taken from the open argument. It selects the dungeons, the background image and
        /// the story panel's name color.
        /// </summary>
        private int m_chooseRoldId = 0;
        /// <summary>
        /// Wires child callbacks once for the form's lifetime. They stay valid across reopen
        /// because the children are not recreated.
        /// </summary>
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);

            // The reward tip starts hidden. It is shown either by pressing a level's reward icon
            // or by a successful first-reward response.
            m_btnHp.SetActive(false);

            m_dungoneRewardTip.SetActive(false);

            // Routes the child panels' events back into this form: a scroll page change, an arrow
            // click and a reward-icon press.
            m_backButton.onClick.AddListener(Close);

            m_dungone.m_actionDungeonPageChange = ChangeDungeonPage;

            m_dungoneDot.m_actionOnClickChange = ChangeDungeonBtnClick;

            m_dungoneLevel.m_actionOnClickLevelReward = OnClickDungeonLevelReward;

            m_copyDic = new Dictionary<int, List<Config.LevelConfig.Record>>();

            // Requests the currency bar on the left showing dungeon stamina and diamonds while
            // this form is open.
            NeedDiamondParam = new UIDiamondParam()
            {
                m_ViewDirection = UIDiamondDirection.Left,
                m_ViewItemList = new List<UIDiamondItem>()
                {
                    UIDiamondItem.DungeonVit,
                    UIDiamondItem.Diamond
                }
            };
        }

        /// <summary>
        /// Appends the given levels to the dungeon's existing list. The caller must have created
        /// the key first, as `OnOpen` does, or the indexer throws.
        /// </summary>
        private void AddDungoneLevel(int _dungoneId, List<Config.LevelConfig.Record> levelConfigs)
        {
            for (int i = 0; i < levelConfigs.Count; i++)
            {
                m_copyDic[_dungoneId].Add(levelConfigs[i]);
            }
        }

        /// <summary>
        /// Expects `userData` to be a boxed int role id, since the cast throws for anything else.
        /// The dictionary is rebuilt from config on every open, so it always reflects current
        /// config.
        /// </summary>
        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            //当前角色id
            m_chooseRoldId = (int)userData;

            // Looks up dungeon ids 1 through Count by id, so config ids are expected to run
            // contiguously from 1. Only dungeons whose role matches are kept.
            m_copyDic.Clear();
            //筛选出当前角色的所有副本
            for (int i = 0; i < Config.DungeonConfig.Count; i++)
            {
                Config.DungeonConfig.Record dungeonConfig = Config.DungeonConfig.FindConfigByid(i + 1);
                if (dungeonConfig.role == m_chooseRoldId)
                {
                    if (!m_copyDic.ContainsKey(dungeonConfig.id))
                    {
                        m_copyDic.Add(dungeonConfig.id, new List<Config.LevelConfig.Record>());
                    }
                    AddDungoneLevel(dungeonConfig.id, Config.LevelConfig.GetDungeonLevels(dungeonConfig.id));
                }
            }

            m_dungoneRewardTip.SetActive(false);

            // The three subscriptions are paired with the `Unsubscribe` calls in `OnClose`. Each
            // one triggers a full refresh of the pages.
            GameEntry.Event.Subscribe(OnStoryFinishedEventArgs.EventID, OnSendStoryEvent);
            GameEntry.Event.Subscribe(CommonEventArgs<SyncResponse>.EventId, DungeonInfoChangeRefresh);

            GameEntry.Event.Subscribe(CommonEventArgs<ReceiveFirstRewardResponse>.EventId, DungeonRewardChangeRefresh);

            m_chooseRoldId = (int)userData;
            m_dungoneBg.SetBg(m_chooseRoldId);
            // Runs after the dictionary is filled and the background is set, so the first page
            // shown matches this role.
            OnOpenRefreshData();
        }

        protected internal override void OnResume()
        {
            base.OnResume();
        }

        //显示副本信息
        private void OnOpenRefreshData()
        {
            //副本类
            m_dungone.SetData(new List<int>(m_copyDic.Keys));

            // Reuses the pager's current index, which `Dungone.OnClose` resets to 0. A fresh open
            // therefore lands on the first dungeon, while event-driven refreshes keep the page the
            // player is on.
            int serllPage = m_dungone.m_dungoneScrollPaging.CurrentPageIndex;
            ChangeDungeonPage(serllPage);
        }

        /// <summary>
        /// Callback for a page change from the pager, and also called directly on refresh. It draws
        /// the dots, then shows either the level list or the story panel for that page's dungeon.
        /// </summary>
        private void ChangeDungeonPage(int _page)
        {
            // Out-of-range guard. With no dungeons for the role, page 0 is rejected and nothing
            // below runs.
            if (m_copyDic.Keys.Count <= _page)
            {
                return;
            }
            //Dot
            m_dungoneDot.SetDungeonDot(m_copyDic.Keys.Count, _page);

            //当前本分
            List<int> dungeodidlist = new List<int>(m_copyDic.Keys);
            // Both `SetData` and this list take the keys of the same unchanged dictionary, so page
            // and dungeon id stay aligned.
            int dungeonid = dungeodidlist[_page];

            // The previous page's dungeon, or null on page 0. The story panel uses it to name the
            // chapter that must be finished first.
            Config.DungeonConfig.Record oldDungeon = _page > 0 ? Config.DungeonConfig.FindConfigByid(dungeodidlist[_page - 1]) : null;
            m_currentPageDungeon = Config.DungeonConfig.FindConfigByid(dungeonid);

            //副本下关卡信息
            Config.LevelConfig.Record chapterStoryDialog = Config.LevelConfig.FindConfigByid(m_currentPageDungeon.chapter_story);
            if (chapterStoryDialog != null)
            {
                LevelInfo chapterStory = GameEntry.Data.GetData<DungeonData>().GetDungeonLevel(m_currentPageDungeon.chapter_story);

                // Any recorded star on the chapter's story level counts as having played it. A
                // missing record, for example a locked level, counts as not played.
                bool hasChapterStoryDialog = chapterStory != null && chapterStory.historyStar > 0;
                m_dungoneLevel.SetActive(hasChapterStoryDialog);
                m_dungoneStartLevel.SetActive(!hasChapterStoryDialog);
                if (hasChapterStoryDialog)
                {
                    m_dungoneLevel.SetLevelData(m_currentPageDungeon);
                }
                else
                {
                    m_dungoneStartLevel.SetDungeonSatartData(oldDungeon, m_currentPageDungeon, m_chooseRoldId);
                }
            }
        }

        private void ChangeDungeonBtnClick(bool _isRight)
        {
            if (_isRight)
            {
                m_dungone.ChangeDungeonPageRight();
            }
            else
            {
                m_dungone.ChangeDungeonPageLeft();
            }
        }

        /// <summary>
        /// Press-and-hold preview. A pointer-down on a level's reward icon shows the tip with that
        /// level's configured clear rewards, and the matching pointer-up hides it again.
        /// </summary>
        private void OnClickDungeonLevelReward(bool _isShow, Config.LevelConfig.Record _clickLevel)
        {
            m_dungoneRewardTip.SetActive(_isShow);
            if (_isShow)
            {
                m_dungoneRewardTip.SetShowData(Config.RewardConfig.FindConfigBycollection(_clickLevel.clear_reward));
            }
        }

        /// <summary>
        /// Handles the server reply to a first-reward claim. On success it shows the rewards
        /// actually granted, then rebuilds the pages so the claimed icon updates. Rebuilding also
        /// clears the level item's pending-claim flag.
        /// </summary>
        private void DungeonRewardChangeRefresh(object sender, GameFramework.Event.GameEventArgs e)
        {
            CommonEventArgs<ReceiveFirstRewardResponse> eventArgs = (CommonEventArgs<ReceiveFirstRewardResponse>)e;
            // Both the transport error code and the response's own error must be empty. On failure
            // nothing is shown or refreshed.
            if (eventArgs.errno == 0 && eventArgs.data.err == null)
            {
                m_dungoneRewardTip.SetActive(true);
                m_dungoneRewardTip.SetGetData(eventArgs.data.rewards);
                OnOpenRefreshData();
            }
        }

        /// <summary>
        /// A successful sync can change levels, stars and reward states, so every page is rebuilt
        /// from current data.
        /// </summary>
        private void DungeonInfoChangeRefresh(object sender, GameFramework.Event.GameEventArgs e)
        {
            CommonEventArgs<SyncResponse> eventArgs = (CommonEventArgs<SyncResponse>)e;

            if (eventArgs.errno == 0 && eventArgs.data.err == null)
            {
                OnOpenRefreshData();
            }
        }

        /// <summary>
        /// Refreshes only for stories launched from this screen. Both the chapter play button and
        /// the start panel pass the dungeon record as the story's param, which this type check
        /// detects.
        /// </summary>
        private void OnSendStoryEvent(object sender, GameFramework.Event.GameEventArgs e)
        {
            OnStoryFinishedEventArgs ne = (OnStoryFinishedEventArgs)e;
            UIPlot.StoryData storyData = (UIPlot.StoryData)ne.parameterData;

            if (storyData != null)
            {
                if (storyData.param is Config.DungeonConfig.Record)
                {
                    Config.DungeonConfig.Record dungeonConfig = (Config.DungeonConfig.Record)storyData.param;
                    if (dungeonConfig != null)
                    {
                        OnOpenRefreshData();
                    }
                }
            }
        }

        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        private void OnClickBuyDungoneNeed()
        {
            GameEntry.Buy.InquireBuy(3, 0);
        }

        /// <summary>
        /// Tears down per-open state in step with `OnOpen`. Child panels return their pooled items
        /// here, so the next open builds fresh items.
        /// </summary>
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);

            GameEntry.Event.Unsubscribe(OnStoryFinishedEventArgs.EventID, OnSendStoryEvent);
            GameEntry.Event.Unsubscribe(CommonEventArgs<SyncResponse>.EventId, DungeonInfoChangeRefresh);
            GameEntry.Event.Unsubscribe(CommonEventArgs<ReceiveFirstRewardResponse>.EventId, DungeonRewardChangeRefresh);

            m_dungoneLevel.OnClose();
            m_dungone.OnClose();
            m_dungoneDot.OnClose();

            if (m_copyDic != null)
            {
                m_copyDic.Clear();
            }
        }

        /// <summary>
        /// Destroy runs after close. The child `Destroy` methods release any remaining items and
        /// drop their lists.
        /// </summary>
        protected internal override void OnDestroy()
        {
            base.OnDestroy();

            if (m_dungoneRewardTip != null)
            {
                m_dungoneRewardTip.Destroy();
            }

            if (m_copyDic != null)
            {
                m_copyDic = null;
            }
            m_dungoneLevel.Destroy();

            m_dungoneDot.Destroy();

            m_dungone.Destroy();
        }

        //副本类
        public class Dungone : MonoBehaviour
        {
            [UIChild("chapter", typeof(ScrollRectPaging))]
            public ScrollRectPaging m_dungoneScrollPaging;
            /// <summary>
            /// The same "chapter" object also carries the `ScrollRectPaging` component bound above.
            /// This field reaches its `ScrollRect` for sizing the content.
            /// </summary>
            [UIChild("chapter")]
            public ScrollRect m_dungoneScroll;
            [UIChild("chapter1")]
            public GridLayoutGroup m_dungoneGrid;
            [UIChild("chapter2", 0, true, typeof(DungoneLevelItem))]
            public DungoneLevelItem m_dungoneItem;

            private List<DungoneLevelItem> m_dungoneList;

            public Action<int> m_actionDungeonPageChange;
            private void Awake()
            {
                this.BindUIChildren();
                m_dungoneList = new List<DungoneLevelItem>();
                m_dungoneItem.SetActive(false);
                // Subscribed once in `Awake`. Pager index changes then reach `OnChangeCurDungeon`
                // for the life of this object.
                m_dungoneScrollPaging.OnPageChanged += OnChangeCurDungeon;
            }

            /// <summary>
            /// Sets the page count to the number of dungeons and fills cards by index: existing
            /// cards are reused, missing ones come from the pool, and surplus cards are hidden
            /// rather than released.
            /// </summary>
            public void SetData(List<int> _dungoneIdList)
            {
                m_dungoneScrollPaging.PageCount = _dungoneIdList.Count;

                for (int i = 0; i < _dungoneIdList.Count; i++)
                {
                    DungoneLevelItem dungoneItem = null;
                    // A new card is needed only when this index has never had one. Later calls
                    // with fewer dungeons just hide the extras in the loop below.
                    if (i >= m_dungoneList.Count)
                    {
                        dungoneItem = GameEntry.GOPool.GetGameObjectByPrefab<DungoneLevelItem>(m_dungoneItem);
                        dungoneItem.transform.SetParent(m_dungoneGrid.transform);
                        dungoneItem.transform.localPosition = Vector3.zero;
                        dungoneItem.transform.localScale = Vector3.one;
                        dungoneItem.SetActive(true);
                        m_dungoneList.Add(dungoneItem);
                    }
                    else
                    {
                        dungoneItem = m_dungoneList[i];
                    }
                    dungoneItem.SetData(Config.DungeonConfig.FindConfigByid(_dungoneIdList[i]));
                }

                for (int i = 0; i < m_dungoneList.Count; i++)
                {
                    m_dungoneList[i].SetActive(i < _dungoneIdList.Count ? true : false);
                }

                // Content width equals n cells with spacing, plus the viewport's leftover width,
                // minus one trailing spacing. For example, 3 dungeons with cell 800, spacing 20
                // and viewport 1000 give 3×820 + 200 − 20 = 2640, which leaves room for the last
                // card to scroll fully into the viewport.
                m_dungoneScroll.content.sizeDelta = new Vector2(_dungoneIdList.Count * (m_dungoneGrid.cellSize.x + m_dungoneGrid.spacing.x) + (m_dungoneScroll.GetComponent<RectTransform>().sizeDelta.x - m_dungoneGrid.cellSize.x) - m_dungoneGrid.spacing.x + 0,
                    m_dungoneScroll.content.sizeDelta.y);
                // Pins content and grid to the left edge horizontally, so the width computed above
                // extends to the right and page 0 sits at the start.
                m_dungoneScroll.content.anchorMin = new Vector2(0, m_dungoneScroll.content.anchorMin.y);
                m_dungoneScroll.content.anchorMax = new Vector2(0, m_dungoneScroll.content.anchorMax.y);

                RectTransform rt = m_dungoneGrid.GetComponent<RectTransform>();
                rt.anchorMin = new Vector2(0, rt.anchorMax.y);
                rt.anchorMax = new Vector2(0, rt.anchorMax.y);
            }

            private void OnChangeCurDungeon(int _index)
            {
                if (m_actionDungeonPageChange == null)
                {
                    return;
                }
                m_actionDungeonPageChange(_index);
            }

            /// <summary>
            /// Moves one page left only when not already on page 0.
            /// </summary>
            public void ChangeDungeonPageLeft()
            {
                if (m_dungoneScrollPaging.CurrentPageIndex - 1 >= 0)
                {
                    m_dungoneScrollPaging.CurrentPageIndex--;
                }
            }

            /// <summary>
            /// Moves one page right only when the next index is at most `PageCount − 1`. With 4
            /// pages, index 3 stays put.
            /// </summary>
            public void ChangeDungeonPageRight()
            {
                if (m_dungoneScrollPaging.CurrentPageIndex + 1 <= m_dungoneScrollPaging.PageCount - 1)
                {
                    m_dungoneScrollPaging.CurrentPageIndex++;
                }
            }

            /// <summary>
            /// The index is reset to 0 here, which is why the next `OnOpen` shows the first
            /// dungeon. All cards are returned to the pool and forgotten.
            /// </summary>
            public void OnClose()
            {
                m_dungoneScrollPaging.PageCount = 0;
                m_dungoneScrollPaging.CurrentPageIndex = 0;

                if (m_dungoneList != null && m_dungoneList.Count > 0)
                {
                    for (int i = 0; i < m_dungoneList.Count; i++)
                    {
                        GameEntry.GOPool.ReleaseObject(m_dungoneList[i].gameObject);
                    }
                    m_dungoneList.Clear();
                }
            }

            public void Destroy()
            {
                if (m_dungoneList != null)
                {
                    m_dungoneList = null;
                }
            }

            /// <summary>
            /// Chapter card showing the dungeon's background, localized chapter name and a replay
            /// button for its chapter story.
            /// </summary>
            public class DungoneLevelItem : MonoBehaviour
            {
                [UIChild("img_chapter")]
                public Image m_dungoneIcon;
                [UIChild("txt_chapter_name")]
                public Text m_dungoneNum;
                [UIChild("btn_play")]
                public Button m_dungoneStoryBtn;

                private Config.DungeonConfig.Record m_dungoneConfig;
                private void Awake()
                {
                    this.BindUIChildren();
                    m_dungoneStoryBtn.onClick.AddListener(OnClickPlayDungoneStory);
                }

                /// <summary>
                /// A null record keeps the previous visuals and leaves the replay button inert,
                /// because `OnClickPlayDungoneStory` checks the stored record.
                /// </summary>
                public void SetData(Config.DungeonConfig.Record _dungoneConfig)
                {
                    m_dungoneConfig = _dungoneConfig;
                    if (m_dungoneConfig != null)
                    {

                        m_dungoneIcon.ChangeSprite(m_dungoneConfig.background);
                        m_dungoneNum.text = LanguageManager.GetLanguage(m_dungoneConfig.chapter);

                        Config.LevelConfig.Record chapterStoryDialog = Config.LevelConfig.FindConfigByid(m_dungoneConfig.chapter_story);
                        // The replay button appears only after the chapter story's dialog has been
                        // played, according to the locally stored game data.
                        bool storyFinish = GameEntry.CustomData.GetCustomData<DalveTec.CustomData.GameData>().HasPlayedStory(chapterStoryDialog.dialog);
                        m_dungoneStoryBtn.SetActive(storyFinish);
                    }
                }

                private void OnClickPlayDungoneStory()
                {
                    if (m_dungoneConfig != null)
                    {
                        Config.LevelConfig.Record chapterStoryDialog = Config.LevelConfig.FindConfigByid(m_dungoneConfig.chapter_story);
                        // Passing the dungeon record as `param` lets `UIInstance.OnSendStoryEvent`
                        // recognise this story when it finishes and refresh the pages.
                        GameEntry.UI.OpenUIForm<UIPlot>(new UIPlot.StoryData() { id = chapterStoryDialog.dialog, param = m_dungoneConfig });
                    }
                }

            }
        }

        //副本关卡信息类
        public class DungoneLevel : MonoBehaviour
        {
            [UIChild("instance")]
            public ScrollRect m_dungoneScroll;
            [UIChild("instance0")]
            public GridLayoutGroup m_dungoneGrid;
            [UIChild("instance1", typeof(DungoneLevelItem))]
            public DungoneLevelItem m_dungoneLevelLeft;
            [UIChild("instance2", typeof(DungoneLevelItem))]
            public DungoneLevelItem m_dungoneLevelRight;

            private Config.DungeonConfig.Record m_curDungeon;
            private List<DungoneLevelItem> m_dungoneLevelList;
            /// <summary>
            /// Copied onto each level item when the item is created, so it must be assigned before
            /// the first `SetLevelData`, as `UIInstance.OnInit` does.
            /// </summary>
            public Action<bool, Config.LevelConfig.Record> m_actionOnClickLevelReward;
            private void Awake()
            {
                this.BindUIChildren();

                m_dungoneLevelLeft.SetActive(false);
                m_dungoneLevelRight.SetActive(false);
                m_dungoneLevelList = new List<DungoneLevelItem>();
            }

            /// <summary>
            /// Rebuilds the level list for one dungeon using the same reuse, create and hide
            /// pattern as the chapter pager.
            /// </summary>
            public void SetLevelData(Config.DungeonConfig.Record _dungeonConfig)
            {
                m_curDungeon = _dungeonConfig;

                // Filters into a new local list so `RemoveAll` never touches the list returned by
                // `GetDungeonLevels`. Levels with `is_live` false are dropped, and the numbering
                // below counts only the remaining levels.
                var levelConfigs = new List<Config.LevelConfig.Record>();
                levelConfigs.AddRange(Config.LevelConfig.GetDungeonLevels(m_curDungeon.id));
                levelConfigs.RemoveAll(levelRecord => !levelRecord.is_live);

                for (int i = 0; i < levelConfigs.Count; i++)
                {
                    DungoneLevelItem curLevelObj = null;

                    if (i >= m_dungoneLevelList.Count)
                    {
                        // Odd indexes use the right template and even ones the left, so index 0 is
                        // left, 1 right and 2 left. Reused items keep their side because an index
                        // keeps its parity.
                        curLevelObj = GameEntry.GOPool.GetGameObjectByPrefab<DungoneLevelItem>(Convert.ToBoolean(i % 2) ? m_dungoneLevelRight : m_dungoneLevelLeft);
                        curLevelObj.transform.SetParent(m_dungoneGrid.transform);
                        curLevelObj.transform.localPosition = Vector3.zero;
                        curLevelObj.transform.localScale = Vector3.one;
                        curLevelObj.m_actionOnClickLevelReward = m_actionOnClickLevelReward;
                        curLevelObj.SetActive(true);
                        m_dungoneLevelList.Add(curLevelObj);
                    }
                    else
                    {
                        curLevelObj = m_dungoneLevelList[i];
                    }
                    curLevelObj.SetDungeonLevelData(i, levelConfigs[i], m_curDungeon);
                }

                for (int i = 0; i < m_dungoneLevelList.Count; i++)
                {
                    m_dungoneLevelList[i].SetActive(i < levelConfigs.Count ? true : false);
                }

                // Height equals the level count times row pitch plus 100 of padding. For example,
                // 5 levels with cell height 200 and spacing 30 give 5×230 + 100 = 1250.
                m_dungoneScroll.content.sizeDelta = new Vector2(
                    0, levelConfigs.Count * (m_dungoneGrid.cellSize.y + m_dungoneGrid.spacing.y) + 100);
                // Anchors content and grid at the top center, so the list grows downward from the
                // top as the height increases.
                m_dungoneScroll.content.anchorMin = new Vector2(0.5f, 1);
                m_dungoneScroll.content.anchorMax = new Vector2(0.5f, 1);

                RectTransform rt = m_dungoneGrid.GetComponent<RectTransform>();
                rt.anchorMin = new Vector2(0.5f, 1);
                rt.anchorMax = new Vector2(0.5f, 1);
            }

            /// <summary>
            /// Stops each item's reward effect before returning it to the pool, so an effect does
            /// not outlive its item.
            /// </summary>
            public void OnClose()
            {
                if (m_dungoneLevelList != null && m_dungoneLevelList.Count > 0)
                {
                    for (int i = 0; i < m_dungoneLevelList.Count; i++)
                    {
                        m_dungoneLevelList[i].OnClose();
                        GameEntry.GOPool.ReleaseObject(m_dungoneLevelList[i].gameObject);
                    }
                    m_dungoneLevelList.Clear();
                }
            }

            public void Destroy()
            {
                m_dungoneLevelList = null;
            }

            /// <summary>
            /// One level tile showing stamina cost, icon, stars, lock state and the first-clear
            /// reward icon. Tapping the tile starts the level, and pressing the reward icon claims
            /// or previews the first-clear reward.
            /// </summary>
            public class DungoneLevelItem : MonoBehaviour
            {
                [UIChild("txt_hp2")]
                public Text m_needDungoneNum;
                [UIChild("img_head")]
                public Image m_dungoneLevelIcon;
                [UIChild("img_touch")]
                public Image m_dungoneShadow;
                /// <summary>
                /// Star images are bound in reverse child order, so the first star enabled by
                /// `ShowStar` is `img_like` index 2.
                /// </summary>
                [UIChild("img_like", 2)]
                public Image m_dungoneLevelStar;
                [UIChild("img_like", 1)]
                public Image m_dungoneLevelStar1;
                [UIChild("img_like", 0)]
                public Image m_dungoneLevelStar2;
                [UIChild("txt_chapter")]
                public Text m_dungoneLevel;
                [UIChild("img_reward", typeof(DungeonLevelItemRewardIcon))]
                public DungeonLevelItemRewardIcon m_dungoneRewardIcon;
                [UIChild("img_reward")]
                public Image m_dungoneReward;
                [UIChild("img_lock_big")]
                public Image m_dungoneLock;



                private List<Image> m_starList;
                private Config.LevelConfig.Record m_dungeonLevelConfig;
                private LevelInfo m_dungeonLevelInfo;
                private Config.DungeonConfig.Record m_dungeonConfig;

                /// <summary>
                /// Set after a claim request is sent so further presses are ignored. It is cleared
                /// only when `SetDungeonLevelData` runs again.
                /// </summary>
                private bool m_isGettingReward; // true表示正在领取第一次奖励(点击不弹框，再次点击)
                public Action<bool, Config.LevelConfig.Record> m_actionOnClickLevelReward;
                /// <summary>
                /// Reward-ready effect for this tile. It is created at most once while the reward
                /// waits to be claimed.
                /// </summary>
                private UIVfxPlayer m_firstRewardVfx = null;

                private void Awake()
                {
                    this.BindUIChildren();

                    m_starList = new List<Image>();
                    m_starList.Add(m_dungoneLevelStar);
                    m_starList.Add(m_dungoneLevelStar1);
                    m_starList.Add(m_dungoneLevelStar2);

                    m_dungoneShadow.AddClickListener(() => { OnClickDungeonLevel(); });

                    m_dungoneRewardIcon.m_actionClickRewardIcon = OnClickRewardIcon;

                    m_dungoneReward.raycastTarget = true;
                }

                /// <summary>
                /// Called on every refresh. `_dungeonLevelIndex` is the position among live levels
                /// and is used only for the label.
                /// </summary>
                public void SetDungeonLevelData(int _dungeonLevelIndex, Config.LevelConfig.Record _dungeonLevel, Config.DungeonConfig.Record _dungeonConfig)
                {
                    m_isGettingReward = false;

                    m_dungeonLevelConfig = _dungeonLevel;
                    m_dungeonConfig = _dungeonConfig;

                    var dungeonData = GameEntry.Data.GetData<DungeonData>();

                    if (m_dungeonLevelConfig != null)
                    {
                        // The label joins the dungeon's `dungeonid` and the 1-based position, so
                        // dungeonid 2 at index 0 reads "2-1".
                        m_dungoneLevel.text = m_dungeonConfig.dungeonid + "-" + (_dungeonLevelIndex + 1);

                        // A null `LevelInfo` means the player has no record for this level. The
                        // tile then shows as locked and gray with no stars, and taps are ignored.
                        m_dungeonLevelInfo = dungeonData.GetDungeonLevel(m_dungeonLevelConfig.id);

                        // The reward icon stays visible until the first reward is finished. This
                        // includes levels with no record yet, which serve as a preview.
                        bool showFirstReward = (m_dungeonLevelInfo == null || m_dungeonLevelInfo.firstRewardState != RewardState.finish);
                        bool waitReceiveReward = (m_dungeonLevelInfo != null && m_dungeonLevelInfo.firstRewardState == RewardState.waitReceived);

                        m_dungoneReward.enabled = showFirstReward;
                        if (waitReceiveReward)
                        {
                            // Guards against stacking another effect each time a refresh repeats
                            // the waiting state.
                            if (m_firstRewardVfx == null)
                            {
                                m_firstRewardVfx = UIExt.GetUIForm<UIInstance>(GameEntry.UI)
                                    .PlayVfx(51, m_dungoneReward.rectTransform);
                            }
                        }
                        else
                        {
                            UIVfxPlayer.StopHard(m_firstRewardVfx);
                        }

                        m_needDungoneNum.text = m_dungeonLevelConfig.dungeon_cost + "";
                        m_dungoneLevelIcon.ChangeSprite(m_dungeonLevelConfig.dungeon_icon);

                        m_dungoneLock.enabled = m_dungeonLevelInfo == null ? true : false;

                        m_dungoneLevelIcon.SetGray(m_dungeonLevelInfo == null ? true : false);

                        // Stars come from `historyStar`, and 0 is used when there is no record.
                        ShowStar(m_dungeonLevelInfo != null ? m_dungeonLevelInfo.historyStar : 0);
                    }
                }

                /// <summary>
                /// Enables the first `_stars` images in list order. For example, 2 enables the
                /// first two and hides the third. Values of 3 or more light every star, and 0 or
                /// less hides all.
                /// </summary>
                public void ShowStar(int _stars)
                {
                    if (m_starList == null)
                    {
                        return;
                    }
                    for (int i = 0; i < m_starList.Count; i++)
                    {
                        m_starList[i].enabled = i < _stars;
                    }
                }

                /// <summary>
                /// Receives `true` on pointer-down and `false` on pointer-up from the reward icon.
                /// A reward that is waiting to be claimed is requested; any other state goes to the
                /// hold-to-preview tip.
                /// </summary>
                private void OnClickRewardIcon(bool _isShow)
                {
                    if (m_isGettingReward)
                    {
                        return; // 正在请求领取状态中
                    }

                    // Only the pointer-down sends the claim. The pointer-up in this state is
                    // dropped, so it neither sends nor reaches the preview callback.
                    if (m_dungeonLevelInfo != null && m_dungeonLevelInfo.firstRewardState == RewardState.waitReceived)
                    {
                        if (_isShow) // 按下时候发送，抬起则容易封包
                        {
                            // 请求领取第一次奖励
                            ReceiveFirstRewardRequest request = new ReceiveFirstRewardRequest();
                            request.id = m_dungeonLevelInfo.id;
                            GameEntry.Net.Send(request);

                            m_isGettingReward = true;
                        }
                    }
                    else
                    {
                        if (m_actionOnClickLevelReward != null)
                        {
                            m_actionOnClickLevelReward(_isShow, m_dungeonLevelConfig);
                        }
                    }
                }

                /// <summary>
                /// Starts a level only when it has config and a player record. Stamina is checked
                /// only when `restart_cost` equals 1.
                /// </summary>
                private void OnClickDungeonLevel()
                {
                    if (m_dungeonLevelConfig != null && m_dungeonLevelInfo != null)
                    {
                        if (m_dungeonLevelConfig.restart_cost == 1)
                        {
                            // The remaining amount after paying this level's cost. For example, 3
                            // held against a cost of 5 gives −2, so a notice is shown and the
                            // level does not open.
                            int needCount = GameEntry.Data.GetData<UserData>().CurrentDungeonNeedNum - m_dungeonLevelConfig.dungeon_cost;
                            if (needCount < 0)
                            {
                                //副本道具不足
                                GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("dugeon_vit_insufficient"));
                                Debug.Log("副本道具不足");
                                return;
                            }
                        }

                        //角色id
                        List<CardInfo> cardInfos = GameEntry.Data.GetData<CardData>().GetAllCardInfo();
                        // The player needs at least one owned card whose configured role matches
                        // this dungeon's role before the level can open.
                        List<CardInfo> match = cardInfos.FindAll((cardInfo) =>
                        {
                            Config.CardConfig.Record cfg = Config.CardConfig.FindConfigByid(cardInfo.id);
                            return m_dungeonConfig.role == cfg.role;
                        });

                        if (match == null || match.Count == 0)
                        {
                            GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("Dungeon_NoMemory"));
                            return;
                        }
                        UILiveParam liveParam = new UILiveParam()
                        {
                            m_curLiveType = UILiveType.dungeon,
                            m_dungeonConfig = m_dungeonConfig,
                            m_levelConfig = m_dungeonLevelConfig,
                            m_levelInfo = m_dungeonLevelInfo,
                            param = m_dungeonConfig.role,
                        };

                        // Opens the live-scene forms in this order, all sharing the same parameter
                        // object that describes the dungeon, level, record and role.
                        GameEntry.UI.OpenUIForm<UIShadow>();
                        GameEntry.UI.OpenUIForm<UILiveScene>(UIGroup.Default, false, liveParam);
                        GameEntry.UI.OpenUIForm<UILiveSelect>(UIGroup.Default, false, liveParam);
                        GameEntry.UI.OpenUIForm<UILiveLike>(UIGroup.Default, false, liveParam);
                    }
                }

                public void OnClose()
                {
                    if (m_firstRewardVfx != null)
                    {
                        UIVfxPlayer.StopHard(m_firstRewardVfx);
                    }
                }

                /// <summary>
                /// Converts pointer-down and pointer-up on the reward image into a `true` or
                /// `false` callback, which allows press-and-hold behaviour that a Button click
                /// cannot give.
                /// </summary>
                public class DungeonLevelItemRewardIcon : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
                {
                    public Action<bool> m_actionClickRewardIcon;
                    public void OnPointerDown(PointerEventData eventData)
                    {
                        if (m_actionClickRewardIcon == null)
                        {
                            return;
                        }
                        m_actionClickRewardIcon(true);
                    }

                    public void OnPointerUp(PointerEventData eventData)
                    {
                        if (m_actionClickRewardIcon == null)
                        {
                            return;
                        }
                        m_actionClickRewardIcon(false);
                    }


                }

            }
        }

        /// <summary>
        /// Panel shown in place of the level list while the dungeon's chapter story has no stars.
        /// It displays the story and, once the unlock condition is met, lets the player play it.
        /// </summary>
        public class DungoneStartLevel : MonoBehaviour
        {
            [UIChild("img_plot")]
            public Image m_dungeonStartStoryicon;
            [UIChild("txt_storyline_name")]
            public Text m_dungeonStartStoryName;
            [UIChild("txt_storyline")]
            public Text m_dungeonStartDes;
            [UIChild("btn_play_big")]
            public Button m_dungeonStartBtn;

            private Config.DungeonConfig.Record m_dungoneConfig;
            private void Awake()
            {
                this.BindUIChildren();
                m_dungeonStartBtn.onClick.AddListener(OnPlayStory);
                m_dungeonStartDes.horizontalOverflow = HorizontalWrapMode.Wrap;
            }

            /// <summary>
            /// Requires a non-null dungeon. The story level comes from `chapter_story`, the name
            /// color from the chosen role's `dungeon_colour`, and the enabled state from the
            /// dungeon's unlock condition.
            /// </summary>
            public void SetDungeonSatartData(Config.DungeonConfig.Record _oldDungeonConfig, Config.DungeonConfig.Record _dungeonConfig, int _chooseRoleId)
            {
                if (_dungeonConfig != null)
                {
                    m_dungoneConfig = _dungeonConfig;

                    Config.LevelConfig.Record levelConfig = Config.LevelConfig.FindConfigByid(_dungeonConfig.chapter_story);

                    m_dungeonStartStoryicon.ChangeSprite(_dungeonConfig.story_icon);
                    m_dungeonStartStoryName.text = LanguageManager.GetLanguage(levelConfig.name);

                    Config.RoleConfig.Record record = Config.RoleConfig.FindConfigByid(_chooseRoleId);
                    Color color = Color.white;
                    ColorUtility.TryParseHtmlString(record.dungeon_colour, out color);
                    m_dungeonStartStoryName.color = color;

                    List<ConditionInfo> conditionInfos = new List<ConditionInfo>();
                    // The condition is built from the dungeon's `unlcok` type, id and count. The
                    // id is passed as a string.
                    conditionInfos.Add(new ConditionInfo(_dungeonConfig.unlcok.type, _dungeonConfig.unlcok.id + "", _dungeonConfig.unlcok.num));

                    LevelInfo levelInfo = GameEntry.Data.GetData<DungeonData>().GetDungeonLevel(levelConfig.id);

                    // The panel is playable only when the unlock condition passes and the player
                    // already has a record for the story level.
                    bool isconditionFinish = GameEntry.Condition.IsConditionFinish(conditionInfos) && levelInfo != null;

                    m_dungeonStartBtn.interactable = isconditionFinish;

                    m_dungeonStartBtn.SetEnable(isconditionFinish);
                    m_dungeonStartStoryicon.SetGray(!isconditionFinish);

                    Config.LevelConfig.Record chapterLink = Config.LevelConfig.FindConfigByid(m_dungoneConfig.unlcok.id);
                    // Gives the 1-based position of the unlock level within its chapter's level
                    // list. If it is third in the list, the result is 3. If it is not found,
                    // `FindIndex` returns −1 and the result is 0.
                    int chapterLevel = Config.LevelConfig.GetChapterLevels(chapterLink.chapter).FindIndex(a => a.id == m_dungoneConfig.unlcok.id) + 1;
                    // Text priority: the story description when playable; otherwise, if there is
                    // no record and a previous dungeon exists, a message naming the previous
                    // chapter; otherwise a message built from the unlock level's chapter and its
                    // position in it.
                    m_dungeonStartDes.text = (isconditionFinish ? LanguageManager.GetLanguage(levelConfig.desc) : (levelInfo == null && _oldDungeonConfig != null ? LanguageManager.GetLanguage("dungeon_unlocking_condition", LanguageManager.GetLanguage(_oldDungeonConfig.chapter)) : LanguageManager.GetLanguage("70000", chapterLink.chapter, chapterLevel)));
                }
            }

            /// <summary>
            /// Plays the chapter story and reports the story level as cleared with three stars.
            /// Once the player's data holds stars for that level, `ChangeDungeonPage` shows the
            /// level list instead of this panel.
            /// </summary>
            private void OnPlayStory()
            {
                if (m_dungoneConfig != null)
                {
                    Config.LevelConfig.Record chapterStoryDialog = Config.LevelConfig.FindConfigByid(m_dungoneConfig.chapter_story);
                    GameEntry.UI.OpenUIForm<UIPlot>(new UIPlot.StoryData() { id = chapterStoryDialog.dialog, param = m_dungoneConfig });

                    ResultRequest resultRequest = new ResultRequest();
                    resultRequest.id = chapterStoryDialog.id;
                    resultRequest.finalStar = 3;
                    GameEntry.Net.Send(resultRequest);
                }
            }
        }

        /// <summary>
        /// Page dots with left and right arrows. Arrow clicks go through `m_actionOnClickChange`,
        /// with `true` meaning right.
        /// </summary>
        public class DungoneChangePage : MonoBehaviour
        {
            [UIChild("btn_right")]
            public Button m_rightBtn;
            [UIChild("btn_left")]
            public Button m_leftBtn;
            [UIChild("chapter_dot")]
            public GridLayoutGroup m_dotGrid;
            [UIChild("img_dot")]
            public Image m_dot;

            private List<Image> m_dungeonDotList;
            public Action<bool> m_actionOnClickChange;

            private void Awake()
            {
                this.BindUIChildren();
                m_rightBtn.onClick.AddListener(OnClickChangeRight);

                m_leftBtn.onClick.AddListener(OnClickChangeLeft);
                m_dot.SetActive(false);
                m_dungeonDotList = new List<Image>();
            }

            /// <summary>
            /// Enables the arrows by position: with 4 dungeons on page 3, right is disabled and
            /// left is enabled. Dots are reused by index, created from the pool when missing, and
            /// surplus dots are hidden.
            /// </summary>
            public void SetDungeonDot(int _maxDot, int _curIndex)
            {
                m_rightBtn.SetEnable(_curIndex < _maxDot - 1);
                m_leftBtn.SetEnable(_curIndex > 0);
                for (int i = 0; i < _maxDot; i++)
                {
                    Image curDot = null;
                    if (i >= m_dungeonDotList.Count)
                    {
                        curDot = GameEntry.GOPool.GetGameObjectByPrefab<Image>(m_dot);
                        curDot.SetActive(true);
                        curDot.transform.SetParent(m_dotGrid.transform);
                        curDot.transform.localPosition = Vector3.zero;
                        curDot.transform.localScale = Vector3.one;
                        m_dungeonDotList.Add(curDot);
                    }
                    else
                    {
                        curDot = m_dungeonDotList[i];
                    }
                    // The current page's dot gets one color and every other dot a gray.
                    curDot.color = i != _curIndex ? new Color(0.44313726f, 0.44313726f, 0.44313726f) : new Color(0.9254902f, 0.3372549f, 0.5254902f);
                }

                for (int i = 0; i < m_dungeonDotList.Count; i++)
                {
                    m_dungeonDotList[i].SetActive(i < _maxDot ? true : false);
                }
            }

            private void OnClickChangeLeft()
            {
                if (m_actionOnClickChange == null)
                {
                    return;
                }
                m_actionOnClickChange(false);
            }

            private void OnClickChangeRight()
            {
                if (m_actionOnClickChange == null)
                {
                    return;
                }
                m_actionOnClickChange(true);
            }

            /// <summary>
            /// Returns every dot to the pool and empties the list, so the next open creates fresh
            /// dots.
            /// </summary>
            public void OnClose()
            {
                if (m_dungeonDotList != null && m_dungeonDotList.Count > 0)
                {
                    for (int i = 0; i < m_dungeonDotList.Count; i++)
                    {
                        GameEntry.GOPool.ReleaseObject(m_dungeonDotList[i].gameObject);
                    }
                    m_dungeonDotList.Clear();
                }
            }

            public void Destroy()
            {
                m_dungeonDotList = null;
            }
        }

        /// <summary>
        /// Popup listing first-clear rewards. It has two modes: a preview of the configured rewards
        /// and a display of the rewards actually received.
        /// </summary>
        public class DungeonLevelRewardPage : MonoBehaviour
        {
            [UIChild("img_graybox")]
            public Image m_dungeonRewardBg;
            [UIChild("grid_spoils1")]
            public GridLayoutGroup m_dungeonRewardGrid;
            [UIChild("txt_first")]
            public Text m_dungeonRewardText;
            [UIChild("img_box")]
            public Image m_dungeonRewardItemBg;
            [UIChild("img_black")]
            public Image m_dungeonBk;

            /// <summary>
            /// Template for reward icons. It is loaded from a prefab asset the first time rewards
            /// are shown and reused afterward.
            /// </summary>
            UIPublicIconItem m_iconItem;
            private List<UIPublicIconItem> m_rewardItemList;
            private void Awake()
            {
                this.BindUIChildren();

                m_rewardItemList = new List<UIPublicIconItem>();
                // Clicking the dark backdrop hides the popup. This works only while its
                // `raycastTarget` is on.
                m_dungeonBk.AddClickListener(() => { this.SetActive(false); });
                m_dungeonRewardItemBg.SetActive(false);
            }

            /// <summary>
            /// Received mode. Type 1 becomes an item with its count and type 2 becomes a card.
            /// Other types are skipped.
            /// </summary>
            public void SetGetData(List<RewardInfo> _rewardInfo)
            {
                if (_rewardInfo == null)
                {
                    return;
                }
                m_dungeonRewardText.text = LanguageManager.GetLanguage("dungeon_get_first_ward");
                List<DBObject> data = new List<DBObject>();
                for (int i = 0; i < _rewardInfo.Count; i++)
                {
                    if (_rewardInfo[i].type == 1)
                    {
                        data.Add(new ItemInfo() { id = _rewardInfo[i].id, count = _rewardInfo[i].count });
                    }
                    else if (_rewardInfo[i].type == 2)
                    {
                        data.Add(new CardInfo() { id = _rewardInfo[i].id });
                    }
                }
                SetRewardItem(data);

                // Turns the backdrop on so the player can tap to dismiss the received rewards.
                m_dungeonBk.raycastTarget = true;
            }

            /// <summary>
            /// Preview mode. Only visible config entries are listed, and an item's shown count is
            /// the integer midpoint of its range, so a range of 3 to 6 shows 4.
            /// </summary>
            public void SetShowData(List<Config.RewardConfig.Record> _rewardInfo)
            {
                m_dungeonRewardText.text = LanguageManager.GetLanguage("dungeon_first_ward");
                List<DBObject> data = new List<DBObject>();
                for (int i = 0; i < _rewardInfo.Count; i++)
                {
                    if (_rewardInfo[i].visiable)
                    {
                        if (_rewardInfo[i].type == Config.RewardConfig_Type.item)
                        {
                            data.Add(new ItemInfo() { id = _rewardInfo[i].parameter, count = (_rewardInfo[i].num.max + _rewardInfo[i].num.min) / 2 });
                        }
                        else if (_rewardInfo[i].type == Config.RewardConfig_Type.card)
                        {
                            data.Add(new CardInfo() { id = _rewardInfo[i].parameter });
                        }
                    }

                }
                SetRewardItem(data);

                // The backdrop is left off in preview so it does not take the pointer while the
                // player holds down the reward icon.
                m_dungeonBk.raycastTarget = false;
            }

            /// <summary>
            /// Fills the grid with pooled icons. The fill is deferred until the icon template
            /// exists, which on the first call happens inside the asset-load callback.
            /// </summary>
            private void SetRewardItem(List<DBObject> _rewardInfo)
            {
                RoleCardIconType itemType = RoleCardIconType.Material;
                Action instanceItem = () =>
                {
                    if (_rewardInfo != null)
                    {

                        for (int i = 0; i < _rewardInfo.Count; i++)
                        {
                            UIPublicIconItem curItem = null;
                            if (i >= m_rewardItemList.Count)
                            {
                                curItem = GameEntry.GOPool.GetGameObjectByPrefab<UIPublicIconItem>(m_iconItem);
                                curItem.transform.SetParent(m_dungeonRewardGrid.transform);
                                curItem.transform.localPosition = Vector3.zero;
                                curItem.transform.localScale = Vector3.one;
                                curItem.SetActive(true);
                                m_rewardItemList.Add(curItem);
                            }
                            else
                            {
                                curItem = m_rewardItemList[i];
                            }
                            // Cards use the card icon style. Items use the material style, unless
                            // their item config marks them as fragments.
                            if (_rewardInfo[i] is CardInfo)
                            {
                                itemType = RoleCardIconType.Card;
                            }
                            else if (_rewardInfo[i] is ItemInfo)
                            {
                                itemType = RoleCardIconType.Material;
                                Config.ItemConfig.Record record = Config.ItemConfig.FindConfigByid(_rewardInfo[i].id);
                                if (record.type == Config.ItemConfig_Type.fragment)
                                {
                                    itemType = RoleCardIconType.CardFragmentItemCount;
                                }
                            }

                            curItem.SetDate(_rewardInfo[i], itemType);
                            curItem.SetScale(m_dungeonRewardGrid.cellSize);
                        }

                        for (int i = 0; i < m_rewardItemList.Count; i++)
                        {
                            m_rewardItemList[i].SetActive(i < _rewardInfo.Count ? true : false);
                        }
                    }
                };

                // The first call loads the prefab and keeps it hidden under this popup as the
                // template, then fills the grid. Later calls fill immediately.
                if (m_iconItem == null)
                {
                    string assetUrl = "Assets/Prefabs/UI/UIPublicIconItem.prefab";
                    GameEntry.GOPool.GetGameObjectFromAsset(assetUrl, (GameObject go) =>
                    {
                        m_iconItem = go.AddComponent<UIPublicIconItem>();
                        m_iconItem.transform.SetParent(transform);
                        m_iconItem.SetActive(false);
                        if (instanceItem == null)
                        {
                            return;
                        }
                        instanceItem();
                    });
                }
                else
                {
                    if (instanceItem == null)
                    {
                        return;
                    }
                    instanceItem();
                }
            }

            /// <summary>
            /// Releases the icon template and every reward icon back to the pool, then drops the
            /// list.
            /// </summary>
            public void Destroy()
            {
                if (m_iconItem != null)
                {
                    GameEntry.GOPool.ReleaseObject(m_iconItem.gameObject);
                }

                if (m_rewardItemList != null && m_rewardItemList.Count > 0)
                {
                    for (int i = 0; i < m_rewardItemList.Count; i++)
                    {
                        GameEntry.GOPool.ReleaseObject(m_rewardItemList[i].gameObject);
                    }
                    m_rewardItemList.Clear();
                }
                m_rewardItemList = null;
            }

        }

        /// <summary>
        /// Role-specific background. Exactly one of four images is shown for role ids 1 to 4.
        /// </summary>
        public class DungoneBg : MonoBehaviour
        {
            [UIChild("img_ben")]
            public Image m_imageBen;
            [UIChild("img_charlie")]
            public Image m_imagecharlie;
            [UIChild("img_noah")]
            public Image m_imageNoah;
            [UIChild("img_adam")]
            public Image m_imageAdam;
            [UIChild("img_pink_up")]
            public Image m_imagePinkUp;

            private void Awake()
            {
                this.BindUIChildren();

                m_imageBen.raycastTarget = true;
                m_imagecharlie.raycastTarget = true;
                m_imageNoah.raycastTarget = true;
                m_imageAdam.raycastTarget = true;
                m_imagePinkUp.raycastTarget = true;
            }

            /// <summary>
            /// Any role id outside 1 to 4 hides all four role images. The `m_imagePinkUp` image is
            /// not changed here.
            /// </summary>
            public void SetBg(int _roleId)
            {
                m_imageBen.enabled = _roleId == 1;
                m_imagecharlie.enabled = _roleId == 2;
                m_imageNoah.enabled = _roleId == 3;
                m_imageAdam.enabled = _roleId == 4;
            }
        }
    }
}
