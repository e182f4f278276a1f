/*
 * Data-free event for logging out; all instances share one id from the type's hash code.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class LogoutEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(LogoutEventArgs).GetHashCode();

        public LogoutEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
