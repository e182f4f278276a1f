/*
 * Event argument carrying a list of LevelStarReward entries. The event system keys it by the hash
 * code of this class's Type.
 */
using GameFramework.Event;
using System.Collections.Generic;

namespace DalveTec.Events
{
    public class LiveStarRewardEventArgs : GameEventArgs
    {
        public List<LevelStarReward> m_starRewards = new List<LevelStarReward>();


        public LiveStarRewardEventArgs(List<LevelStarReward> list)
        {
            // Stores the caller's list itself, not a copy, and replaces the empty list from the
            // initializer; a null argument leaves the field null.
            m_starRewards = list;
        }

        public static int EventID

        {
            get
            {
                return typeof(LiveStarRewardEventArgs).GetHashCode();
            }
        }

        public override int Id
        {
            get
            {
                return EventID;
            }
        }

        public override void Clear()
        {
        }
    }
}
