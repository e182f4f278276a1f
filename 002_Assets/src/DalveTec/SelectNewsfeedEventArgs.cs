/*
 * Reports which option was chosen in a newsfeed dialog; both values are fixed at construction.
 * SelectIndex is not range-checked, so listeners match it to the options they showed.
 */
using GameFramework.Event;
using GarviRio;

namespace DalveTec
{
    namespace Events
    {
        public class SelectNewsfeedEventArgs : GameEventArgs
        {
            public SelectNewsfeedEventArgs(int dialogId, int selectIndex)
            {
                DialogId = dialogId;
                SelectIndex = selectIndex;
            }
            public static int EventID => typeof(SelectNewsfeedEventArgs).GetHashCode();

            public override int Id => EventID;
            
            public int DialogId { get; private set; }
            public int SelectIndex { get; private set; }
            
            public override void Clear()
            {

            }
        }
    }

}
