/*
 * Event naming the social dialogue id of a newsfeed item whose size changed. It also says whether
 * the change came from a send or a leave (EventNewfeedType), and both values are fixed by the
 * constructor.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class NewsfeedItemSizeChangedEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(NewsfeedItemSizeChangedEventArgs).GetHashCode();

        public NewsfeedItemSizeChangedEventArgs(int socialDialogueId, EventNewfeedType type)
        {
            SocialDialogueId = socialDialogueId;
            CurEventNewfeedType = type;
        }

        public override int Id => EventID;

        public int SocialDialogueId { get; private set; }
        public EventNewfeedType CurEventNewfeedType { get; private set; }

        public override void Clear()
        {
        }
    }
}
