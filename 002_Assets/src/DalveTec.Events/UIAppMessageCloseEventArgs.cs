/*
 * Data-free event raised for closing the message app; every instance shares one id taken from the
 * type's hash code.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class UIAppMessageCloseEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(UIAppMessageCloseEventArgs).GetHashCode();

        public UIAppMessageCloseEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
