/*
 * Data-free event for returning to a level; its id field is spelled EventId, not EventID.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class BackToLevelEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(BackToLevelEventArgs).GetHashCode();

        public BackToLevelEventArgs()
        {
        }

        public override int Id => EventId;

        public override void Clear()
        {
        }
    }
}
