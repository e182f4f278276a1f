/*
 * Event arguments with no data, signalling a live failure.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class LiveFailureEventArgs : GameEventArgs {
        public LiveFailureEventArgs() {
        }

        /// <summary>
        /// The ID is shared per class from the type's hash; Clear has nothing to reset.
        /// </summary>
        public static int EventID => typeof(LiveFailureEventArgs).GetHashCode();
        public override int Id => EventID;

        public override void Clear() {
        }
    }
}
