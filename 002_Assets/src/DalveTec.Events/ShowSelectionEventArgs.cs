/*
 * Event carrying the choice texts as a string array. The array reference itself is stored, so
 * later changes by the sender show through.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class ShowSelectionEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(ShowSelectionEventArgs).GetHashCode();

        public ShowSelectionEventArgs(string[] selections)
        {
            Selections = selections;
        }

        public override int Id => EventID;

        public string[] Selections { get; private set; }

        public override void Clear()
        {
        }
    }
}
