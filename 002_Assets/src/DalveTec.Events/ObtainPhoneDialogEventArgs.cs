/*
 * Event carrying the DialogInfo of a new phone call. SocialComponent treats it as a call, so it
 * only queues a tip.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class ObtainPhoneDialogEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(ObtainPhoneDialogEventArgs).GetHashCode();

        public ObtainPhoneDialogEventArgs(DialogInfo info)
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
