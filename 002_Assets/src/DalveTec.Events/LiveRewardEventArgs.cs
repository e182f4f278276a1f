/*
 * Event argument carrying one level id, fixed at construction. Its event id is the hash code of
 * this class's Type.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class LiveRewardEventArgs:GameEventArgs
    {
        public LiveRewardEventArgs(int levelId)
        {
            LevelId = levelId;
        }

        /// <summary>
        /// Get-only, so Clear cannot reset it and a different value needs a new instance.
        /// </summary>
        public int LevelId { get; }

        public static int EventID
        {
            get {
                return typeof(LiveRewardEventArgs).GetHashCode();
            }
        }

        public override int Id {
            get {
                return EventID;
            }
        }

        public override void Clear()
        {
        }
    }
}
