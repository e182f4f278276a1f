/*
 * Reports that one step of the newsfeed dialog with the given id has finished. DialogId is
 * read-only after construction, and Id returns the type-hash EventID.
 */
using GameFramework.Event;
using GarviRio;
using DalveTec.Story.Newsfeed;
using DalveTec.Story.Score;

namespace DalveTec
{
    namespace Events
    {
        public class FinishStepNewsfeedEventArgs : GameEventArgs
        {
            public FinishStepNewsfeedEventArgs(int dialogId)
            {
                DialogId = dialogId;
            }
            
            public int DialogId { get; private set; }
            public override int Id => EventID;
            public static int EventID => typeof(FinishStepNewsfeedEventArgs).GetHashCode();

            public override void Clear()
            {

            }
        }
    }
}
