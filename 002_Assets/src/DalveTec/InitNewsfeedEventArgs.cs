/*
 * Starts a newsfeed dialog identified by DialogId, which is fixed in the constructor. Id and
 * EventID both come from the type's hash code.
 */
using GameFramework.Event;
using GarviRio;

namespace DalveTec
{
    namespace Events
    {
        public class InitNewsfeedEventArgs : GameEventArgs
        {
            public InitNewsfeedEventArgs(int dialogId)
            {
                DialogId = dialogId;
            }
            
            public int DialogId { get; private set; }
            
            public static int EventID => typeof(InitNewsfeedEventArgs).GetHashCode();
            
            public override int Id => EventID;

            public override void Clear()
            {

            }
        }
    }

}
