/*
 * Shows short text notices that slide up from below, stack upward and then fade out. PublicTip
 * events add their strings to a queue, and FixedUpdate takes one string at a time, pulls an item
 * from a pool or creates one, and slides it to y=0. When the slide ends, NoticeMoveEnd puts the
 * item at the bottom of the stack and SetPosition pushes older items up, recycling any that rise
 * past a third of the screen height. Items also fade out on their own after a delay and return to
 * the pool through the RecycleItem callback, which tells GameNotice once no strings remain queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Common;
using Config;
using DalveTec.Data;
using DalveTec.Language;
using DalveTec.UI.Common;
using DalveTec.UI.Common.Public;
using GameFramework.UI;
using GarviRio;
namespace DalveTec.UI
{
    public class UITips : UGuiForm
    {
        /// <summary>
        /// Template item; the very first notice uses this object itself, and later ones are clones
        /// of it.
        /// </summary>
        [UIChild("group1", 0, false, typeof(NoticeItem))]
        public NoticeItem noticeItem;
        /// <summary>
        /// Local position, 200 units below the group origin, where a new or recycled item waits
        /// before SetData slides it up to y=0.
        /// </summary>
        private Vector3 noticeItemStartLp = new Vector3(0, -200, 0);
        /// <summary>
        /// Items in use sit under groups and recycled ones under itemPools; OnInit creates both as
        /// children of this form.
        /// </summary>
        private GameObject groups;
        private GameObject itemPools;

        /// <summary>
        /// Recycled items, reused in first-in first-out order by NewNoticeItem.
        /// </summary>
        private Queue<NoticeItem> m_noticeItemPool;
        /// <summary>
        /// Items taken out for display and not yet recycled; RecycleItem removes them again.
        /// </summary>
        private List<NoticeItem> m_noticeItemList;
        /// <summary>
        /// Items that have finished sliding in, newest first: index 0 sits at y=0, and SetPosition
        /// stacks each later entry above the one before it.
        /// </summary>
        private List<NoticeItem> m_noticeItemChangePosList;

        /// <summary>
        /// Strings waiting to be shown, filled by AddNotice and drained one at a time by
        /// FixedUpdate.
        /// </summary>
        private Queue<string> m_noticeStrPool;

        /// <summary>
        /// Running count used to name each created item, so the first is named "0", the next "1",
        /// and so on.
        /// </summary>
        private int createCount = 0;
        public int timeTimes = 1;
        private int verticalInterval = 10;
        /// <summary>
        /// Gate that lets FixedUpdate start a new item only after the previous one has finished
        /// sliding in; FixedUpdate clears it and NoticeMoveEnd sets it again.
        /// </summary>
        private bool isMoveDone = true;

        private string[] testArray = { "adadas", "aaaaaa  AAAAAAAA AAAAAAAAAAAAAAAAaaaaaaaa", "AAAAAAAAAAA  AAAAAAAA AAAAaaaa" };

        /// <summary>
        /// Builds the two containers with identity scale and zero position, so items placed under
        /// them keep the form's own coordinates, and creates the empty queues and lists.
        /// </summary>
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            groups = new GameObject("groups");
            groups.transform.SetParent(transform);

            itemPools = new GameObject("itemPools");
            itemPools.transform.SetParent(transform);

            groups.transform.localScale = Vector3.one;
            groups.transform.localPosition = Vector3.zero;

            itemPools.transform.localScale = Vector3.one;
            itemPools.transform.localPosition = Vector3.zero;

            m_noticeItemPool = new Queue<NoticeItem>();
            m_noticeItemList = new List<NoticeItem>();
            m_noticeItemChangePosList = new List<NoticeItem>();

            m_noticeStrPool = new Queue<string>();
        }

        /// <summary>
        /// The subscription made here is removed in OnClose, so notices raised while the form is
        /// closed are not queued.
        /// </summary>
        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            OnResigerEvent();
        }

        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            if (Input.GetKeyDown(KeyCode.J))
            {
                int num = UnityEngine.Random.Range(0, testArray.Length);
                GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, testArray[num]);
            }
            if (Input.GetKeyDown(KeyCode.K))
            {
                UserData userData = GameEntry.Data.GetData<UserData>();
                UIExt.OpenUIForm<UIUpTips>(GameEntry.UI,UIGroup.Popup,false, userData.level++);
            }

            if (Input.GetKeyDown(KeyCode.H))
            {
                GameNotice.Instance.AddNotice(GameNotice.NoticeType.Card, new UIlotteryCard.LotteryCardInfo() { m_cardinfo = new CardInfo() { id = 1001, level = 1, star = 1, stage = 1 }, m_isNew = false });
            }
            if (Input.GetKeyDown(KeyCode.T))
            {
                GameNotice.NoticeType noticeType = GameNotice.NoticeType.Intimacy;
                int num = UnityEngine.Random.Range(1, 3);
                noticeType = (GameNotice.NoticeType)num;
                object body = null;
                switch (noticeType)
                {
                    case GameNotice.NoticeType.Intimacy:
                        RoleData roleData = GameEntry.Data.GetData<RoleData>();
                        RoleInfo oldinfo = roleData.FindRoleInfoByRoleId(1);
                        RoleInfo newInfo = roleData.FindRoleInfoByRoleId(1);
                        newInfo.favorData.grade++;
                        RoleInfoGroup roleInfoGroup = new RoleInfoGroup(oldinfo, newInfo, 1);
                        body = roleInfoGroup;
                        GameNotice.Instance.AddNotice(noticeType, body);
                        break;
                    case GameNotice.NoticeType.PublicTip:
                        int strNum = UnityEngine.Random.Range(0, testArray.Length);
                        body = testArray[strNum];
                        GameNotice.Instance.AddNotice(noticeType, body);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs on the physics step. Each call shows at most one queued string, and only while
        /// isMoveDone is true, so strings that arrive together appear one after another instead of
        /// sliding in at once.
        /// </summary>
        private void FixedUpdate()
        {
            if (m_noticeStrPool != null && m_noticeStrPool.Count > 0 && isMoveDone)
            {
                string str = m_noticeStrPool.Dequeue();
                NoticeItem noticeItem = NewNoticeItem();
                isMoveDone = false;
                noticeItem.SetData(str);
            }

        }

        /// <summary>
        /// Gets an item to show. With items in the pool, it dequeues the front one when its
        /// m_isRecycle flag is set, clears the flag and moves it back under groups. With an empty
        /// pool it creates one: the template itself when nothing is in use or pooled, otherwise a
        /// clone. The recycle and move-end callbacks are hooked once, at creation. The item is then
        /// listed as in use and activated.
        /// </summary>
        private NoticeItem NewNoticeItem()
        {
            NoticeItem noticeItem = null;
            if (m_noticeItemPool.Count > 0)
            {
                noticeItem = m_noticeItemPool.Peek();
                if (noticeItem.m_isRecycle)
                {
                    noticeItem = m_noticeItemPool.Dequeue();
                    noticeItem.m_isRecycle = false;
                    noticeItem.transform.SetParent(groups.transform);
                }
            }
            else
            {
                GameObject game = (m_noticeItemList.Count == 0 && m_noticeItemPool.Count == 0) ? this.noticeItem.gameObject :
                  GameObject.Instantiate(this.noticeItem.gameObject);
                game.name = createCount + string.Empty;
                game.transform.SetParent(groups.transform);
                // New items start at noticeItemStartLp, so the move to y=0 in SetData slides them
                // up.
                game.transform.localPosition = noticeItemStartLp;
                game.transform.localScale = Vector3.one;
                NoticeItem ni = game.GetComponent<NoticeItem>();
                ni.m_actionRecycle += RecycleItem;
                ni.m_actionMoveEnd += NoticeMoveEnd;
                createCount++;
                noticeItem = ni;
            }
            m_noticeItemList.Add(noticeItem);
            noticeItem.SetActive(true);
            return noticeItem;
        }

        private void OnResigerEvent()
        {
            GameEntry.Event.Subscribe(NoticeAddArg.EventId, AddNotice);
        }

        private void UnResigerEvent()
        {
            GameEntry.Event.Unsubscribe(NoticeAddArg.EventId, AddNotice);
        }

        /// <summary>
        /// Only PublicTip notices are taken. Their m_param is read as a List of NoticeGroupInfo
        /// whose own m_param values are strings, and each is queued in order. The queue is
        /// recreated if OnDestroy has set it to null.
        /// </summary>
        private void AddNotice(object sender, GameFramework.Event.GameEventArgs e)
        {
            var arg = e as NoticeAddArg;
            if (arg.noticeContent.m_NnoticeType == GameNotice.NoticeType.PublicTip)
            {
                if (m_noticeStrPool == null)
                {
                    m_noticeStrPool = new Queue<string>();
                }
                var list = arg.noticeContent.m_param as List<GameNotice.NoticeGroupInfo>;
                for (int i = 0; i < list.Count; i++)
                {
                    m_noticeStrPool.Enqueue((string)list[i].m_param);
                }
            }

        }

        /// <summary>
        /// Callback from NoticeItem.OnRecycle. It parks the item under itemPools, finishes any
        /// tweens on its transform, hides it, resets its position and scale, drops it from both
        /// lists and queues it for reuse. When no strings are waiting, it reports to GameNotice
        /// that the notices are done.
        /// </summary>
        private void RecycleItem(NoticeItem _recycleItem)
        {
            _recycleItem.transform.SetParent(itemPools.transform);
            _recycleItem.transform.DOComplete();
            _recycleItem.SetActive(false);
            _recycleItem.transform.localPosition = noticeItemStartLp;
            _recycleItem.transform.localScale = Vector3.one;
            m_noticeItemList.Remove(_recycleItem);
            m_noticeItemChangePosList.Remove(_recycleItem);
            m_noticeItemPool.Enqueue(_recycleItem);
            if (m_noticeStrPool.Count == 0)
            {
                GameNotice.Instance.NoticeDone();
            }
        }

        /// <summary>
        /// Callback for when an item finishes sliding in. The item becomes index 0 of the stack and
        /// settles at y=0, and SetPosition then moves every older item up to make room; setting the
        /// gate lets FixedUpdate start the next string.
        /// </summary>
        private void NoticeMoveEnd(NoticeItem _noticeItem)
        {
            m_noticeItemChangePosList.Insert(0, _noticeItem);
            _noticeItem.SetNewAddPosMove(0);
            SetPosition();
            isMoveDone = true;
        }

        /// <summary>
        /// Restacks from the bottom up. Each item that isn't recycled is centred half the previous
        /// item's height, plus half its own height, plus verticalInterval above the previous item's
        /// target y. Example: previous target 0 and height 60, own height 40, gives 0 + 30 + 20 +
        /// 10 = 60. Items whose new y exceeds Screen.height / 3 are recycled.
        /// </summary>
        private void SetPosition()
        {
            Queue<NoticeItem> queueRecycle = new Queue<NoticeItem>();
            for (int i = 1; i < m_noticeItemChangePosList.Count; i++)
            {
                if (!m_noticeItemChangePosList[i].m_isRecycle)
                {
                    // Uses the previous item's target rather than its current position, which may
                    // still be tweening; that target was set earlier in this same pass, so
                    // positions cascade upward.
                    float posyParent = m_noticeItemChangePosList[i - 1].m_noticeItemEndPos.y;
                    float sizeParent = m_noticeItemChangePosList[i - 1].Size.y / 2;
                    float sizeLocal = m_noticeItemChangePosList[i].Size.y / 2;
                    float pos = posyParent + sizeParent + sizeLocal + verticalInterval;
                    m_noticeItemChangePosList[i].SetNewAddPosMove(pos);
                    // Integer division: on a screen 1080 pixels high the limit is 360.
                    if (pos > Screen.height / 3)
                    {
                        queueRecycle.Enqueue(m_noticeItemChangePosList[i]);
                    }
                }
            }
            // Recycling waits until after the loop because RecycleItem removes items from
            // m_noticeItemChangePosList, which would shift the indexes the loop walks.
            while (queueRecycle.Count > 0)
            {
                var n = queueRecycle.Dequeue();
                n.OnRecycle();
            }
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            UnResigerEvent();
        }

        /// <summary>
        /// Clears and drops the pool and the string queue; FixedUpdate and AddNotice both check for
        /// a null queue.
        /// </summary>
        protected internal override void OnDestroy()
        {
            base.OnDestroy();
            groups = null;
            itemPools = null;
            if (m_noticeItemPool != null)
            {
                m_noticeItemPool.Clear();
            }
            m_noticeItemPool = null;
            if (m_noticeStrPool != null)
            {
                m_noticeStrPool.Clear();
            }
            m_noticeStrPool = null;
        }

        /// <summary>
        /// A single notice: a background image sized to its text, a canvas group for fading, and
        /// callbacks that let UITips restack and pool it.
        /// </summary>
        public class NoticeItem : MonoBehaviour
        {
            [UIChild("img_tips")]
            public Image m_noticeBg;
            [UIChild("txt_tips32")]
            public Text m_noticeText;
            [UIChild("this")]
            public CanvasGroup noticeGroup;
            [UIChild("img_tips", typeof(SelfAdaption))]
            public SelfAdaption m_noticeBgAdaption;
            [UIChild("txt_tips32",typeof(SelfAdaptionContentSizeFitter))]
            public SelfAdaptionContentSizeFitter m_noticeTextFitter;

            /// <summary>
            /// Set by OnRecycle when the item is handed back; NewNoticeItem clears it on reuse, and
            /// SetPosition skips items that have it.
            /// </summary>
            public bool m_isRecycle ;
            public int m_verticalInterval = 10;
            public int m_horizontalInterval = 0;
            /// <summary>
            /// Seconds an item stays fully visible after sliding in, before its fade starts.
            /// </summary>
            public float m_viewTime = 1.5f;
            public int m_maxHeight = Screen.height / 3;
            /// <summary>
            /// Target local position from the last SetNewAddPosMove call, read by SetPosition to
            /// stack the next item.
            /// </summary>
            public Vector3 m_noticeItemEndPos = Vector3.zero;

            private Tweener recycleTween;
            private Tweener changePosTween;
            /// <summary>
            /// Padding added to the text's preferred height to size the background.
            /// </summary>
            private float m_textBgIntervalY = 20;

            /// <summary>
            /// UITips.NewNoticeItem hooks these to RecycleItem and NoticeMoveEnd.
            /// </summary>
            public event Action<NoticeItem> m_actionRecycle;
            public event Action<NoticeItem> m_actionMoveEnd;

            private void Awake()
            {
                this.BindUIChildren();
            }

            void Start()
            {
            }

            /// <summary>
            /// Background size; SetData sets its height, and SetPosition uses that height to space
            /// items.
            /// </summary>
            public Vector2 Size
            {
                get
                {
                    return m_noticeBg.rectTransform.sizeDelta;
                }
            }

            /// <summary>
            /// Alpha is reset to 1 because recycling leaves it faded at 0.01. The background height
            /// becomes the text's preferred height plus 20, e.g. 40 for text 20 high. The item then
            /// slides to y=0 over 0.3 seconds; when the slide ends, the display timer starts and
            /// the move-end callback restacks the group.
            /// </summary>
            public void SetData(string _str)
            {
                noticeGroup.alpha = 1;
                m_noticeText.text = _str;
                Vector2 textPreferSize = DalveTec.Common.PublicMethod.GetPreferredSize(m_noticeText.rectTransform, m_noticeTextFitter);
                m_noticeBg.rectTransform.sizeDelta = new Vector2(m_noticeBg.rectTransform.sizeDelta.x, textPreferSize.y + m_textBgIntervalY);
                transform.DOLocalMoveY(0, 0.3f).onComplete = () =>
                  {
                      StartCoroutine(TimeCountDown());
                      m_actionMoveEnd?.Invoke(this);
                  };
            }

            /// <summary>
            /// Waits m_viewTime seconds, then fades the canvas group to 0.01 over 0.5 seconds and
            /// recycles the item when the fade completes.
            /// </summary>
            private IEnumerator<WaitForSeconds> TimeCountDown()
            {
                yield return new WaitForSeconds(m_viewTime);//渐隐

                recycleTween = noticeGroup.DOFade(0.01f, 0.5f);
                recycleTween.onComplete = () =>
                   {
                       OnRecycle();
                   };
            }

            /// <summary>
            /// 设置分组提示新加item时位置的改变
            /// </summary>
            public void SetNewAddPosMove(float _posY)
            {
                // A move that is still running is completed first, snapping the item to its
                // earlier target, so two moves don't run at once.
                if (changePosTween != null && changePosTween.IsPlaying())
                {
                    changePosTween.Complete();
                    changePosTween.Kill();
                }
                changePosTween = transform.DOLocalMoveY(_posY, 0.1f);
                // The target is stored at once, before the 0.1-second tween reaches it, so
                // stacking can use it right away.
                m_noticeItemEndPos = new Vector3(transform.localPosition.x, _posY);
            }

            /// <summary>
            /// Hands the item back to UITips. An early recycle from SetPosition kills the running
            /// fade, so the fade's completion callback cannot recycle the item a second time. The
            /// flag and callback are applied only when a recycle handler is attached.
            /// </summary>
            public void OnRecycle()
            {
                if (recycleTween != null && recycleTween.IsPlaying())
                {
                    recycleTween.Kill();
                }
                if (m_actionRecycle != null)
                {
                    m_isRecycle = true;
                    m_actionRecycle(this);
                }
            }

        }
    }


}
