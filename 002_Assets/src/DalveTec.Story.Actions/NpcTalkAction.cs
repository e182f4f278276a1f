/*
 * Shows an NPC dialog line and, unless the type is OutOfSight, the NPC's picture or model together
 * with body, face and mouth action data. Entry subscribes to the step-finished event, then fires
 * the talk event and, where the type allows, the show-NPC event; any step-finished event finishes
 * the step. Exit unsubscribes and fires the hide-talk event. For a boolean mouth action whose
 * argument is true, it also fires show-NPC again with that argument set to false.
 */
using System;
using GameFramework.Event;
using HutongGames.PlayMaker;
using GarviRio;
using TGame;
using DalveTec.Events;
using DalveTec.Language;
using UnityEngine;
using Config;

namespace DalveTec.Story.Actions
{
    /// <summary>
    /// NPC说话。
    /// </summary>
    [ActionCategory("DalveTec/Story")]
    public class NpcTalkAction : FsmStateAction
    {
        #region Inspector Params

        [Title("对话")]
        public string dialogID;

        [Title("类型")]
        [Tooltip("OutOfSight不会控制Npc形象")]
        public DialogType type;
        [Title("Npc图片(与模型二选一)")]
        public int npc;
        [Title("Npc模型(与图片二选一)")]
        public int npcModel;
        [Title("肢体动作")]
        public ActionData bodyAction;
        [Title("面部动作")]
        public ActionData faceAction;
        [Title("嘴部动作")]
        public ActionData mouthAction;
        #endregion

        /// <summary>
        /// Sent with the talk event; within this class only OutOfSight changes behaviour, because
        /// it skips the show-NPC event.
        /// </summary>
        public enum DialogType
        {
            Normal,
            Angry,
            OutOfSight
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
            npc = 0;
            npcModel = 0;
            dialogID = null;
            bodyAction = null;
            faceAction = null;
            mouthAction = null;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            
            GameEntry.Event.Subscribe(FinishStepEventArgs.EventID, OnStepFinished);
            
            GameEntry.Event.Fire(ShowNpcTalkEventArgs.EventID, new ShowNpcTalkEventArgs(npc, dialogID, type));


            if (DialogType.OutOfSight != type)
            {
                GameEntry.Event.Fire(ShowNpcEventArgs.EventID, new ShowNpcEventArgs(npc,npcModel, bodyAction, faceAction, mouthAction));
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            GameEntry.Event.Unsubscribe(FinishStepEventArgs.EventID, OnStepFinished);
            GameEntry.Event.Fire(HideNpcTalkEventArgs.EventID, new HideNpcTalkEventArgs());
            // Runs only when a mouth action with a name is set; the name is looked up in
            // RoleActionConfig to learn the action's value type.
            if (mouthAction != null && !string.IsNullOrEmpty(mouthAction.name))
            {
                RoleActionConfig.Record record = RoleActionConfig.FindConfigByname(mouthAction.name);
                
                // bool.Parse runs only for isBool actions; it accepts "true" or "false" in any
                // letter case and throws on any other text. An arg of "true" is rewritten to
                // "false" and sent again.
                if (record.type == RoleActionConfig_Type.isBool && bool.Parse(mouthAction.arg))
                {
                    mouthAction.arg = "false";
                    GameEntry.Event.Fire(ShowNpcEventArgs.EventID, new ShowNpcEventArgs(npc, npcModel, bodyAction, faceAction, mouthAction));
                }
            }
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
