/*
 * Shows a line spoken by the player character and waits for the reader. At play time Awake stores
 * the localized dialogID text as the state description. Entry subscribes to the step-finished
 * event, then fires the self-talk event with the dialog key and type; the first step-finished
 * event finishes the step. Exit unsubscribes and fires the hide event, however the state is left.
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
    /// 主角说话。
    /// </summary>
    [ActionCategory("DalveTec/Story")]
    public class SelfTalkAction : FsmStateAction
    {
        #region Inspector Params

        [Title("对话")]
        public string dialogID;

        [Title("类型")]
        public DialogType type;

        #endregion

        /// <summary>
        /// Passed unchanged in the self-talk event; this class does not branch on it.
        /// </summary>
        public enum DialogType
        {
            Normal,
            Angry,
            Think
        }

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
            GameEntry.Event.Fire(ShowSelfTalkEventArgs.EventID, new ShowSelfTalkEventArgs(dialogID, type));
        }

        public override void OnExit()
        {
            base.OnExit();
            GameEntry.Event.Unsubscribe(FinishStepEventArgs.EventID, OnStepFinished);
            GameEntry.Event.Fire(HideSelfTalkEventArgs.EventID, new HideSelfTalkEventArgs());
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
