/*
 * Fires the finish-dialog event on entry and does not call Finish, so the state stays active until
 * something else moves the FSM.
 */
using HutongGames.PlayMaker;
using GarviRio;
using TGame;
using DalveTec.Events;

namespace DalveTec.Story.Dialogs
{
    /// <summary>
    /// 结束对话。
    /// </summary>
    [ActionCategory("DalveTec/Dialog")]
    public class FinishDialogAction : FsmStateAction
    {
        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Fire(FinishDialogEventArgs.EventID, new FinishDialogEventArgs());
        }
    }
}
