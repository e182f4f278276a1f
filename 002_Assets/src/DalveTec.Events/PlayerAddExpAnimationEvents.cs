/*
 * Event argument carrying one int, AddGride, set at construction. Id is the hash code of this
 * class's Type and is the same for every instance.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class PlayerAddExpAnimationEvents : GameEventArgs
    {

        public PlayerAddExpAnimationEvents(int gride)
        {
            AddGride = gride;
        }

        public static int EventID
        {
            get
            {
                return typeof(PlayerAddExpAnimationEvents).GetHashCode();
            }
        }

        public override int Id
        {
            get
            {
                return EventID;
            }
        }

        /// <summary>
        /// Get-only, so Clear cannot reset it.
        /// </summary>
        public int AddGride { get; }

        public override void Clear()
        {
        }
    }
}
