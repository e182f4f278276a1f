/*
 * Event carrying the id of a finished level; the constructor sets it with no range check and
 * nothing changes it afterwards.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class LevelFinishEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(LevelFinishEventArgs).GetHashCode();

        public LevelFinishEventArgs(int levelId)
        {
            LevelId = levelId;
        }

        public override int Id => EventID;

        public int LevelId { get; private set; }

        public override void Clear()
        {
        }
    }
}
