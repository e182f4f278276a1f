/*
 * Event argument with no data. Id returns the hash code of this class's Type, which gives every
 * instance the same event id.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class LoadFinishEventArgs : GameEventArgs
    {

        public LoadFinishEventArgs()
        {
        }

        public static int EventID
        {
            get
            {
                return typeof(LoadFinishEventArgs).GetHashCode();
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
