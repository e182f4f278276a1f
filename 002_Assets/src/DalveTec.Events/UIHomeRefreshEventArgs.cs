/*
 * Data-free event asking the home UI to refresh; its id field is spelled EventId, not EventID.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class UIHomeRefreshEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(UIHomeRefreshEventArgs).GetHashCode();

        public UIHomeRefreshEventArgs()
        {
        }

        public override int Id => EventId;

        public override void Clear()
        {
        }
    }
}
