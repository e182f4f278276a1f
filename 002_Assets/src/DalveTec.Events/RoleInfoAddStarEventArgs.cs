/*
 * Event argument with no payload. Its Id, like EventID, is the hash code of this class's Type, and
 * Clear has nothing to reset.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class RoleInfoAddStarEventArgs: GameEventArgs
    {

        public RoleInfoAddStarEventArgs()
        {
        }

        public static int EventID
        {
            get {
                return typeof(RoleInfoAddStarEventArgs).GetHashCode();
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
