/*
 * Fires the init-dialog event on entry and finishes in the same frame, so the dialog FSM can move
 * straight on.
 */
using HutongGames.PlayMaker;
using GarviRio;
using TGame;
using DalveTec.Events;

namespace DalveTec.Story.Dialogs
{
    /// <summary>
    /// 初始化。
    /// </summary>
    [ActionCategory("DalveTec/Dialog")]
    public class InitDialogAction : FsmStateAction
    {
        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Fire(InitDialogEventArgs.EventID, new InitDialogEventArgs());
            Finish();
        }
    }
}
