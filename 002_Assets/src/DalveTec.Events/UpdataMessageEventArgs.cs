/*
 * Event carrying a social id and a string dialog event id for a message update. The constructor's
 * eventId argument becomes DialogEventId, which is separate from the event's own Id.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class UpdataMessageEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(UpdataMessageEventArgs).GetHashCode();

        public UpdataMessageEventArgs(int socialId, string eventId)
        {
            SocialId = socialId;
            DialogEventId = eventId;
        }

        public override int Id => EventID;

        public int SocialId { get; private set; }
        public string DialogEventId { get; private set; }

        public override void Clear()
        {
        }
    }
}
