/*
 * Offers up to three dialog choices and branches on the one picked. At play time Awake adds each
 * localized option to the state description, one numbered line each. Entry fires the
 * show-selection-dialog event with every value turned into a string, then listens for the
 * select-dialog event. Exit fires the hide event and stops listening.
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
    /// 弹出对话选项。
    /// </summary>
    [ActionCategory("DalveTec/Dialog")]
    public class SelectDialogAction : FsmStateAction
    {
        /// <summary>
        /// The editor keeps between one and three string entries, and each entry is used as a
        /// language key.
        /// </summary>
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
            GameEntry.Event.Fire(ShowSelectionDialogEventArgs.EventID, new ShowSelectionDialogEventArgs(Array.ConvertAll(selections.Values, input => input.ToString())));
            GameEntry.Event.Subscribe(SelectDialogEventArgs.EventID, OnSelect);
        }

        public override void OnExit()
        {
            base.OnExit();
            GameEntry.Event.Fire(HideSelectionDialogEventArgs.EventID, new HideSelectionDialogEventArgs());
            GameEntry.Event.Unsubscribe(SelectDialogEventArgs.EventID, OnSelect);
        }

        private void OnSelect(object sender, GameEventArgs e)
        {
            SelectDialogEventArgs selectEventArgs = e as SelectDialogEventArgs;
            // SelectIndex is zero-based: index 0 sends SELECT_1, so the state needs transitions
            // SELECT_1 up to SELECT_3 for the slots in use.
            Fsm.Event("SELECT_" + (selectEventArgs.SelectIndex + 1));
        }
    }
}
