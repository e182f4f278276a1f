/*
 * Fires the finish-story event on entry but never calls Finish, so the state stays active until
 * something else moves the FSM.
 */
using HutongGames.PlayMaker;
using GarviRio;
using TGame;
using DalveTec.Events;

namespace DalveTec.Story.Actions
{
    /// <summary>
    /// 结束剧情。
    /// </summary>
    [ActionCategory("DalveTec/Story")]
    public class FinishStoryAction : FsmStateAction
    {
        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Fire(FinishStoryEventArgs.EventID, new FinishStoryEventArgs());
        }
    }
}
