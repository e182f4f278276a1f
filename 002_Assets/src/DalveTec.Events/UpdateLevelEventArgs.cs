/*
 * Data-free event for a level update; its id field is spelled EventId, once per run.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class UpdateLevelEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(UpdateLevelEventArgs).GetHashCode();

        public UpdateLevelEventArgs()
        {
        }

        public override int Id => EventId;

        public override void Clear()
        {
        }
    }
}
