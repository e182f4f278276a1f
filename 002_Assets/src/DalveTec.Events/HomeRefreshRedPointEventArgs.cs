/*
 * Data-free event asking the home screen to refresh its red points; its id field is spelled
 * EventId.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class HomeRefreshRedPointEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(HomeRefreshRedPointEventArgs).GetHashCode();

        public HomeRefreshRedPointEventArgs()
        {
        }

        public override int Id => EventId;

        public override void Clear()
        {
        }
    }
}
