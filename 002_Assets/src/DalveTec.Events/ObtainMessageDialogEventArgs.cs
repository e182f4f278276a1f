/*
 * Event carrying the DialogInfo of a newly obtained message. SocialComponent hears it from Start
 * onwards, queues a tip, and may mark the dialog as the active message.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class ObtainMessageDialogEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(ObtainMessageDialogEventArgs).GetHashCode();

        public ObtainMessageDialogEventArgs(DialogInfo info)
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
