/*
 * Event arguments with no data for a live event; only the class identifies it to listeners.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class LiveEventArgs : GameEventArgs
    {
        public LiveEventArgs()
        {
        }

        /// <summary>
        /// The type's hash serves as the ID for every instance.
        /// </summary>
        public static int EventID => typeof(LiveEventArgs).GetHashCode();
        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
