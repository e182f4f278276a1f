/*
 * Reports that the newsfeed dialog with the given id has finished; the id is fixed at
 * construction, and the event id comes from the type's hash code.
 */
using GameFramework.Event;
using GarviRio;

namespace DalveTec
{
    namespace Events
    {
        public class FinishNewsfeedEventArgs : GameEventArgs
        {
            public FinishNewsfeedEventArgs(int dialogId)
            {
                DialogId = dialogId;
            }

            public static int EventID => typeof(FinishNewsfeedEventArgs).GetHashCode();

            public override int Id => EventID;

            public int DialogId { get; private set; }
            
            public override void Clear()
            {

            }
        }
    }
}
