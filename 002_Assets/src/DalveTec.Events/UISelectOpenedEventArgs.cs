/*
 * Event argument without fields. Id is the hash code of this class's Type and is shared by every
 * instance; Clear has nothing to reset.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class UISelectOpenedEventArgs:GameEventArgs
    {
        public UISelectOpenedEventArgs()
        {
        }

        public static int EventID
        {
            get {
                return typeof(UISelectOpenedEventArgs).GetHashCode();
            }
        }

        public override int Id {
            get {
                return EventID;
            }
        }

        public override void Clear()
        {
        }
    }
}
