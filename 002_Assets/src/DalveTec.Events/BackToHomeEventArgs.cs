/*
 * Data-free event for returning home; its id field is spelled EventId, not EventID.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class BackToHomeEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(BackToHomeEventArgs).GetHashCode();

        public BackToHomeEventArgs()
        {
        }

        public override int Id => EventId;

        public override void Clear()
        {
        }
    }
}
