/*
 * Builds the main screen's button bar, which opens the level, card, app, sign-in and task forms
 * and shows a timed stamina-claim button. OnOpen subscribes to UI, unlock, dialog, task, sign-in
 * and stamina-response events, builds today's stamina windows from config record 1, and starts a
 * repeating CheckVitTime schedule. OnClose undoes each of these. CheckVitTime sets m_receiveVit to
 * a window that is open and not yet claimed, and clicking the stamina button sends a claim for
 * that window's Id. The response looks the window up again in m_vits by that Id. The nested
 * FuncButton shows a button only when the form allows it and its bound function is unlocked.
 */
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Event;
using Config;
using TGame;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.CustomData;
using DalveTec.Data;
using DalveTec.Schedule;
using DalveTec.Task;

namespace DalveTec.UI
{
    public class UIMainButton1 : UGuiForm
    {
        /// <summary>
        /// Shown while no level form is open. The level-form and home events below toggle it, and
        /// clicking it opens UILevel1.
        /// </summary>
        [UIChild("btn_city")] private Button m_btnLevel;
        [UIChild("btn_home", false)] private Button m_btnHome;
        [UIChild("btn_iphone", typeof(FuncButton))] private FuncButton m_btnApp;
        [UIChild("btn_card", typeof(FuncButton))] private FuncButton m_btnCard;
        [UIChild("btn_ability")] private Button m_btnAbility;

        [UIChild("btn_sign", typeof(FuncButton))]
        private FuncButton m_btnSign;

        [UIChild("btn_task", typeof(FuncButton))]
        private FuncButton m_btnTask;

        [UIChild("btn_hp")] private Button m_btnHp;

        /// <summary>
        /// Today's stamina windows, rebuilt on each open. Each window's Id equals its index here,
        /// which OnReceiveVitResponse relies on.
        /// </summary>
        private List<ReceiveVit> m_vits = new List<ReceiveVit>();

        private Scheduler m_timer;

        private CommonConfig.Record Record;
        private UserData m_userData;
        /// <summary>
        /// Effect playing on the stamina button. It stays null while none plays, so CheckVitTime
        /// starts at most one.
        /// </summary>
        private UIVfxPlayer m_hpVfx;
        /// <summary>
        /// Window the stamina button will claim. It is cleared once a claim is sent and on close.
        /// </summary>
        private ReceiveVit m_receiveVit;

        private TaskData m_taskData;


        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Home, card and ability start hidden. Card is re-evaluated through BindUnlock further
            // down.
            m_btnHome.SetActive(false);
            m_btnCard.SetActive(false);
            m_btnAbility.SetActive(false);
            m_btnLevel.AddClickListener(() =>
            {
                UIExt.OpenUIForm<UILevel1>(GameEntry.UI, DalveTec.UI.UIGroup.Default, true);
                // Fired after opening UILevel1. OnBackToLevel then hides this button.
                GameEntry.Event.Fire(DalveTec.Events.BackToLevelEventArgs.EventId,
                    new DalveTec.Events.BackToLevelEventArgs());
                GameEntry.Event.Fire(DalveTec.Events.LevelClickEventArgs.EventID,
                    new DalveTec.Events.LevelClickEventArgs());
            });
            m_btnHome.AddClickListener(() =>
            {
                GameEntry.Event.Fire(DalveTec.Events.BackToHomeEventArgs.EventId,
                    new DalveTec.Events.BackToHomeEventArgs());
                GameEntry.Event.Fire(DalveTec.Events.LevelClickEventArgs.EventID,
                    new DalveTec.Events.LevelClickEventArgs());
            });

            m_btnCard.m_btnButton.AddClickListener(() =>
            {
                UIExt.OpenUIForm<UICardLibrary>(GameEntry.UI);
                GameEntry.Event.Fire(DalveTec.Events.LevelClickEventArgs.EventID,
                    new DalveTec.Events.LevelClickEventArgs());
            });
            m_btnApp.m_btnButton.AddClickListener(() =>
            {
                // Opening the app form clears the red dot that OnObtainNewDialogCallBack sets.
                m_btnApp.m_imgRed.SetActive(false);
                UIExt.OpenUIForm<UIApp>(GameEntry.UI);
                GameEntry.Event.Fire(DalveTec.Events.LevelClickEventArgs.EventID,
                    new DalveTec.Events.LevelClickEventArgs());
            });
            m_btnSign.m_btnButton.onClick.AddListener(() =>
            {
                UIExt.OpenUIForm<UISign>(GameEntry.UI, UIGroup.Default, false);
            });
            m_btnTask.m_btnButton.onClick.AddListener(() =>
            {
                UIExt.OpenUIForm<UITask>(GameEntry.UI, UIGroup.Default, false);
            });
            m_btnHp.onClick.AddListener(() =>
            {
                // Stops the attention effect even when there is nothing to claim.
                if (m_hpVfx != null)
                {
                    m_hpVfx.StopHard();
                    m_hpVfx = null;
                    
                }

                if (m_receiveVit == null)
                {
                    return;
                }

                Debug.Log("发送领体力协议");
                GameEntry.Net.Send<ReceiveVitRequest>(new ReceiveVitRequest()
                {
                    id = m_receiveVit.Id
                });

                // Hides the button straight away so the same window cannot be claimed twice. A
                // later CheckVitTime pass shows it again only if a window is still open and
                // unclaimed.
                m_btnHp.SetActive(false);

                m_receiveVit = null;
            });

            // Each FuncButton is shown only when its function is unlocked. OnUnlockFunction
            // re-checks these after an unlock.
            m_btnApp.BindUnlock(FunctionUnlockConfig_Type.app);
            m_btnCard.BindUnlock(FunctionUnlockConfig_Type.card);
            m_btnTask.BindUnlock(FunctionUnlockConfig_Type.open_daily_task);
            m_btnSign.BindUnlock(FunctionUnlockConfig_Type.open_sign_in);
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Every subscription here has a matching Unsubscribe in OnClose. Add or remove them in
            // pairs, or handlers keep firing after the form closes.
            GameEntry.Event.Subscribe(UGuiForm.OpenUIFormEventArgs.EventId, OnUIOpened);
            GameEntry.Event.Subscribe(UGuiForm.CloseUIFormEventArgs.EventId, OnUIClosed);
            GameEntry.Event.Subscribe(DalveTec.Events.UnlockFunctionEvenArgs.EventId, OnUnlockFunction);
            GameEntry.Event.Subscribe(DalveTec.Events.BackToHomeEventArgs.EventId, OnBackToHome);
            GameEntry.Event.Subscribe(DalveTec.Events.BackToLevelEventArgs.EventId, OnBackToLevel);
            GameEntry.Event.Subscribe(DalveTec.Events.ObtainPhoneDialogEventArgs.EventID,
                OnObtainNewDialogCallBack);
            GameEntry.Event.Subscribe(DalveTec.Events.ObtainMessageDialogEventArgs.EventID,
                OnObtainNewDialogCallBack);
            GameEntry.Event.Subscribe(DalveTec.Events.ObtainNewfeedDialogEventArgs.EventID,
                OnObtainNewDialogCallBack);
            GameEntry.Event.Subscribe(CommonEventArgs<ReceiveVitResponse>.EventId, OnReceiveVitResponse);
            GameEntry.Event.Subscribe(DalveTec.Events.UpdataTaskStateEventArgs.EventID,
                OnUpdataTaskStateCallback);
            GameEntry.Event.Subscribe(CommonEventArgs<Task.InitiatingSingInTaskResponse>.EventId, OnRefreshSignState);

            m_taskData = GameEntry.Data.GetData<TaskData>();
            m_userData = GameEntry.Data.GetData<UserData>();
            // The stamina windows come from common config record 1.
            Record = CommonConfig.FindConfigByid(1);
            // Needs m_userData and Record, so it must run after the two lines above. The windows
            // use the server's date at the moment of opening.
            SetTimeData();
            m_btnTask.ShowSign(m_taskData.IsReceiveTaskReward());
            m_btnSign.ShowSign(m_userData.m_signState > 0);

            // OnClose stops the schedule and sets this to null, so each open starts exactly one
            // new schedule. CheckVitTime is given 5 as the interval argument.
            if (m_timer == null)
            {
                m_timer = GameEntry.Schedule.StartNew(5, CheckVitTime);
            }
        }

        protected internal override void OnRefocus(object userData)
        {
            base.OnRefocus(userData);

            Debug.Log("重新");
            // Refocusing this form would otherwise bring it above an open help form, so the help
            // form is refocused after it.
            if (UIExt.IsUIOpened<UIHelp>(GameEntry.UI))
            {
                UIExt.RefocusUIForm<UIHelp>(GameEntry.UI);
            }

            //刷新领取信息
            GameEntry.Net.Send(new QueryDailyTaskStatusRequest());
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(UGuiForm.OpenUIFormEventArgs.EventId, OnUIOpened);
            GameEntry.Event.Unsubscribe(UGuiForm.CloseUIFormEventArgs.EventId, OnUIClosed);
            GameEntry.Event.Unsubscribe(DalveTec.Events.UnlockFunctionEvenArgs.EventId, OnUnlockFunction);
            GameEntry.Event.Unsubscribe(DalveTec.Events.BackToHomeEventArgs.EventId, OnBackToHome);
            GameEntry.Event.Unsubscribe(DalveTec.Events.BackToLevelEventArgs.EventId, OnBackToLevel);
            GameEntry.Event.Unsubscribe(DalveTec.Events.ObtainPhoneDialogEventArgs.EventID,
                OnObtainNewDialogCallBack);
            GameEntry.Event.Unsubscribe(DalveTec.Events.ObtainMessageDialogEventArgs.EventID,
                OnObtainNewDialogCallBack);
            GameEntry.Event.Unsubscribe(DalveTec.Events.ObtainNewfeedDialogEventArgs.EventID,
                OnObtainNewDialogCallBack);
            GameEntry.Event.Unsubscribe(CommonEventArgs<ReceiveVitResponse>.EventId, OnReceiveVitResponse);
            GameEntry.Event.Unsubscribe(DalveTec.Events.UpdataTaskStateEventArgs.EventID,
                OnUpdataTaskStateCallback);
            GameEntry.Event.Unsubscribe(CommonEventArgs<Task.InitiatingSingInTaskResponse>.EventId,
                OnRefreshSignState);
            // Stops the stamina schedule and the effect, and drops the pending window, so a reopen
            // starts from a clean state.
            if (m_timer != null)
            {
                GameEntry.Schedule.Stop(m_timer);
            }

            m_timer = null;
            if (m_hpVfx != null)
            {
                m_hpVfx.StopHard();
                m_hpVfx = null;
            }

            m_receiveVit = null;
        }

        protected internal override void OnOpened(object userData)
        {
            base.OnOpened(userData);
            // If the home form is already open, the level button is shown, because OnUIOpened
            // missed that form opening.
            if (UIExt.IsUIOpened<UIHome>(GameEntry.UI))
            {
                m_btnLevel.SetActive(true);
            }
        }

        private void OnUpdataTaskStateCallback(object sender, GameFramework.Event.GameEventArgs e)
        {
            // Skips the refresh while this form's object is inactive.
            if (isActiveAndEnabled)
            {
                m_btnTask.ShowSign(m_taskData.IsReceiveTaskReward());
            }
        }

        private void OnRefreshSignState(object sender, GameFramework.Event.GameEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // Reads the user data fresh instead of using the cached m_userData. Any sign state
            // above 0 shows the red dot.
            UserData userData = GameEntry.Data.GetData<UserData>();
            m_btnSign.ShowSign(userData.m_signState > 0);
        }

        private void OnReceiveVitResponse(object sender, GameFramework.Event.GameEventArgs e)
        {
            CommonEventArgs<ReceiveVitResponse> ev = e as CommonEventArgs<ReceiveVitResponse>;

            // The request's id is a window's index in m_vits. For example, a claim for id 1 opens
            // the stamina form with the second window.
            UIExt.OpenUIForm<UIGetHP>(GameEntry.UI, DalveTec.UI.UIGroup.Default, false, m_vits[ev.data.request.id]);
        }

        private void SetTimeData()
        {
            m_vits.Clear();
            // For each configured entry, builds a window from its start and end hours on the
            // server's current UTC date, then converts it with the machine's time zone. For
            // example, start 12 and end 14 give 12:00 and 14:00 before conversion. Hours must be
            // between 0 and 23, or the DateTime constructor throws.
            for (int i = 0; i < Record.regular_vit.Count; i++)
            {
                DateTime st = new DateTime(m_userData.UtcServerTime.Year, m_userData.UtcServerTime.Month,
                    m_userData.UtcServerTime.Day, Record.regular_vit[i].start, 0, 0);
                DateTime Start1 = TimeZone.CurrentTimeZone.ToLocalTime(st);
                DateTime et = new DateTime(m_userData.UtcServerTime.Year, m_userData.UtcServerTime.Month,
                    m_userData.UtcServerTime.Day, Record.regular_vit[i].end, 0, 0);
                DateTime end1 = TimeZone.CurrentTimeZone.ToLocalTime(et);
                m_vits.Add(new ReceiveVit(i, Record.regular_vit[i].vit, Start1, end1, Record.regular_vit[i].icon));
            }
        }

        /// <summary>
        /// Runs on each schedule tick and does nothing while the form is inactive. It picks the
        /// first window, in config order, that contains the current server time and is not recorded
        /// as received. It shows the stamina button only when such a window exists.
        /// </summary>
        private void CheckVitTime(bool isFist)
        {
            if (isActiveAndEnabled)
            {
                bool hasVit = false;
                for (int i = 0; i < m_vits.Count; i++)
                {
                    if (m_vits[i].IsTimeRange(m_userData.CurrentZoneServerTime) &&
                        !m_taskData.CheckVitReceiveById(m_vits[i].Id))
                    {
                        hasVit = true;
                        m_receiveVit = m_vits[i];
                        break;
                    }
                }

                m_btnHp.SetActive(hasVit);
                if (hasVit && m_hpVfx == null)
                {
                    UIMainButton1 mainButton1 = UIExt.GetUIForm<UIMainButton1>(GameEntry.UI);
                    // Starts the effect only when none is already playing. The click handler and
                    // OnClose stop it and set it back to null.
                    m_hpVfx = mainButton1.PlayVfx(40, m_btnHp.transform);
                }
            }
        }

        void OnBackToLevel(object sender, GameEventArgs e)
        {
            m_btnLevel.SetActive(false);
        }

        void OnBackToHome(object sender, GameEventArgs e)
        {
            m_btnLevel.SetActive(true);
        }

        /// <summary>
        /// One handler serves the phone, message and newsfeed dialog events.
        /// </summary>
        private void OnObtainNewDialogCallBack(object sender, GameEventArgs e)
        {
            // 如果app功能没解锁，就不显示红点。
            FunctionData functionData = GameEntry.CustomData.GetCustomData<FunctionData>();
            if (functionData.IsUnlock(FunctionUnlockConfig_Type.app))
            {
                m_btnApp.m_imgRed.SetActive(true);
            }
        }

        void OnUIOpened(object sender, GameEventArgs e)
        {
            UGuiForm.OpenUIFormEventArgs ne = e as UGuiForm.OpenUIFormEventArgs;
            // While a level form is open, the level button is hidden and the app and card buttons
            // may show, depending on whether they are unlocked.
            if (ne.UIForm is UILevel1)
            {
                m_btnLevel.SetActive(false);
                m_btnApp.SetAllowVisible(true);
                m_btnCard.SetAllowVisible(true);
            }

            if (ne.UIForm is UIHome)
            {
                m_btnLevel.SetActive(true);
            }
        }

        void OnUIClosed(object sender, GameEventArgs e)
        {
            UGuiForm.CloseUIFormEventArgs ne = e as UGuiForm.CloseUIFormEventArgs;
            if (ne.UIForm is UILevel1)
            {
                m_btnLevel.SetActive(true);
            }

            // When a plot or reward form closes, all four function buttons may show again. Each
            // still shows only if its function is unlocked.
            if (ne.UIForm is UIPlot || ne.UIForm is UIReward)
            {
                m_btnApp.SetAllowVisible(true);
                m_btnCard.SetAllowVisible(true);
                m_btnTask.SetAllowVisible(true);
                m_btnSign.SetAllowVisible(true);
            }
        }

        private void OnUnlockFunction(object sender, GameEventArgs e)
        {
            // All four buttons are re-checked whatever function was unlocked. Only a sign-in
            // unlock also opens the sign-in form.
            DalveTec.Events.UnlockFunctionEvenArgs ev = e as DalveTec.Events.UnlockFunctionEvenArgs;
            m_btnApp.UpdateVisibility();
            m_btnCard.UpdateVisibility();
            m_btnTask.UpdateVisibility();
            m_btnSign.UpdateVisibility();

            if (ev != null && ev.FunctionType == FunctionUnlockConfig_Type.open_sign_in)
            {
                UIExt.OpenUIForm<UISign>(GameEntry.UI, UIGroup.Default, false);
            }
        }
        
        /// <summary>
        /// A function button whose child 0 is the clickable button and whose nested child is the
        /// red-dot image. It is visible only while it is allowed and its function is unlocked.
        /// </summary>
        private class FuncButton : MonoBehaviour
        {
            [UIChild(0)] public Button m_btnButton;

            [UIChild("*", 2)] public Image m_imgRed;
            private FunctionUnlockConfig_Type m_unlockType;
            private bool m_allowVisible;

            private void Awake()
            {
                this.BindUIChildren();
                // Every red dot starts hidden until ShowSign or a dialog event turns it on.
                m_imgRed.SetActive(false);
            }

            internal void BindUnlock(FunctionUnlockConfig_Type unlockType)
            {
                m_unlockType = unlockType;
                // Binding resets permission to true, so the unlock state alone decides visibility
                // until SetAllowVisible is called.
                m_allowVisible = true;
                UpdateVisibility();
            }

            internal void SetAllowVisible(bool allowVisible)
            {
                m_allowVisible = allowVisible;
                UpdateVisibility();
            }

            public void UpdateVisibility()
            {
                // Looks up the unlock state on every call, so a change to FunctionData shows up
                // only when this method runs again.
                m_btnButton.SetActive(m_allowVisible
                                      && GameEntry.CustomData.GetCustomData<FunctionData>().IsUnlock(m_unlockType));
            }

            public void ShowSign(bool isShow)
            {
                m_imgRed.SetActive(isShow);
            }
        }
    }

    /// <summary>
    /// A stamina claim window, from the stamina amount and icon to its start and end times. Its
    /// properties are fixed once constructed.
    /// </summary>
    public class ReceiveVit
    {
        public ReceiveVit(int id, int vit, DateTime startTime, DateTime endTime, int icon)
        {
            this.Id = id;
            this.Vit = vit;
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.Icon = icon;
        }

        public int Id { get; private set; }

        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        public int Vit { get; private set; }

        public int Icon { get; private set; }

        public bool IsTimeRange(DateTime curTime)
        {
            // Both ends are inclusive, so a time exactly equal to EndTime still counts as inside
            // the window.
            if (curTime >= StartTime && curTime <= EndTime)
            {
                return true;
            }

            return false;
        }
    }
    
}
