/*
 * Offers up to four choices and branches on the one picked. At play time Awake adds each localized
 * option to the state description, one numbered line each. Entry fires the show-selection event
 * with every array value turned into a string, then listens for the select event. A select sends
 * an FSM event named after the chosen slot. Exit fires the hide event and stops listening.
 */
using System;
using GameFramework.Event;
using HutongGames.PlayMaker;
using GarviRio;
using TGame;
using DalveTec.Events;
using DalveTec.Language;

namespace DalveTec.Story.Actions
{
    /// <summary>
    /// 弹出选项。
    /// </summary>
    [ActionCategory("DalveTec/Story")]
    public class SelectionAction : FsmStateAction
    {
        /// <summary>
        /// The editor keeps between one and four string entries, and each entry is used as a
        /// language key.
        /// </summary>
        [ArrayEditor(VariableType.String, "", 0, 1, 4)]
        public FsmArray selections;

        public override void Reset()
        {
            base.Reset();
            selections = null;
        }

        public override void Awake()
        {
            base.Awake();
            if (!UnityEngine.Application.isPlaying)
            {
                return;
            }

            for (int i = 0; i < selections.Length; i++)
            {
                State.Description += string.Format("selection {0}: {1}\n", (i + 1), LanguageManager.GetLanguage(selections.Get(i).ToString()));
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Fire(ShowSelectionEventArgs.EventID, new ShowSelectionEventArgs(Array.ConvertAll(selections.Values, input => input.ToString())));
            GameEntry.Event.Subscribe(SelectEventArgs.EventID, OnSelect);
        }

        public override void OnExit()
        {
            base.OnExit();
            GameEntry.Event.Fire(HideSelectionEventArgs.EventID, new HideSelectionEventArgs());
            GameEntry.Event.Unsubscribe(SelectEventArgs.EventID, OnSelect);
        }

        private void OnSelect(object sender, GameEventArgs e)
        {
            SelectEventArgs selectEventArgs = e as SelectEventArgs;
            // SelectIndex is zero-based: index 2 sends SELECT_3, so the state needs transitions
            // SELECT_1 up to SELECT_4 for the slots in use.
            Fsm.Event("SELECT_" + (selectEventArgs.SelectIndex + 1));
        }
    }
}
