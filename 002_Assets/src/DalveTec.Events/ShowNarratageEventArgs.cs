/*
 * Event for showing narratage text, carrying its dialog id as a string rather than an int; the
 * constructor sets it once.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class ShowNarratageEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(ShowNarratageEventArgs).GetHashCode();

        public ShowNarratageEventArgs(string dialogID)
        {
            DialogID = dialogID;
        }

        public override int Id => EventID;

        public string DialogID { get; private set; }

        public override void Clear()
        {
        }
    }
}
