/*
 * Event argument with no data for the GameFramework event system. Its Id is the hash code of its
 * own Type and is shared by every instance.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class LoadingUIOpendedEventArgs : GameEventArgs
    {

        public LoadingUIOpendedEventArgs()
        {
        }

        public static int EventID
        {
            get
            {
                return typeof(LoadingUIOpendedEventArgs).GetHashCode();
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
