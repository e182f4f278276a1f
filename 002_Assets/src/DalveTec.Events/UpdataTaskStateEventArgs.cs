/*
 * Event argument holding no data. The GameFramework event system identifies it by the hash code of
 * its Type, so every instance has the same id.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class UpdataTaskStateEventArgs : GameEventArgs
    {

        public UpdataTaskStateEventArgs()
        {

        }

        public static int EventID
        {
            get
            {
                return typeof(UpdataTaskStateEventArgs).GetHashCode();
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
