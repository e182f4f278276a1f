/*
 * Data-free event to hide the narratage display; its id comes from the type's hash code, once per
 * run.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class HideNarratageEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(HideNarratageEventArgs).GetHashCode();

        public HideNarratageEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
