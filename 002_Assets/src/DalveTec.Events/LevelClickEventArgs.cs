/*
 * Data-free event for a level click; its id comes from the type's hash code, once per run.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class LevelClickEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(LevelClickEventArgs).GetHashCode();

        public LevelClickEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
