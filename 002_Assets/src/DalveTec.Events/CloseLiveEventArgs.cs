/*
 * Event argument with no payload for the GameFramework event system. EventID and Id both return
 * the hash code of this class's Type, so all instances share one id.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class CloseLiveEventArgs : GameEventArgs
    {
        public CloseLiveEventArgs()
        {
        }

        public static int EventID
        {
            get
            {
                return typeof(CloseLiveEventArgs).GetHashCode();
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
