/*
 * Data-free event to hide NPC talk; its id is fixed per run and Clear does nothing.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class HideNpcTalkEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(HideNpcTalkEventArgs).GetHashCode();

        public HideNpcTalkEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
