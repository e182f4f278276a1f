/*
 * Fires the finish-newsfeed event with dialogId on entry and never calls Finish, so the state
 * stays active until the FSM is moved elsewhere.
 */
using HutongGames.PlayMaker;
using GarviRio;
using DalveTec.Events;

namespace DalveTec.Story.Newsfeed
{
    [ActionCategory("DalveTec/Newsfeed")]
    public class FinishNewsfeedAction : FsmStateAction
    {
        public int dialogId;

        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Fire(FinishNewsfeedEventArgs.EventID, new FinishNewsfeedEventArgs(dialogId));
        }
    }
}
