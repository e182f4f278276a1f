/*
 * Shows one narration line and waits for the reader. At play time Awake stores the localized text
 * of dialogID as the state description. Entry subscribes to the step-finished event before firing
 * the show event, and the first step-finished event finishes the step, whatever its sender. Exit
 * unsubscribes and fires the hide event, so the hide event goes out however the state is left.
 */
using System;
using GameFramework.Event;
using HutongGames.PlayMaker;
using GarviRio;
using TGame;
using Config;
using DalveTec.Events;
using DalveTec.Events.StoryActions;
using DalveTec.Language;

namespace DalveTec.Story.Actions
{
    [ActionCategory("DalveTec/Story")]
    public class NarratageAction : FsmStateAction
    {
        public string dialogID;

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
        }

        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Subscribe(FinishStepEventArgs.EventID, OnStepFinished);
            GameEntry.Event.Fire(ShowNarratageEventArgs.EventID, new ShowNarratageEventArgs(dialogID));
        }

        public override void OnExit()
        {
            base.OnExit();
            GameEntry.Event.Unsubscribe(FinishStepEventArgs.EventID, OnStepFinished);
            GameEntry.Event.Fire(HideNarratageEventArgs.EventID, new HideNarratageEventArgs());
        }

        private void OnStepFinished(object sender, GameEventArgs e)
        {
            Finish();
        }
    }
}
