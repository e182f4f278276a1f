/*
 * Event with no payload that asks for the newsfeed selection list to be hidden; its id is the
 * type's hash code.
 */
using GameFramework.Event;
using GarviRio;

namespace DalveTec
{
    namespace Events
    {
        public class HideSelectNewsfeedEventArgs : GameEventArgs
         {
            public HideSelectNewsfeedEventArgs()
            {

            }
            public static int EventID => typeof(HideSelectNewsfeedEventArgs).GetHashCode();
            public override int Id => EventID;

            public override void Clear()
            {

            }
        }
    }

}
