/*
 * Event carrying the DialogInfo of a newly obtained newsfeed post. SocialComponent records it at
 * once in the newsfeed history, keyed by its socialId.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class ObtainNewfeedDialogEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(ObtainNewfeedDialogEventArgs).GetHashCode();

        public ObtainNewfeedDialogEventArgs(DialogInfo info)
        {
            DialogInfo = info;
        }

        public override int Id => EventID;

        public DialogInfo DialogInfo { get; private set; }

        public override void Clear()
        {
        }
    }
}
