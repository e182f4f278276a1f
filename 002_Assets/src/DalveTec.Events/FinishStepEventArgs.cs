/*
 * Data-free event for a finished step; every instance shares the id taken from the type's hash
 * code.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class FinishStepEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(FinishStepEventArgs).GetHashCode();

        public FinishStepEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
