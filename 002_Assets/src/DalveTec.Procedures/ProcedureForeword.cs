/*
 * Plays the opening story for a new account and moves on to the main procedure when it ends. On
 * entry it subscribes to the story-finished event, opens the plot form with the dialog id from
 * level config record 0, and initializes the guide. The event handler then switches state using
 * the owner stored on entry. Leaving removes the subscription.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Procedure;
using GameFramework.Resource;
using UnityEngine;
using GarviRio;
using DalveTec.UI;

namespace DalveTec.Procedures
{
    public class ProcedureForeword : ProcedureBase
    {
        private IFsm<IProcedureManager> m_owner;
        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            GameEntry.Event.Subscribe(Events.OnStoryFinishedEventArgs.EventID, OnForewordFinishCallBack);
            m_owner = procedureOwner;
            Config.LevelConfig.Record cfg = Config.LevelConfig.FindConfigByid(0);
            UIPlot.StoryData storyData = new UIPlot.StoryData()
            {
                id = cfg.dialog,
            };
            UIExt.OpenUIForm<UIPlot>(GameEntry.UI, storyData);

            GameEntry.Guide.Init();
            Debug.Log("ProcedureForeword 进入序章流程 ");
        }
        protected override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            base.OnLeave(procedureOwner, isShutdown);
            GameEntry.Event.Unsubscribe(Events.OnStoryFinishedEventArgs.EventID, OnForewordFinishCallBack);
        }
        private void OnForewordFinishCallBack(object sender, GameFramework.Event.GameEventArgs e)
        {
            // Uses the owner saved in OnEnter, because the event handler receives no FSM of its
            // own.
            ChangeState<ProcedureMain>(m_owner);
        }
    }
}
