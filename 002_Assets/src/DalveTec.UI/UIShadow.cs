/*
 * Plays music track 6 on a loop while the form is open and closes the form when either a
 * CloseLiveEventArgs or a LiveFailureEventArgs event fires. The one-argument OnClose override
 * undoes both subscriptions and resumes the main music. The two-argument OnClose overload is only
 * the event handler that calls Close.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Sound;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.DataTable;
using DalveTec.Events;

namespace DalveTec.UI
{
    public class UIShadow : UGuiForm
    {
        [UIChild("img_black_shadow")] public Image m_mask;
     
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            GameEntry.Audio.PlayMusic(6, new PlaySoundParams() {Loop = true});
            GameEntry.Event.Subscribe(CloseLiveEventArgs.EventID, OnClose);
            GameEntry.Event.Subscribe(LiveFailureEventArgs.EventID, OnClose);
        }
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(CloseLiveEventArgs.EventID, OnClose);
            GameEntry.Event.Unsubscribe(LiveFailureEventArgs.EventID, OnClose);
            GameEntry.Audio.ResumeMainMusic();
        }

        /// <summary>
        /// Shared handler for both subscribed events, so either a back-out or a failure ends this
        /// form.
        /// </summary>
        private void OnClose(object sender, GameEventArgs e)
        {
            Close();
        }
    }
}
