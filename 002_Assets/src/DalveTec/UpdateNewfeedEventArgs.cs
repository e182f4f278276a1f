/*
 * Carries a DialogInfo together with an event type and an optional FSM state name. When the caller
 * leaves them out, the type defaults to SendNewfeed and the state to null. Every value is
 * read-only after construction.
 */
using System;
using GameFramework.Event;
using GarviRio;

namespace DalveTec
{
    namespace Events
    {
        public class UpdateNewfeedEventArgs : GameEventArgs
        {
            public UpdateNewfeedEventArgs(DialogInfo info,  EventNewfeedType type = EventNewfeedType.SendNewfeed , String fsmState=null)
            {
                NewDialogInfo = info;
                CurEventNewfeedType = type;
                CurFsmState = fsmState;
            }
            public static int EventID { get { return typeof(UpdateNewfeedEventArgs).GetHashCode(); } }
            public override int Id { get { return EventID; } }

            public DialogInfo NewDialogInfo { get; private set; }

            public EventNewfeedType CurEventNewfeedType { get; private set; }
            public string CurFsmState { get; private set; }
            public override void Clear()
            {
               
            }
        }
    }
}
