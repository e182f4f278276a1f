/*
 * Shows a scrollable list of chapters that have earned at least one star, where clicking a chapter
 * header unfolds its starred levels and clicking a level starts its story or live session. Headers
 * and level rows are pooled objects taken from GOPool, and every one is reset and released in
 * OnClose. A header click fires UIChapterItemClickEventArgs, and this form handles it by laying
 * out all headers again. m_isClick is shared by every header and blocks clicks while rows are
 * still being created. Level rows store the chosen chapter and level as LevelData history, and
 * OnStoryFinished reads that history later to open the live forms or send the result.
 */
using Config;
using GameFramework.Event;
using GarviRio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.UI.UIListener;
using DalveTec.CustomData;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Language;
using DalveTec.Level;

namespace DalveTec.UI
{
    /// <summary>
    /// 查看直播
    /// </summary>
    public class UIChapter1 : UGuiForm
    {
        /// <summary>
        /// Only the black image gets a click listener, which closes the form, but OnInit turns on
        /// raycastTarget for all three images.
        /// </summary>
        [UIChild("img_black")]
        public Image m_imgBlack;
        [UIChild("img_white_big")]
        public Image m_imgBg1;
        [UIChild("img_npc")]
        public Image m_imgBg2;
        [UIChild("Content")]
        public RectTransform m_rectContent;
        /// <summary>
        /// Template row that CreateChapter1Item clones through GOPool for each chapter header.
        /// </summary>
        [UIChild("segmentation",0,false, typeof(Chapter1Item))]
        public Chapter1Item m_prefabChapter1Item;
        private LevelData m_levelData;
        /// <summary>
        /// Running downward offset in pixels from the content's top edge. It starts at 10 and grows
        /// by 56 per header, so three headers sit at y -10, -66 and -122 and the content ends up
        /// 178 high.
        /// </summary>
        private int m_contentHight;
        private List<Chapter1Item> m_chapter1Items=new List<Chapter1Item>();
        /// <summary>
        /// Set false by a header when it starts its row-creating coroutine and set true when that
        /// coroutine ends, so no header reacts to clicks in between. OnClose also sets it to true
        /// so a reopened form starts with clicks allowed.
        /// </summary>
        public bool m_isClick = true;
        /// <summary>
        /// Pivot (0,1) is the top-left corner and anchors (0,1)-(1,1) stretch along the top edge,
        /// so a negative anchoredPosition.y places an item that many pixels below the top.
        /// </summary>
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_rectContent.pivot = Vector2.up;
            m_imgBlack.raycastTarget = true;
            m_imgBg1.raycastTarget = true;
            m_imgBg2.raycastTarget = true;
            m_imgBlack.AddClickListener(OnBlackClickCallback);
            m_rectContent.RectTransform().SetPivotAndStayPosition(Vector2.up);
            m_prefabChapter1Item.transform.RectTransform().SetAnchorAndStayPosition(Vector2.up, Vector2.one);
            m_prefabChapter1Item.transform.RectTransform().SetPivotAndStayPosition(Vector2.up);
        }
        /// <summary>
        /// Subscribes the three handlers, then builds one header per chapter with a star total
        /// above zero, in the order FindAllChapterInfos returns them.
        /// </summary>
        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            GameEntry.Event.Subscribe(UIChapterItemClickEventArgs.EventID, OnContentHightChangeCallback);
            GameEntry.Event.Subscribe(OnStoryFinishedEventArgs.EventID, OnStoryFinished);
            GameEntry.Event.Subscribe(LiveRewardEventArgs.EventID, OnLiveReward);
            m_levelData = GameEntry.Data.GetData<LevelData>();
            List<ChapterInfo> infos = m_levelData.FindAllChapterInfos();
            // 10 is the top margin above the first header.
            m_contentHight = 10;
            for (int i = 0; i < infos.Count; i++)
            {
                if (m_levelData.GetChapterTotalStarCount(infos[i].Id)>0)
                {
                    CreateChapter1Item(infos[i]);
                }
            }
            m_rectContent.sizeDelta = new Vector2(0, m_contentHight);
            // Scrolls the list back to its top.
            m_rectContent.anchoredPosition = Vector2.zero;
        }
        /// <summary>
        /// Mirrors OnOpen by unsubscribing the same three handlers. Each header's OnReset also
        /// releases its own level rows before the header itself goes back to the pool.
        /// </summary>
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(UIChapterItemClickEventArgs.EventID, OnContentHightChangeCallback);
            GameEntry.Event.Unsubscribe(OnStoryFinishedEventArgs.EventID, OnStoryFinished);
            GameEntry.Event.Unsubscribe(LiveRewardEventArgs.EventID, OnLiveReward);
            for (int i = 0; i < m_chapter1Items.Count; i++)
            {
                m_chapter1Items[i].OnReset();
                GameEntry.GOPool.ReleaseObject(m_chapter1Items[i].gameObject);
            }
            m_chapter1Items.Clear();
            m_rectContent.anchoredPosition = Vector2.zero;
            m_levelData = null;
            m_isClick = true;
        }
        /// <summary>
        /// Relies on HistoryLevelConfig, which a level-row click stores just before opening the
        /// story. For a live level, a finished story matching that level's dialog opens the live
        /// forms, and any other story fires LevelFinishEventArgs. For a non-live level, the result
        /// is sent to the server.
        /// </summary>
        private void OnStoryFinished(object sender, GameEventArgs e)
        {
            OnStoryFinishedEventArgs ne = (OnStoryFinishedEventArgs)e;
            LevelConfig.Record record = GameEntry.Data.GetData<LevelData>().HistoryLevelConfig;
            if (record.is_live)
            {
                // Tells the level's own pre-live dialog apart from other stories that end while
                // this form is subscribed.
                if (ne.StoryData.id == record.dialog)
                {
                    // 是否直播
                    UILiveParam param = new UILiveParam()
                    {
                        m_curLiveType = UILiveType.level,
                        m_levelChapterConfig = GameEntry.Data.GetData<LevelData>().HistoryChapterConfig,
                        m_levelConfig = GameEntry.Data.GetData<LevelData>().HistoryLevelConfig,
                        m_levelInfo = GameEntry.Data.GetData<LevelData>().FindLevel(record.id)
                    };
                    
                    // The four live forms all receive the same param built from the stored
                    // history.
                    GameEntry.UI.OpenUIForm<UIShadow>();
                    GameEntry.UI.OpenUIForm<UILiveScene>(UIGroup.Default, false, param);
                    GameEntry.UI.OpenUIForm<UISelect>(UIGroup.Default, false, param);
                    GameEntry.UI.OpenUIForm<UILiveLike>(UIGroup.Default, false, param);
                }
                else
                {
                    GameEntry.Event.Fire(LevelFinishEventArgs.EventID, new LevelFinishEventArgs(record.id));
                }
            }
            else
            {
                // Story levels are always settled with 3 stars.
                GameEntry.Net.Send(new ResultRequest()
                {
                    id = record.id,
                    finalStar = 3
                });
                Debug.Log($"结算关卡,id:{record.id},star:{3}");
            }
        }
        /// <summary>
        /// Passes a live level's config to every header; each header rebuilds only the row whose
        /// level id matches and ignores it if it has no such row.
        /// </summary>
        private void OnRefresh(LevelConfig.Record levelConfig)
        {
            if (levelConfig != null && levelConfig.is_live)
            {
                for (int i = 0; i < m_chapter1Items.Count; i++)
                {
                    m_chapter1Items[i].CheckReset(levelConfig);
                }
            }
        }
        /// <summary>
        /// Ignored when the rewarded level id has no config or the level is not live.
        /// </summary>
        private void OnLiveReward(object sender, GameEventArgs e)
        {
            LiveRewardEventArgs ne = (LiveRewardEventArgs)e;
            LevelConfig.Record levelConfig = LevelConfig.FindConfigByid(ne.LevelId);
            if (levelConfig != null && levelConfig.is_live)
            {
                OnRefresh(levelConfig);
            }
        }
        /// <summary>
        /// Places the new header at the current offset and then advances it by 56. A null info is
        /// skipped and the offset does not change.
        /// </summary>
        private void CreateChapter1Item(ChapterInfo info)
        {
            if (info == null)
            {
                return;
            }
            Chapter1Item item = GameEntry.GOPool.GetGameObjectByPrefab<Chapter1Item>(m_prefabChapter1Item);
            item.transform.SetParent(m_rectContent.transform);
            // Resetting local position and scale after SetParent keeps the pooled object's earlier
            // transform from carrying over.
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.transform.RectTransform().anchoredPosition = new Vector2(0, -m_contentHight);
            item.SetActive(true);
            item.SetData(info, this);
            m_chapter1Items.Add(item);
            m_contentHight += 56;
        }
        /// <summary>
        /// Lays out every header from the top again, each one placed below the previous header plus
        /// its unfolded rows. Example: with A unfolded over 3 levels and B folded, A sits at -10, B
        /// at -(10+270+56) = -336, and the content height is 392.
        /// </summary>
        private void OnContentHightChangeCallback(object sender, GameEventArgs e)
        {
            UIChapterItemClickEventArgs ne = (UIChapterItemClickEventArgs)e;
            if (ne.ChapterInfo != null)
            {
                m_contentHight = 10;
                for (int i = 0; i < m_chapter1Items.Count; i++)
                {
                    m_chapter1Items[i].transform.RectTransform().anchoredPosition = new Vector2(0, -m_contentHight);
                    // GetHight already returns the full height once the first row exists, so space
                    // for rows still being created is reserved right away.
                    m_contentHight += m_chapter1Items[i].GetHight();
                    m_contentHight += 56;
                }
                m_rectContent.sizeDelta = new Vector2(0, m_contentHight);
            }
        }
        private void OnBlackClickCallback()
        {
            Close();
        }
        /// <summary>
        /// A chapter header that unfolds into level rows laid out inside itself, the first at 46
        /// below its top and each next one 90 further down.
        /// </summary>
        public class Chapter1Item : MonoBehaviour
        {
            [UIChild("paragraph",0,false, typeof(Level1Item))]
            public Level1Item m_prefabLevel1Item;
            [UIChild("img_chapter")]
            public Image m_btnBg;
            [UIChild("txt_chapter_name")]
            public Text m_txtChapter;
            [UIChild("img_arrow")]
            public Image m_imgArrow;
            private ChapterInfo m_chapterInfo;
            /// <summary>
            /// True while unfolded; decides whether a click folds or unfolds and which way the
            /// arrow points.
            /// </summary>
            private bool m_unfold=false;
            private ChapterConfig.Record m_chapterConfig;
            private LevelData m_levelData;
            private UIChapter1 m_chapter1;
            /// <summary>
            /// Offset of the next level row inside this header; reset to 46 on each unfold.
            /// </summary>
            private int m_hight;
            List<Level1Item> m_level1Items = new List<Level1Item>();
            List<LevelInfo> m_levelInfos = new List<LevelInfo>();
            /// <summary>
            /// Delay in seconds between creating successive level rows.
            /// </summary>
            private float m_interialTime = 0.05f;
            private void Awake()
            {
                this.BindUIChildren();
                m_prefabLevel1Item.transform.RectTransform().SetAnchorAndStayPosition(Vector2.up, Vector2.one);
                m_prefabLevel1Item.transform.RectTransform().SetPivotAndStayPosition(Vector2.up);
                m_btnBg.AddClickListener(OnBgClickCallBack);
            }
            /// <summary>
            /// Appends only levels that exist in LevelData and have historyStar above zero, in
            /// chapter config order. The list is not cleared here, so a pooled header must pass
            /// through OnReset before it is reused.
            /// </summary>
            internal void SetData(ChapterInfo info, UIChapter1 chapter1)
            {
                if (info == null)
                {
                    return;
                }
                m_chapter1 = chapter1;
                m_levelData = GameEntry.Data.GetData<LevelData>();
                m_chapterInfo = info;
                m_chapterConfig = ChapterConfig.FindConfigByid(m_chapterInfo.Id);
                m_txtChapter.text = LanguageManager.GetLanguage(m_chapterConfig.name);
                List<LevelConfig.Record> records = LevelConfig.GetChapterLevels(info.Id);
                for (int i = 0; i < records.Count; i++)
                {
                    LevelInfo levelInfo = m_levelData.FindLevel(records[i].id);
                    if (levelInfo!=null)
                    {
                        if (levelInfo.historyStar>0)
                        {
                            m_levelInfos.Add(levelInfo);
                        }
                    }
                }
            }
            /// <summary>
            /// Does nothing when the chapter has no starred levels or an unfold coroutine is still
            /// running, and that includes this header's own coroutine. Folding releases the rows at
            /// once, while unfolding creates them over time. The event fires in both cases so the
            /// form lays out again.
            /// </summary>
            private void OnBgClickCallBack()
            {
                if (m_levelInfos.Count>0&& m_chapter1.m_isClick)
                {
                    if (m_unfold)
                    {
                        m_unfold = false;
                        Debug.Log("关闭下拉列表");
                        Clear();
                    }
                    else
                    {
                        m_unfold = true;
                        Debug.Log("展开下拉列表");
                        m_hight = 46;
                        // StartCoroutine runs up to the first yield at once, so one row already
                        // exists when the event below fires.
                        StartCoroutine(CreateItems());
                        m_chapter1.m_isClick = false;
                    }
                    // Flips the arrow vertically while unfolded.
                    m_imgArrow.transform.localScale = new Vector3(1, m_unfold ? -1: 1, 1);
                    GameEntry.Event.Fire(UIChapterItemClickEventArgs.EventID, new UIChapterItemClickEventArgs(m_chapterInfo));
                }
                
            }
            /// <summary>
            /// Releases the rows but keeps m_levelInfos, so the next unfold can rebuild the same
            /// list.
            /// </summary>
            private void Clear()
            {
                for (int i = 0; i < m_level1Items.Count; i++)
                {
                    m_level1Items[i].OnReset();
                    GameEntry.GOPool.ReleaseObject(m_level1Items[i].gameObject);
                }
                m_level1Items.Clear();
            }
            /// <summary>
            /// Creates one row every m_interialTime seconds with a 1-based display number. With 4
            /// levels, rows go to -46, -136, -226 and -316, and clicks are re-enabled after the
            /// last wait.
            /// </summary>
            private IEnumerator CreateItems()
            {
                for (int i = 0; i < m_levelInfos.Count; i++)
                {
                    CreateLevel1Item(m_levelInfos[i], i + 1);
                    yield return new WaitForSeconds(m_interialTime);
                }
                m_chapter1.m_isClick = true;
            }
            private void CreateLevel1Item(LevelInfo info,int index)
            {
                Level1Item item = GameEntry.GOPool.GetGameObjectByPrefab<Level1Item>(m_prefabLevel1Item);
                item.transform.SetParent(transform);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.transform.RectTransform().anchoredPosition = new Vector2(0, -m_hight);
                item.SetActive(true);
                item.SetData(m_chapterInfo, info, index);
                m_level1Items.Add(item);
                m_hight += 90;
            }
            /// <summary>
            /// Returns 0 when folded or when there are no starred levels. Otherwise it returns 90
            /// per level even while rows are still appearing, which matches the form's layout.
            /// </summary>
            internal int GetHight()
            {
                if (m_levelInfos.Count > 0)
                {
                    if (m_level1Items.Count > 0)
                    {
                        return m_levelInfos.Count * 90;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
               
            }
            /// <summary>
            /// Returns the header to a blank state before it goes back to the pool and turns the
            /// arrow upright. m_chapter1 is kept and replaced on the next SetData.
            /// </summary>
            internal void OnReset()
            {
                Clear();
                m_levelInfos.Clear();
                m_chapterInfo = null;
                m_unfold=false;
                m_chapterConfig = null;
                m_levelData = null;
                m_imgArrow.transform.localScale = new Vector3(1,1, 1);
            }
            /// <summary>
            /// Reloads the matching row's LevelInfo from LevelData and keeps its number as i + 1,
            /// which equals the number the coroutine gave it because rows are added in order. Only
            /// the first match is updated.
            /// </summary>
            internal void CheckReset(LevelConfig.Record levelConfig)
            {
                LevelInfo info;
                for (int i = 0; i < m_level1Items.Count; i++)
                {
                    if (m_level1Items[i].LevelInfo.id == levelConfig.id)
                    {
                        info = m_levelData.FindLevel(levelConfig.id);
                        m_level1Items[i].SetData(m_chapterInfo,info, i + 1);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// One level row showing its number and name plus either a story marker or up to three like
        /// icons.
        /// </summary>
        public class Level1Item : MonoBehaviour
        {
            [UIChild("img_white")]
            public Image m_imgBg;
            [UIChild("txt_paragraph_number")]
            public Text m_txtLevelId;
            [UIChild("txt_paragraph_name")]
            public Text m_txtLevelDesc;
            [UIChild("story")]
            public Transform m_story;
            [UIChild("like")]
            public Transform m_like;
            [UIChild("img_like_pink",0)]
            public Image m_imgLike1;
            [UIChild("img_like_pink",1)]
            public Image m_imgLike2;
            [UIChild("img_like_pink",2)]
            public Image m_imgLike3;
            private LevelInfo m_levelInfo;
            private ChapterInfo m_chapterInfo;
            private LevelConfig.Record m_levelConfig;
            private LevelData m_levelData;
            public LevelInfo LevelInfo
            {
                get
                {
                    return m_levelInfo;
                }
            }

            private void Awake()
            {
                this.BindUIChildren();
                m_imgBg.AddClickListener(OnLevel1ItemClickCallback);
            }
            /// <summary>
            /// For live levels, the like icons show historyStar as a threshold count: with 2 stars
            /// the first two are on and the third is off. Non-live rows hide the whole like group
            /// instead.
            /// </summary>
            internal void SetData(ChapterInfo chapterInfo, LevelInfo info, int index)
            {
                m_levelData = GameEntry.Data.GetData<LevelData>();
                m_txtLevelId.text = index + string.Empty;
                m_chapterInfo = chapterInfo;
                m_levelInfo = info;
                m_levelConfig = LevelConfig.FindConfigByid(info.id);
                m_txtLevelDesc.text = LanguageManager.GetLanguage(m_levelConfig.name);
                m_like.SetActive(m_levelConfig.is_live);
                m_story.SetActive(!m_levelConfig.is_live);
                if (m_levelConfig.is_live)
                {
                    m_imgLike1.enabled = info.historyStar >= 1;
                    m_imgLike2.enabled = info.historyStar >= 2;
                    m_imgLike3.enabled = info.historyStar >= 3;
                }
            }
            /// <summary>
            /// Stores the chapter and level as history first, because UIChapter1.OnStoryFinished
            /// reads that history when the story ends. A live level plays its dialog first when the
            /// id is non-zero and GameData allows it, and the story's end then opens the live
            /// forms. Otherwise the live forms open directly with only the live type set. A
            /// non-live level always opens its story.
            /// </summary>
            private void OnLevel1ItemClickCallback()
            {
                Debug.Log("点击关卡 开始直播 "+ m_levelInfo.id);
                ChapterConfig.Record chapterConfig = ChapterConfig.FindConfigByid(m_chapterInfo.Id);
                m_levelData.InitHistoryCurrentLevelConfig(chapterConfig, m_levelConfig);
                Debug.Log("m_levelConfig" + m_levelConfig.id);
                if (m_levelConfig.is_live)
                {
                    if (m_levelConfig.dialog != 0 && GameEntry.CustomData.GetCustomData<GameData>().CanPlayLiveStory(m_levelConfig.dialog))
                    {
                        UIPlot.StoryData storyData = new UIPlot.StoryData
                        {
                            id = m_levelConfig.dialog
                        };
                        GameEntry.UI.OpenUIForm<UIPlot>(storyData);
                    }
                    else
                    {
                        GameEntry.UI.OpenUIForm<UIShadow>();
                        GameEntry.UI.OpenUIForm<UILiveScene>(UIGroup.Default, false, new UILiveParam() { m_curLiveType = UILiveType.level });
                        GameEntry.UI.OpenUIForm<UISelect>(UIGroup.Default, false);
                        GameEntry.UI.OpenUIForm<UILiveLike>(UIGroup.Default, false);
                    }
                }
                else
                {
                    UIPlot.StoryData storyData = new UIPlot.StoryData
                    {
                        id = m_levelConfig.dialog
                    };
                    GameEntry.UI.OpenUIForm<UIPlot>(storyData);
                }
            }
            /// <summary>
            /// Drops the references so a pooled row keeps nothing from its last use until SetData
            /// runs again.
            /// </summary>
            internal void OnReset()
            {
                m_levelInfo = null;
                m_chapterInfo = null;
                m_levelConfig = null;
                m_levelData = null;
            }
            
        }
    }
}
