/*
 * Data-free event to hide the selection choices; all instances share the id taken from the type's
 * hash code.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class HideSelectionEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(HideSelectionEventArgs).GetHashCode();

        public HideSelectionEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
