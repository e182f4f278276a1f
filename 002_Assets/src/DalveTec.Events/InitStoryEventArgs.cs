/*
 * Data-free event to initialise a story; every instance shares one id, and Clear resets nothing.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class InitStoryEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(InitStoryEventArgs).GetHashCode();

        public InitStoryEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
