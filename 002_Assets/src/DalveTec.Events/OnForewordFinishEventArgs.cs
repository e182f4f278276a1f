/*
 * Two event argument types: one with no data, and one holding a UIPlot.StoryData plus a free
 * object field. Each takes its id from the hash code of its own Type.
 */
using GameFramework.Event;
using DalveTec.UI;

namespace DalveTec.Events
{
    public class OnForewordFinishEventArgs : GameEventArgs
    {
        public OnForewordFinishEventArgs()
        {

        }

        public static int EventId
        {
            get
            {
                return typeof(OnForewordFinishEventArgs).GetHashCode();
            }
        }

        public override int Id => EventId;
        public override void Clear()
        {
            
        }
    }

    public class OnStoryFinishedEventArgs : GameEventArgs
    {
        /// <summary>
        /// The constructor does not set this field and Clear does not reset it.
        /// </summary>
        public object parameterData;
        public OnStoryFinishedEventArgs(UIPlot.StoryData storyData)
        {
            StoryData = storyData;
        }

        public static int EventID
        {
            get
            {
                return typeof(OnStoryFinishedEventArgs).GetHashCode();
            }
        }

        public UIPlot.StoryData StoryData { get; private set; }

        public override int Id
        {
            get
            {
                return EventID;
            }
        }

        public override void Clear()
        {
            // Nulling StoryData drops this instance's reference to the story data.
            StoryData = null;
        }
    }
}
