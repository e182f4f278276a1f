/*
 * Event carrying the index of the chosen selection. The constructor sets it without checking it
 * against any list of choices.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class SelectEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(SelectEventArgs).GetHashCode();

        public SelectEventArgs(int selectIndex)
        {
            SelectIndex = selectIndex;
        }

        public override int Id => EventID;

        public int SelectIndex { get; private set; }

        public override void Clear()
        {
        }
    }
}
