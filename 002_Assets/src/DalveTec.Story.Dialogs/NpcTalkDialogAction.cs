/*
 * Shows an NPC line in the dialog view and waits for the reader. At play time Awake stores the
 * localized dialogID text as the state description. Entry logs, subscribes to the dialog
 * step-finished event and fires the show event with the NPC id, dialog key and time; the first
 * step-finished event finishes the step. Exit logs, unsubscribes and fires the hide event.
 */
using System;
using GameFramework.Event;
using HutongGames.PlayMaker;
using GarviRio;
using TGame;
using UnityEngine;
using DalveTec.Events;
using DalveTec.Language;

namespace DalveTec.Story.Dialogs
{
    /// <summary>
    /// NPC说话。
    /// </summary>
    [ActionCategory("DalveTec/Dialog")]
    public class NpcTalkDialogAction : FsmStateAction
    {
        #region Inspector Params

        public int npc;
        public string dialogID;
        public float time;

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
            npc = 0;
            time = 0;
            dialogID = null;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            Debug.Log("注册事件");
            GameEntry.Event.Subscribe(FinishStepDialogEventArgs.EventID, OnStepFinished);
            GameEntry.Event.Fire(ShowNpcTalkDialogEventArgs.EventID, new ShowNpcTalkDialogEventArgs(npc, dialogID, time));
        }

        public override void OnExit()
        {
            base.OnExit();
            Debug.Log("注销事件");
            // Pairs with the subscribe in OnEnter, so a step-finished event that arrives after
            // exit no longer reaches Finish.
            GameEntry.Event.Unsubscribe(FinishStepDialogEventArgs.EventID, OnStepFinished);
            GameEntry.Event.Fire(HideNpcTalkDialogEventArgs.EventID, new HideNpcTalkDialogEventArgs());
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
