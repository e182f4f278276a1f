/*
 * Event argument without data for the GameFramework event system. It is identified by the hash
 * code of its Type, so every instance maps to the same event id.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class LiveNpcEventArgs : GameEventArgs
    {
        public LiveNpcEventArgs()
        {
        }

        public static int EventID
        {
            get
            {
                return typeof(LiveNpcEventArgs).GetHashCode();
            }
        }

        public override int Id
        {
            get
            {
                return EventID;
            }
        }

        public override void Clear()
        {
        }
    }
}
