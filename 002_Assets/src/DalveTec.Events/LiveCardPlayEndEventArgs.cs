/*
 * Event arguments with no data, signalling that a live card play has ended.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class LiveCardPlayEndEventArgs : GameEventArgs {
        public LiveCardPlayEndEventArgs() {
        }

        /// <summary>
        /// The ID comes from the type's hash and is shared by all instances.
        /// </summary>
        public static int EventID => typeof(LiveCardPlayEndEventArgs).GetHashCode();
        public override int Id => EventID;

        public override void Clear() {
        }
    }
}
