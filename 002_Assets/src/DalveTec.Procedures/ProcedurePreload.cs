/*
 * Preloads a fixed list of UI forms one at a time, reporting progress after each, and then picks
 * the next procedure. The coroutine disables UI events for the whole load and re-enables them
 * after the switch. After each form it fires a loading event with the total and done counts. At
 * the end it fires load-finished and chooses the foreword for a newly created account, or the main
 * procedure otherwise.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Procedure;
using GameFramework.Resource;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using GarviRio;
using DalveTec.Events;
using DalveTec.UI;
namespace DalveTec.Procedures
{
    public class ProcedurePreload : ProcedureBase
    {
        private IFsm<IProcedureManager> m_owner;

        /// <summary>
        /// The order of this list is the load order. Each entry adds one step to the progress
        /// count, so adding or removing a type changes the total reported to the loading screen.
        /// </summary>
        List<System.Type> m_preloadTypes = new List<System.Type>
        {
            typeof(UIHome), 
            typeof(UIMain1), 
            typeof(UIMainButton1), 
            typeof(UIPlot), 
            typeof(UILevel1), 
            typeof(UILiveScene), 
            typeof(UISelect), 
            typeof(UILiveDesc), 
            typeof(UILiveNpc), 
            typeof(UILive), 
            typeof(UILiveLike), 
            typeof(UILiveReward), 
            typeof(UILiveFail), 
            typeof(UIApp), 
            typeof(UIAppPhone), 
            typeof(UIAppMessage), 
            typeof(UICardLibrary), 
            typeof(UICardDetails), 
            typeof(UIDateCard), 
            typeof(UIDateStory), 
            typeof(UIChapter1), 
            typeof(UIHangUp),
            typeof(UIHelp),
            typeof(UISubscribers),
            typeof(UITask),
            typeof(UIGetHP),
            typeof(UIIntimacyUp),
        };
        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            m_owner = procedureOwner;
            OnLoadUIForm();
        }
        protected override void OnLeave(IFsm<IProcedureManager> procedureOwner , bool isShutdown)
        {
            base.OnLeave(procedureOwner , isShutdown);
        }

        private void OnLoadUIForm()
        {
            GameEntry.Procedure.StartCoroutine(LoadAssetCo());
        }
        private IEnumerator LoadAssetCo()
        {
            GameEntry.UI.DisableUIEvent();

            var loadFinished = false;
            // Each form is awaited before the next starts, so loads never overlap. The flag is
            // reset per form because every callback captures the same local.
            for (int i = 0;i<m_preloadTypes.Count ;i++)
            {
                loadFinished = false;
                UIExt.LoadUIForm(GameEntry.UI, m_preloadTypes[i], () => loadFinished = true);
                yield return new WaitForCondition(() => loadFinished);
                // Fires after the i-th form loads; with the 27 types listed, the third report
                // carries 27 and 3.
                GameEntry.Event.Fire(LoadingUIEventArgs.EventID, new LoadingUIEventArgs(m_preloadTypes.Count , i + 1));
            }

            OnPreloadFinished();
            GameEntry.UI.EnableUIEvent();
        }
        private void OnPreloadFinished()
        {
            // 通知资源加载完成
            GameEntry.Event.Fire(LoadFinishEventArgs.EventID, new LoadFinishEventArgs());
            // 切换场景
            string newAccount = PlayerPrefs.GetString("NEWACCOUNT");
            // The NEWACCOUNT key is set by the start procedure when login returns errno -1. A
            // non-empty value routes to the foreword, and the key is reset before switching.
            if (string.IsNullOrEmpty(newAccount))
            {
                ChangeState<ProcedureMain>(m_owner);
            }
            else
            {
                PlayerPrefs.SetString("NEWACCOUNT", null);
                ChangeState<ProcedureForeword>(m_owner);
            }
        }

    }
}
