/*
 * Data-free event for closing the phone app; its id is fixed per run and Clear does nothing.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class UIAppPhoneCloseEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(UIAppPhoneCloseEventArgs).GetHashCode();

        public UIAppPhoneCloseEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
