/*
 * Event with no payload; its id comes from the type's hash code, so the static EventID used to
 * subscribe and every fired instance's Id match.
 */
using GameFramework.Event;
using GarviRio;
namespace DalveTec
{
    namespace Events
    {
        public class AllowSkipStoryEventArgs : GameEventArgs
        {
            public AllowSkipStoryEventArgs()
            {

            }
            public static int EventID { get { return typeof(AllowSkipStoryEventArgs).GetHashCode(); } }
            public override int Id { get { return EventID; } }
            public override void Clear()
            {

            }
        }
    }

}
