/*
 * Shows on-screen notices one at a time. AddNotice queues a notice and fires NoticeAddArg at once
 * if nothing is showing. Otherwise the notice waits until the UI that shows notices calls
 * NoticeDone. ShowNext takes the head of the queue; when that head is a PublicTip, it also takes
 * every PublicTip directly behind it and sends them as one group. OnInit must run before Instance
 * is used.
 */
using System.Collections.Generic;
using GameFramework.Event;
using GarviRio;

namespace DalveTec.UI.Common.Public
{
    /// <summary>
    /// 通知队列：一次只显示一条，显示它的界面调用 NoticeDone 后再发下一条；
    /// 连续的文字提示合成一组一起发
    /// </summary>
    public class GameNotice
    {
        public enum NoticeType
        {
            Card,
            PublicTip,
            Intimacy,
            IntimacyUp,
            Unlock,
            PlayerAddExp,
        }

        public class NoticeGroupInfo
        {
            public NoticeType m_NnoticeType;
            public object m_param;
        }

        public static GameNotice Instance { get; private set; }

        private readonly Queue<NoticeGroupInfo> m_notices = new Queue<NoticeGroupInfo>();
        /// <summary>
        /// This is true from the moment a notice is fired until NoticeDone, and while it is true
        /// AddNotice only queues.
        /// </summary>
        private bool m_showing;

        public static void OnInit()
        {
            Instance = new GameNotice();
        }

        public void AddNotice(NoticeType type, object param)
        {
            m_notices.Enqueue(new NoticeGroupInfo { m_NnoticeType = type, m_param = param });
            if (!m_showing)
            {
                ShowNext();
            }
        }

        public void NoticeDone()
        {
            m_showing = false;
            ShowNext();
        }

        private void ShowNext()
        {
            // An empty queue leaves m_showing false, so the next AddNotice fires right away.
            if (m_notices.Count == 0)
            {
                return;
            }
            NoticeGroupInfo notice = m_notices.Dequeue();
            if (notice.m_NnoticeType == NoticeType.PublicTip)
            {
                var tips = new List<NoticeGroupInfo> { notice };
                // Only adjacent tips merge. A queue of tip a, tip b, Card, tip c sends [a, b],
                // then Card, then [c].
                while (m_notices.Count > 0 && m_notices.Peek().m_NnoticeType == NoticeType.PublicTip)
                {
                    tips.Add(m_notices.Dequeue());
                }
                // The group's m_param holds the original NoticeGroupInfo entries, not their
                // params, so a PublicTip handler receives a List<NoticeGroupInfo>.
                notice = new NoticeGroupInfo { m_NnoticeType = NoticeType.PublicTip, m_param = tips };
            }
            m_showing = true;
            GameEntry.Event.Fire(NoticeAddArg.EventId, new NoticeAddArg(notice));
        }
    }

    public class NoticeAddArg : GameEventArgs
    {
        public static readonly int EventId = typeof(NoticeAddArg).GetHashCode();
        public override int Id => EventId;
        public GameNotice.NoticeGroupInfo noticeContent { get; private set; }

        public NoticeAddArg(GameNotice.NoticeGroupInfo content)
        {
            noticeContent = content;
        }

        public override void Clear()
        {
            noticeContent = null;
        }
    }
}
