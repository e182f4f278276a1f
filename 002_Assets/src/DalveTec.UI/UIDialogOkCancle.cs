/*
 * Popup with a message and OK and cancel buttons, configured by a DialogData passed as userData to
 * OnOpen. Either button closes the form first, then invokes that button's callback, then drops the
 * data. Button labels fall back to the prefab's own texts, captured in OnInit, whenever DialogData
 * gives no label key.
 */
using System;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Language;

namespace DalveTec.UI
{
	public class UIDialogOkCancle : UGuiForm
    {
        [UIChild("img_whitebig")]
        private Image m_imgBg;
        [UIChild("btn_agree")]
        private Button m_btnOK;
        [UIChild("btn_cancle")]
        private Button m_btnCancle;

        [UIChild("txt_after")]
        private Text m_title;

        [UIChild("txt_agree")]
        private Text m_txtAgree;
        [UIChild("txt_cancle")]
        private Text m_txtCancel;

        /// <summary>
        /// Cleared after a button fires, so a second click before the next OnOpen invokes nothing.
        /// </summary>
        private DialogData m_data;
        
        private string m_defaultAgreeString;
        private string m_defaultCancleString;

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);

            m_imgBg.raycastTarget = true;

            m_btnOK.AddClickListener(() =>
            {
                Close();
                m_data?.onOK?.Invoke();
                m_data = null;
            });
            m_btnCancle.AddClickListener(() =>
            {
                Close();
                m_data?.onCancle?.Invoke();
                m_data = null;
            });

            // Captured in OnInit, before any OnOpen replaces the texts, so these hold the prefab
            // labels.
            m_defaultAgreeString = m_txtAgree.text;
            m_defaultCancleString = m_txtCancel.text;
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_data = userData as DialogData;
            // Opening without a DialogData logs and closes at once.
            if (m_data==null)
            {
                UnityEngine.Debug.Log("open UIDialogOkCancel failed");
                Close();
                return;
            }
            // The message was already localized by the DialogData constructor, while the label
            // keys are localized here.
            m_title.text = m_data.message;

            m_txtAgree.text = string.IsNullOrEmpty(m_data.okString) ? m_defaultAgreeString : LanguageManager.GetLanguage(m_data.okString);
            m_txtCancel.text = string.IsNullOrEmpty(m_data.cancleString) ? m_defaultCancleString : LanguageManager.GetLanguage(m_data.cancleString);
        }

        public class DialogData
        {
            public string message;
            public string okString = null;
            public string cancleString = null;
            public Action onOK;
            public Action onCancle;

            public DialogData(string messageId, params object[] param)
            {
                message = LanguageManager.GetLanguage(messageId, true, param);
            }

            /// <summary>
            /// The label keys are stored unlocalized and translated in OnOpen; param only formats
            /// the message.
            /// </summary>
            public DialogData(string message, string okString, string cancleString, params object[] param)
            {
                this.message = LanguageManager.GetLanguage(message, true, param);
                this.okString = okString;
                this.cancleString = cancleString;
            }
        }
    }
}
