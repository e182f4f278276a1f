/*
 * Data-free event to hide self talk; its id comes from the type's hash code, once per run.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class HideSelfTalkEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(HideSelfTalkEventArgs).GetHashCode();

        public HideSelfTalkEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
