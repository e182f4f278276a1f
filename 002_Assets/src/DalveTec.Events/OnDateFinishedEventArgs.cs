/*
 * Data-free event for a finished date; every instance shares the id taken from the type's hash
 * code.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class OnDateFinishedEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(OnDateFinishedEventArgs).GetHashCode();

        public OnDateFinishedEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
