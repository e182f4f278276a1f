/*
 * Data-free event for a phone update; all instances share one id from the type's hash code.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class UpdataPhoneEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(UpdataPhoneEventArgs).GetHashCode();

        public UpdataPhoneEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
