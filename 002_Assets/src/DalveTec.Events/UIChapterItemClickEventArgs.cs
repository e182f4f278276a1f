/*
 * Event carrying the ChapterInfo of the chapter item that was clicked. The constructor stores the
 * reference exactly as passed.
 */
using GameFramework.Event;
using DalveTec.Data;

namespace DalveTec.Events
{
    public class UIChapterItemClickEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(UIChapterItemClickEventArgs).GetHashCode();

        public UIChapterItemClickEventArgs(ChapterInfo chapterInfo)
        {
            ChapterInfo = chapterInfo;
        }

        public override int Id => EventID;

        public ChapterInfo ChapterInfo { get; private set; }

        public override void Clear()
        {
        }
    }
}
