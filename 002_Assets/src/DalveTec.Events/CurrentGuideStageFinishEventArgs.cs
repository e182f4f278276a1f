/*
 * Event carrying the id of the guide whose current stage finished; the constructor is the only
 * setter, and Clear leaves it.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class CurrentGuideStageFinishEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(CurrentGuideStageFinishEventArgs).GetHashCode();

        public CurrentGuideStageFinishEventArgs(int guideId)
        {
            GuideId = guideId;
        }

        public override int Id => EventID;

        public int GuideId { get; private set; }

        public override void Clear()
        {
        }
    }
}
