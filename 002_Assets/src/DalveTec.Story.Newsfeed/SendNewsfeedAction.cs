/*
 * A PlayMaker state action that publishes a newsfeed entry and then waits. On entering the state
 * it fires SendNewsfeedEventArgs built from the inspector fields. The state keeps running until a
 * FinishStepNewsfeedEventArgs with the same dialogId arrives, and then it calls Finish. OnExit
 * removes the listener.
 */
using GameFramework.Event;
using HutongGames.PlayMaker;
using GarviRio;
using DalveTec.Events;

namespace DalveTec.Story.Newsfeed
{
    /// <summary>
    /// 发表动态。
    /// </summary>
    [ActionCategory("DalveTec/Newsfeed")]
    public class SendNewsfeedAction : FsmStateAction
    {
        public int dialogId;
        public NewsfeedType newsfeedType;
        public bool isSelect;
        public int npcId;
        public int imgId;
        public string languageId;

        public override void OnEnter()
        {
            base.OnEnter();
            // The listener is added before the event fires, so a finish event that a send handler
            // raises synchronously is still caught.
            GameEntry.Event.Subscribe(FinishStepNewsfeedEventArgs.EventID, OnStepFinished);
            GameEntry.Event.Fire(SendNewsfeedEventArgs.EventID, new SendNewsfeedEventArgs(dialogId, newsfeedType, isSelect, npcId, imgId, languageId));
        }

        public override void OnExit()
        {
            base.OnExit();
            GameEntry.Event.Unsubscribe(FinishStepNewsfeedEventArgs.EventID, OnStepFinished);
        }

        private void OnStepFinished(object sender, GameEventArgs e)
        {
            FinishStepNewsfeedEventArgs n = e as FinishStepNewsfeedEventArgs;
            // Finish events for other dialog ids leave this state running.
            if (n.DialogId == dialogId)
            {
                Finish();
            }
        }
    }
}
