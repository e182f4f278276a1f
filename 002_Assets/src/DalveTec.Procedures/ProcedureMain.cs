/*
 * Hosts the main game screen once user data is synced. Entering subscribes to logout and time-sync
 * events and initializes the function, social, buy and guide managers. It then opens the home
 * forms in the default group and the popup forms in the popup group. Leaving unsubscribes and
 * closes every loaded and loading form, so the next procedure starts with no UI left over. A
 * logout event returns to the start procedure, where login runs again.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Procedure;
using GameFramework.Resource;
using UnityEngine;
using GarviRio;
using DalveTec.Events;
using DalveTec.UI;
using DalveTec.UI.Common.Public;
using UIMain = DalveTec.UI.UIMain1;
using UIMainButton = DalveTec.UI.UIMainButton1;
using DalveTec.Language;
using DalveTec.Data;

namespace DalveTec.Procedures
{
    public class ProcedureMain : ProcedureBase
    {
        private IFsm<IProcedureManager> m_owner;
        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            m_owner = procedureOwner;
            GameEntry.Event.Subscribe(LogoutEventArgs.EventID, OnLogout);
            GameEntry.Event.Subscribe(BeginSyncTimeEventArgs.EventID, OnBeginSyncTime);

            UIExt.OpenUIForm<UIHelp>(GameEntry.UI, UIGroup.Default, false);

            GameEntry.Function.Init();
            GameEntry.Social.Init();
            GameEntry.Buy.Init();
            GameEntry.Guide.Init();
            UIExt.OpenUIForm<UIDiamond>(GameEntry.UI, UIGroup.Default, false);
            UIExt.OpenUIForm<UIHome>(GameEntry.UI);
            UIExt.OpenUIForm<UIMain>(GameEntry.UI, UIGroup.Default, false);
            UIExt.OpenUIForm<UIMainButton>(GameEntry.UI, UIGroup.Default, false);

            UIExt.OpenUIForm<UIUnlock>(GameEntry.UI, UIGroup.Popup, false);
            UIExt.OpenUIForm<UIlotteryCard>(GameEntry.UI, UIGroup.Popup, false);
            UIExt.OpenUIForm<UIIntimacyTips>(GameEntry.UI, UIGroup.Popup, false);
            UIExt.OpenUIForm<UIIntimacyUp>(GameEntry.UI, UIGroup.Popup, false);
            UIExt.OpenUIForm<UISubscribers>(GameEntry.UI, UIGroup.Popup, false);
            UIExt.OpenUIForm<UIStar>(GameEntry.UI, UIGroup.Popup, false);
			
			// Reads the synced user data. If any card props are still held on entry, the lottery
			// form is opened and a tip text from the language table is posted.
			Data.UserData meminfo = GameEntry.Data.GetData<Data.UserData>();
            if (meminfo.m_cardPropCount > 0)
            {
                UIExt.OpenUIForm<UIlottery>(GameEntry.UI, UIGroup.Default, false, true);
                GameNotice.Instance.AddNotice(GameNotice.NoticeType.PublicTip, LanguageManager.GetLanguage("back_menory"));
            }
        }

        protected override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            base.OnLeave(procedureOwner, isShutdown);
            GameEntry.Event.Unsubscribe(LogoutEventArgs.EventID, OnLogout);
            GameEntry.Event.Unsubscribe(BeginSyncTimeEventArgs.EventID, OnBeginSyncTime);
            // Closes forms still loading as well as those already shown, so forms still in flight
            // are closed too.
            GameEntry.UI.CloseAllLoadedUIForms();
            GameEntry.UI.CloseAllLoadingUIForms();
        }

        private void OnBeginSyncTime(object sender , GameEventArgs e)
        {
            // Answers the time-sync event with a server time request. The reply is handled by the
            // syncServerTime handler, which updates the user data clock.
            GameEntry.Net.Send(new User.SyncServerTimeRequest());
        }

        private void OnLogout(object sender, GameEventArgs e)
        {
            ChangeState<ProcedureStart>(m_owner);
        }
    }
}
