/*
 * Unlike its siblings, Score has a public setter: the constructor sets nothing, so Score stays 0
 * until the sender assigns it.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class LiveScoreChangedEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(LiveScoreChangedEventArgs).GetHashCode();

        public LiveScoreChangedEventArgs()
        {
        }

        public override int Id => EventID;

        public int Score { get; set; }

        public override void Clear()
        {
        }
    }
}
