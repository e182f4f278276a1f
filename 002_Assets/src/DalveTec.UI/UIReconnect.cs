/*
 * Shows a spinning busy overlay while a web request is running and reacts to how the request ends.
 * OnOpen subscribes to the web request start, success and failure events, and OnClose
 * unsubscribes. A start schedules OnShowConnecting through m_timeOutScheduler, which is the state
 * these handlers share. A success hides the overlay and cancels that scheduler. A failure opens an
 * OK/Cancel dialog whose two buttons both hide the overlay and fire a logout event.
 */
using DG.Tweening;
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using DalveTec.Events;
using DalveTec.Schedule;

namespace DalveTec.UI
{
    public class UIReconnect : UGuiForm
    {
        [UIChild("img_circular")]
        private Image m_imgCircular;
        [UIChild("img_black")]
        private Image m_imgMask;
        [UIChild("group1", false)]
        private Transform m_group;

        private Scheduler m_timeOutScheduler;

        public UIReconnect()
        {
        }


        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The rotation loops forever at a linear pace of one full turn every 3 seconds. It is
            // started once in OnInit, so opening the form again does not stack more tweens.
            m_imgCircular.transform.DOLocalRotate(new Vector3(0, 0, -360), 3f, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);
            m_imgMask.raycastTarget = true;
        }


        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            GameEntry.Event.Subscribe(WebRequestStartEventArgs.EventId, OnRequestStart);
            GameEntry.Event.Subscribe(WebRequestSuccessEventArgs.EventId, OnRequestSuccess);
            GameEntry.Event.Subscribe(WebRequestFailureEventArgs.EventId, OnRequestFailure);
        }


        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(WebRequestStartEventArgs.EventId, OnRequestStart);
            GameEntry.Event.Unsubscribe(WebRequestSuccessEventArgs.EventId, OnRequestSuccess);
            GameEntry.Event.Unsubscribe(WebRequestFailureEventArgs.EventId, OnRequestFailure);
            // Hiding on close keeps a pending scheduler from showing the overlay after the form
            // has closed.
            HideReconnecting();
        }

        private void OnRequestStart(object sender, GameEventArgs e)
        {
            WebRequestStartEventArgs args = e as WebRequestStartEventArgs;
            Debug.Log("网络请求开始:" + args.WebRequestUri);
            // The previous scheduler is stopped first, so back-to-back requests leave only one
            // pending OnShowConnecting. A request that succeeds before the callback fires never
            // shows the overlay.
            GameEntry.Schedule.Stop(m_timeOutScheduler);
            m_timeOutScheduler = GameEntry.Schedule.StartNew(0.5f, 1, 0, OnShowConnecting);
        }

        private void OnRequestSuccess(object sender, GameEventArgs e)
        {
            WebRequestSuccessEventArgs args = e as WebRequestSuccessEventArgs;
            Debug.Log("网络请求成功:" + args.WebRequestUri);
            HideReconnecting();
        }

        private void OnRequestFailure(object sender, GameEventArgs e)
        {
            WebRequestFailureEventArgs args = e as WebRequestFailureEventArgs;
            Debug.Log("网络请求失败:" + args.WebRequestUri);
            // The overlay is not hidden here. It stays up until the player picks one of the
            // dialog's two buttons.
            GameEntry.UI.OpenUIForm<UIDialogOkCancle>(UIGroup.Popup, false, new UIDialogOkCancle.DialogData("Error_Info", "Return_Login", "Continue_Connect", args.ErrorMessage)
            {
                onOK = OnReturnLogin,
                onCancle = OnReconnect
            });
        }


        public void ShowReconnecting()
        {
            this.m_group.SetActive(true);
        }

        public void HideReconnecting()
        {
            this.m_group.SetActive(false);
            GameEntry.Schedule.Stop(m_timeOutScheduler);
            // The stopped handle is cleared so the field does not keep a finished scheduler.
            this.m_timeOutScheduler = default;
        }

        private void OnShowConnecting(bool isFirst)
        {
            ShowReconnecting();
        }


        private void OnReturnLogin()
        {
            Debug.Log("重登");
            HideReconnecting();
            GameEntry.Event.Fire(LogoutEventArgs.EventID, new LogoutEventArgs());
        }


        private void OnReconnect()
        {
            Debug.Log("重连");
            HideReconnecting();
            // Like OnReturnLogin, this hides the overlay and fires a logout event.
            GameEntry.Event.Fire(LogoutEventArgs.EventID, new LogoutEventArgs());
        }

    }
}
