/*
 * Shows a newsfeed choice from a PlayMaker state: entering fires a show event with the dialog id
 * and selection strings, then listens for the pick. A matching pick sends SELECT_n with a
 * one-based index, and leaving fires a hide event and unsubscribes.
 */
using System;
using HutongGames.PlayMaker;
using GarviRio;
using UnityEngine;
using DalveTec.Events;
using DalveTec.Language;

namespace DalveTec.Story.Newsfeed
{
    [ActionCategory("DalveTec/Newsfeed")]
    public class SelectNewsfeedAction : FsmStateAction
    {
        /// <summary>
        /// Ties a select event to this action; picks carrying another id are ignored.
        /// </summary>
        public int dialogId;
        [ArrayEditor(VariableType.String, "", 0, 1, 3)]
        public FsmArray selections;

        public override void Reset()
        {
            base.Reset();
            selections = null;
        }

        public override void Awake()
        {
            base.Awake();

            if (Application.isPlaying)
            {
                // In play mode, appends each selection's localized text to the state description,
                // one numbered line per entry.
                for (int i = 0; i < selections.Length; i++)
                {
                    State.Description += String.Format("selection {0}: {1}\n", i + 1, LanguageManager.GetLanguage(selections.Get(i).ToString(), true));
                }
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            GameEntry.Event.Fire(ShowSelectNewsfeedEventArgs.EventID, new ShowSelectNewsfeedEventArgs(dialogId, Array.ConvertAll(selections.Values, input => input.ToString())));
            // The handler stays subscribed only until OnExit, so picks act while this state is
            // active.
            GameEntry.Event.Subscribe(SelectNewsfeedEventArgs.EventID, OnSelect);
        }

        public override void OnExit()
        {
            base.OnExit();

            GameEntry.Event.Fire(HideSelectNewsfeedEventArgs.EventID, new HideSelectNewsfeedEventArgs());
            GameEntry.Event.Unsubscribe(SelectNewsfeedEventArgs.EventID, OnSelect);
        }

        void OnSelect(object sender, GameFramework.Event.GameEventArgs e)
        {
            SelectNewsfeedEventArgs args = e as SelectNewsfeedEventArgs;

            if (dialogId == args.DialogId)
            {
                // Index 0 becomes SELECT_1, so transitions are named from SELECT_1 upward.
                Fsm.Event(String.Format("SELECT_{0}", args.SelectIndex + 1));
            }
        }
    }
}
