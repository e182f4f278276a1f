/*
 * Failure result screen for a live session, with buttons bound once in OnInit. Done and card fire
 * LiveFailureEventArgs and close the form, and card also opens the card library before closing.
 * Every close clears the selected cards in CardData.
 */
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Common;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Language;

namespace DalveTec.UI
{
    public class UILiveFail : UGuiForm
    {
        /// <summary>
        /// Buttons are bound from the named children, and OnInit attaches one click handler to
        /// each.
        /// </summary>
        [UIChild("btn_card")] public Button m_cardBtn;
        [UIChild("btn_ability")] public Button m_abilityBtn;
        [UIChild("btn_diary")] public Button m_diaryBtn;
        [UIChild("btn_mall")] public Button m_mallBtn;
        [UIChild("btn_done")] public Button m_doneBtn;

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_cardBtn.onClick.AddListener(OnClickCardBtnCallBack);
            m_abilityBtn.onClick.AddListener(OnClickAbilityBtnBtnCallBack);
            m_diaryBtn.onClick.AddListener(OnClickDiaryBtnCallBack);
            m_mallBtn.onClick.AddListener(OnClickMallBtnCallBack);
            m_doneBtn.onClick.AddListener(OnClickDoneBtnCallBack);
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Clearing here rather than in a button handler means the card selection is reset
            // however the form is closed.
            CardData cardData = GameEntry.Data.GetData<CardData>();
            cardData.ClearSelectCards();
        }
        
        void OnClickDoneBtnCallBack()
        {
            //直播结算关闭
            GameEntry.Event.Fire(LiveFailureEventArgs.EventID, new LiveFailureEventArgs());
            // The failure event is fired before closing, so its handlers are queued while this
            // form is still open.
            Close();
        }
        void OnClickCardBtnCallBack()
        {
            //直播结算关闭
            GameEntry.Event.Fire(LiveFailureEventArgs.EventID, new LiveFailureEventArgs());
            //卡片库打开
            UIExt.OpenUIForm<UICardLibrary>(GameEntry.UI);
            // The library is requested first, so closing this form does not leave a gap with no
            // form open.
            Close();
        }
        void OnClickAbilityBtnBtnCallBack()
        {}
        void OnClickDiaryBtnCallBack()
        {}
        void OnClickMallBtnCallBack()
        {}
    }
}
