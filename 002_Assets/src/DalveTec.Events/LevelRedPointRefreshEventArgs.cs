/*
 * Event arguments with no data that tell listeners to refresh the level red-point indicators.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class LevelRedPointRefreshEventArgs : GameEventArgs {
        public LevelRedPointRefreshEventArgs() {
        }
        
        /// <summary>
        /// Every instance reports the same ID, taken from the type's hash, so handlers match on the
        /// class.
        /// </summary>
        public static int EventID => typeof(LevelRedPointRefreshEventArgs).GetHashCode();
        public override int Id => EventID;
        
        public override void Clear() {
        }
    }
}
