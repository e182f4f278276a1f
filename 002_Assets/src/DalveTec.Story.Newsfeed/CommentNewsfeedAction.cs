/*
 * Posts one newsfeed comment and waits until that comment's step is done. Entry subscribes to the
 * newsfeed step-finished event, then fires the comment event with the dialog id, comment type, NPC
 * id and language key. Exit unsubscribes. Awake and Reset only call the base class.
 */
using System;
using GameFramework.Event;
using HutongGames.PlayMaker;
using GarviRio;
using TGame;
using UnityEngine;
using DalveTec.Events;
using DalveTec.Language;

namespace DalveTec.Story.Newsfeed
{
    [ActionCategory("DalveTec/Newsfeed")]
    public class CommentNewsfeedAction : FsmStateAction
    {
        public CommentsType commentsType;
        public int dialogId;
        public int npcId;
        public string languageId;

        public override void Awake()
        {
            base.Awake();
        }

        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Subscribe(FinishStepNewsfeedEventArgs.EventID, OnStepFinished);
            GameEntry.Event.Fire(CommentNewsfeedEventArgs.EventID, new CommentNewsfeedEventArgs(dialogId, commentsType, npcId, languageId));
        }

        public override void OnExit()
        {
            base.OnExit();
            GameEntry.Event.Unsubscribe(FinishStepNewsfeedEventArgs.EventID, OnStepFinished);
        }

        private void OnStepFinished(object sender, GameEventArgs e)
        {
            FinishStepNewsfeedEventArgs n = e as FinishStepNewsfeedEventArgs;
            // Finishes only when the event's DialogId matches this action's dialogId;
            // step-finished events for other dialog ids are ignored.
            if (n.DialogId == dialogId)
            {
                Finish();
            }
        }

        public override void Reset()
        {
            base.Reset();
        }
    }
}
