/*
 * Shows the player's level, name and experience on the main form, and animates the experience
 * number toward a target that grows with each experience-gain event. OnOpen subscribes to three
 * events and sets both the shown value and the target to the stored experience. OnAddGrade raises
 * the target and restarts an effect on the number. OnUpdate eases the shown value toward the
 * target every frame, OnClose removes the same three subscriptions, and OnPause stops any running
 * effect.
 */
using System;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.UI.Common.Public;

namespace DalveTec.UI
{
    public class UIMain1 : UGuiForm
    {
        [UIChild("txt_lv_number")] private Text m_txtExpNumber;

        [UIChild("txt_player_name")] private Text m_txtPlayerName;

        [UIChild("txt_lv")] private Text m_txtLv;

        private float m_expNum;
        private float m_destNum;
        private float m_scoreVelocity;
        private UserData m_userData;
        private Canvas m_canvasForm;
        private Canvas m_canvas;
        private Color m_black;
        private UIVfxPlayer m_vfx;
        
        protected internal override void OnInit(object userData) {
            base.OnInit(userData);
            m_canvasForm = GetComponent<Canvas>();
            // A nested Canvas with override sorting lets the experience text draw two sorting
            // orders above the form's own canvas, whatever its order among its siblings.
            m_canvas = m_txtExpNumber.gameObject.AddComponent<Canvas>();
            m_canvas.overrideSorting = true;
            m_canvas.sortingOrder = m_canvasForm.sortingOrder+2;
            // Dark grey for the number at rest; OnUpdate switches it to white while the value is
            // still counting.
            m_black = new Color(54f/255f, 54f/255f, 54f/255f, 1);
            m_txtLv.alignment = TextAnchor.MiddleCenter;
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            GameEntry.Event.Subscribe(PlayerAddExpAnimationEvents.EventID, OnAddGrade);
            GameEntry.Event.Subscribe(PlayerLevelUpEventArgs.EventID, OnPlayerLevelUp);
            GameEntry.Event.Subscribe(BackToHomeEventArgs.EventId, OnBackToHome);
            
            m_userData = GameEntry.Data.GetData<UserData>();
            OnRefreshPlayerInfo();

            // Setting both values to the stored experience means the form opens showing the number
            // with no count-up.
            m_destNum = m_userData.currExp;
            m_expNum = m_userData.currExp;
            m_txtExpNumber.text = m_expNum + string.Empty;
            m_txtExpNumber.color = m_black;

        }

        protected internal override void OnPause()
        {
            base.OnPause();
            if (m_vfx!=null)
            {
                m_vfx.StopHard();
                m_vfx = null;
            }
        }

        private void OnAddGrade(object sender, GameFramework.Event.GameEventArgs e)
        {
            var evt = e as PlayerAddExpAnimationEvents;
            if (evt == null)
            {
                return;
            }
            m_destNum += evt.AddGride;
            // The order is reapplied from the form's current sorting order before each effect, so
            // the text stays above the form even if the form's order changed after OnInit.
            m_canvas.sortingOrder = m_canvasForm.sortingOrder + 2;
            // Only one effect is kept: any earlier one is stopped hard before effect 33 starts on
            // the number.
            if (m_vfx!=null)
            {
                m_vfx.StopHard();
                m_vfx = null;
            }
            m_vfx = GameEntry.UI.GetUIForm<UIMain1>().PlayVfx(33, m_txtExpNumber.transform);
            GameNotice.Instance.NoticeDone();
        }
        
        private void OnRefreshPlayerInfo()
        {
            m_txtLv.text = m_userData.level + string.Empty;
            m_txtPlayerName.text = m_userData.name;
        }

        private void OnPlayerLevelUp(object sender, GameFramework.Event.GameEventArgs e)
        {
            OnRefreshPlayerInfo();
        }

        private void OnBackToHome(object sender, GameFramework.Event.GameEventArgs e)
        {
            
        }
        
        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            // SmoothDamp with a 0.2-second smooth time eases toward the target and keeps the speed
            // in m_scoreVelocity between frames. For example, going from 100 to 150, the text
            // climbs in white and turns grey once it rounds to 150.
            m_expNum = Mathf.SmoothDamp(m_expNum, m_destNum, ref m_scoreVelocity, 0.2f);

            m_txtExpNumber.text = Mathf.RoundToInt(m_expNum).ToString();
            m_txtExpNumber.color = Mathf.RoundToInt(m_expNum) == Mathf.RoundToInt(m_destNum) ? m_black : Color.white;

        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(BackToHomeEventArgs.EventId, OnBackToHome);
            GameEntry.Event.Unsubscribe(PlayerLevelUpEventArgs.EventID, OnPlayerLevelUp);
            GameEntry.Event.Unsubscribe(PlayerAddExpAnimationEvents.EventID, OnAddGrade);
        }

        protected internal override void OnDestroy()
        {
            base.OnDestroy();
            m_expNum = 0f;
        }
    }
}
