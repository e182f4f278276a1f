/*
 * Fires the init-newsfeed event with dialogId on entry and finishes in the same frame, so the
 * newsfeed FSM can move straight on.
 */
using HutongGames.PlayMaker;
using GarviRio;
using DalveTec.Events;

namespace DalveTec.Story.Newsfeed
{
    [ActionCategory("DalveTec/Newsfeed")]
    public class InitNewfeedActio : FsmStateAction
    {
        public int dialogId;

        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Fire(InitNewsfeedEventArgs.EventID, new InitNewsfeedEventArgs(dialogId));
            Finish();
        }
    }
}
