/*
 * Data-free event for a finished story; its id is shared by all instances and Clear does nothing.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class FinishStoryEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(FinishStoryEventArgs).GetHashCode();

        public FinishStoryEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
