/*
 * Carries a dungeon LevelInfo, fixed at construction and exposed as DungeonLevelInfo. The event id
 * comes from the type's hash code and is returned by Id.
 */
using GarviRio;
using GameFramework.Event;

namespace DalveTec
{
    namespace Events
    {
        public class UpdateDungeonEventArgs : GameEventArgs
        {
            public UpdateDungeonEventArgs(LevelInfo levelInfo)
            {
                DungeonLevelInfo = levelInfo;
            }

            public static int EventId
            {
                get { return typeof(UpdateDungeonEventArgs).GetHashCode(); }
            }

            public override int Id
            {
                get { return EventId; }
            }

            public LevelInfo DungeonLevelInfo { get; private set; }

            public override void Clear()
            {
            }
        }
    }
}
