/*
 * Drives login. Entering wipes cached player data and manager state, opens the start, tips and
 * reconnect forms, and plays the looping main music from common config record 1. It also listens
 * for login, sync, account-create and login-click events. A click sends an install report on first
 * run and then an auth request. A successful login reply sends a sync request, and a successful
 * sync moves on to preload. A login error of -1 instead marks the account as new and opens the
 * naming form; its create success restarts the same login path. Leaving removes all four
 * subscriptions.
 */
using GameFramework.Fsm;
using GameFramework.Procedure;
using UnityEngine;
using GarviRio;
using DalveTec.UI;
using Config;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.UI.Common.Public;
using DalveTec.Account;
using DalveTec.User;

namespace DalveTec.Procedures
{
    public class ProcedureStart : ProcedureBase
    {
        private IFsm<IProcedureManager> m_owner;
        public const string NEW_INSTALL_KEY = "NEW_INSTALL";
        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            m_owner = procedureOwner;
            // Runs before anything else, so data left from a previous session, such as after a
            // logout from the main procedure, is gone before the new login.
            CleanData();
            GameEntry.InputVfx.Init();
			GameNotice.OnInit();
            GameEntry.Event.Subscribe(CommonEventArgs<Login1Response>.EventId, OnLoginResult);
            GameEntry.Event.Subscribe(CommonEventArgs<SyncResponse>.EventId, OnUserSyncResponse);
            GameEntry.Event.Subscribe(CommonEventArgs<CreateResponse>.EventId, OnUserCreateResponse);
            GameEntry.Event.Subscribe(ClickLoginEventArgs.EventID, OnBeginLogin);

            UIExt.OpenUIForm<UIStart>(GameEntry.UI);
            UIExt.OpenUIForm<UITips>(GameEntry.UI, UIGroup.Popup, false);
            UIExt.OpenUIForm<UIReconnect>(GameEntry.UI, UIGroup.Popup, false);
            CommonConfig.Record cfg = CommonConfig.FindConfigByid(1);
            GameEntry.Audio.PlayMusic(cfg.bgm_main,new GameFramework.Sound.PlaySoundParams() { Loop = true }, true);

            if (Debug.isDebugBuild)
            {
                UIExt.OpenUIForm<UIGM>(GameEntry.UI, UIGroup.Popup, false);
            }
        }

        private void CleanData()
        {
            GameEntry.Data.ClearAllData();
            GameEntry.CustomData.ClearAllData();
            GameEntry.Social.Clean();
            GameEntry.Guide.Clean();
            GameEntry.Function.Clean();
            GameEntry.Buy.Clean();

            GameEntry.Data.GetData<CardData>().Clear();
            GameEntry.Data.GetData<GuideData>().Clear();
            GameEntry.Data.GetData<ItemData>().Clear();
            GameEntry.Data.GetData<RoleData>().Clear();
            GameEntry.Data.GetData<SocialData>().Clear();
        }

        protected override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            base.OnLeave(procedureOwner, isShutdown);
            GameEntry.Event.Unsubscribe(CommonEventArgs<Login1Response>.EventId, OnLoginResult);
            GameEntry.Event.Unsubscribe(CommonEventArgs<SyncResponse>.EventId, OnUserSyncResponse);
            GameEntry.Event.Unsubscribe(CommonEventArgs<CreateResponse>.EventId, OnUserCreateResponse);
            GameEntry.Event.Unsubscribe(ClickLoginEventArgs.EventID, OnBeginLogin);
        }

        private void OnLoginResult(object sender, GameFramework.Event.GameEventArgs e)
        {
            CommonEventArgs<Login1Response> eventArgs = e as CommonEventArgs<Login1Response>;
            // A missing error object or errno 0 both count as success. Only errno -1 leads to
            // account creation; any other code leaves the procedure waiting for another click.
            if (eventArgs.data.err == null || eventArgs.data.err.errno == 0)
            {
                GameEntry.Net.Send(new SyncRequest());
            }
            else if (eventArgs.data.err != null && eventArgs.data.err.errno == -1)
            {
                // The preload procedure reads this flag to route a new account through the
                // foreword.
                PlayerPrefs.SetString("NEWACCOUNT", "NewAccount");
                UIExt.OpenUIForm<UIName>(GameEntry.UI, UIGroup.Default, false, eventArgs.data.request);
            }
        }
        private void OnUserSyncResponse(object sender, GameFramework.Event.GameEventArgs e)
        {
            CommonEventArgs<SyncResponse> eventArgs = e as CommonEventArgs<SyncResponse>;
            // Only a zero errno advances; on any other value the procedure stays on the start
            // screen.
            if (eventArgs.errno == 0)
            {
                ChangeState<ProcedurePreload>(m_owner);
            }
        }

        private void OnUserCreateResponse(object sender, GameFramework.Event.GameEventArgs e)
        {
            CommonEventArgs<CreateResponse> eventArgs = e as CommonEventArgs<CreateResponse>;
            if (eventArgs.errno == 0)
            {             
                // Once the account is created, logs in again the same way a click would. Null
                // sender and args are passed since the handler reads neither.
                OnBeginLogin(null, null);
            }
        }

        private void OnBeginLogin(object sender, GameFramework.Event.GameEventArgs e)
        {
            SendInstallRequestIfIsNewUser();
            Auth1Request request = new Auth1Request();
            request.account = SZSDKInit.SDK_LOGIN_DATA.guid.ToString();
            GameEntry.Net.Send(request);
        }

        private void SendInstallRequestIfIsNewUser()
        {
            // Defaults to 1 when the key was never written, so a fresh install counts as new until
            // the flag is set to 0 below.
            int isNew = PlayerPrefs.GetInt(NEW_INSTALL_KEY, 1);
            Debug.Log(StringExt.RichColor($"是否为新安装:{isNew}","yellow"));
            bool isNewPlayer = isNew == 1;
            if (isNewPlayer)
            {
                var data = GameEntry.Data.GetData<UserData>();
                Debug.Log(StringExt.RichColor($"检测到新装用户,Send Install,guid:{data.Guid},device id:{AppsFlyerInit.Get_Device_ID()}","yellow"));
                GameEntry.Net.Send(new InstallRequest()
                {
                    guid = data.Guid,
                    deviceId = AppsFlyerInit.Get_Device_ID(),
                    platformType = PlatformType.App
                });
                // Set to 0 right after the send, so the install report goes out at most once per
                // install even if login is retried. CleanData does not touch this key.
                PlayerPrefs.SetInt(NEW_INSTALL_KEY, 0);
            }
           
        }
    }
}
