/*
 * Data-free event to hide the NPC; every instance shares one id from the type's hash code.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class HideNpcEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(HideNpcEventArgs).GetHashCode();

        public HideNpcEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
