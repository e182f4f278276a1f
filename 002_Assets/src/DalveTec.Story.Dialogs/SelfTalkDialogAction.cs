/*
 * Shows a player-character line in the dialog view and waits for the reader. At play time Awake
 * stores the localized dialogID text as the state description. Entry subscribes to the dialog
 * step-finished event, then fires the show event; the first step-finished event finishes the step.
 * Exit unsubscribes and fires the hide event.
 */
using System;
using GameFramework.Event;
using HutongGames.PlayMaker;
using GarviRio;
using TGame;
using DalveTec.Events;
using DalveTec.Language;

namespace DalveTec.Story.Dialogs
{
    /// <summary>
    /// 主角说话。
    /// </summary>
    [ActionCategory("DalveTec/Dialog")]
    public class SelfTalkDialogAction : FsmStateAction
    {
        #region Inspector Params

        public int npcID;
        public string dialogID;

        #endregion

        public override void Awake()
        {
            base.Awake();
            if (!UnityEngine.Application.isPlaying)
            {
               return; 
            }
            State.Description = LanguageManager.GetLanguage(dialogID);
        }

        public override void Reset()
        {
            base.Reset();
            dialogID = null;
            npcID = 0;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Subscribe(FinishStepDialogEventArgs.EventID, OnStepFinished);
            // The second argument is always the constant 0, whatever npcID holds.
            GameEntry.Event.Fire(ShowSelfTalkDialogEventArgs.EventID, new ShowSelfTalkDialogEventArgs(dialogID, 0));
        }

        public override void OnExit()
        {
            base.OnExit();
            GameEntry.Event.Unsubscribe(FinishStepDialogEventArgs.EventID, OnStepFinished);
            GameEntry.Event.Fire(HideSelfTalkDialogEventArgs.EventID, new HideSelfTalkDialogEventArgs());
        }

        /// <summary>
        /// 文本完成时回调。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStepFinished(object sender, GameEventArgs e)
        {
            Finish();
        }
    }
}
