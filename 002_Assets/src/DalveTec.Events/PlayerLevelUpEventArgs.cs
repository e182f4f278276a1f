/*
 * Event carrying the player's level as passed to the constructor; the value is stored without any
 * range check.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class PlayerLevelUpEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(PlayerLevelUpEventArgs).GetHashCode();

        public PlayerLevelUpEventArgs(int level)
        {
            Level = level;
        }

        public override int Id => EventID;

        public int Level { get; private set; }

        public override void Clear()
        {
        }
    }
}
