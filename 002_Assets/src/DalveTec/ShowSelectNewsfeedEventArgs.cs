/*
 * Asks for newsfeed options to be shown for a dialog. The option array reference is stored as
 * given, and unlike ShowSelectionDialogEventArgs, Clear leaves it in place.
 */
using GameFramework.Event;
using GarviRio;

namespace DalveTec
{
    namespace Events
    {
        public class ShowSelectNewsfeedEventArgs : GameEventArgs
        {
            public ShowSelectNewsfeedEventArgs(int dialogId, string[] selects)
            {
                DialogId = dialogId;
                Selections = selects;
            }
            
            public static int EventID => typeof(ShowSelectNewsfeedEventArgs).GetHashCode();
            public override int Id => EventID;
            
            public int DialogId { get; private set; }
            public string[] Selections { get; private set; }
         
            public override void Clear()
            {

            }
        }
    }

}
