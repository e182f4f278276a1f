/*
 * Base for phone-call speech bubbles that type out localized text with a DOTween text tween and
 * report back to the owning UIAppPhone. Init must run before Show, because ShowDialog uses the
 * stored phone. Show stores the word, activates the object and lets the subclass call ShowDialog
 * from OnShow. When typing ends, the phone is told the next step is allowed.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Data;
using DalveTec.Language;
using GarviRio;

namespace DalveTec.UI
{
    public abstract class Dialogue : MonoBehaviour
    {
        public const float SHOW_TEXT_DURATION_PER_CHAR = 0.03f;
        public const float NEXT_STEP_ARROW_FLASH_DURATION = 0.5f;

        private UIAppPhone m_uiAppPhone;
        public string m_word;

        private Tweener m_tweener;

        protected Dialogue()
        {
        }

        public void Init(UIAppPhone uiAppPhone)
        {
            m_uiAppPhone = uiAppPhone;
            this.BindUIChildren();

            OnInit();
        }

        protected virtual void OnInit()
        {
        }

        public void Show(string word)
        {
            m_word = word;

            this.SetActive(true);

            OnShow();
        }

        public bool IsFinished => m_tweener == null;

        protected void ShowDialog(Text text, string dialog)
        {
            text.text = string.Empty;
            dialog = LanguageManager.GetLanguage(dialog, true).Replace("{name}", GameEntry.Data.GetData<UserData>().name);

            // Duration is 0.03 s per character with a one-second floor: 20 characters give 1 s,
            // 100 give 3 s.
            m_tweener = text.DOText(dialog, Mathf.Max(1, dialog.Length * SHOW_TEXT_DURATION_PER_CHAR)).SetEase(Ease.Linear);
            m_tweener.onComplete = () =>
                {
                    m_uiAppPhone.OnEnableNextStep();
                    OnShowDialogFinish();
                    m_tweener = null;
                };
            m_uiAppPhone.m_lastDialog = this;
        }

        protected virtual void OnShow()
        {
        }

        /// <summary>
        /// Passing true fires onComplete, which enables the next step; false only stops the typing.
        /// </summary>
        public void CompleteDialog(bool iseExecute = true)
        {
            m_tweener?.Complete(iseExecute);
            m_tweener = null;
        }

        protected virtual void OnShowDialogFinish()
        {
        }

        protected virtual void OnTaskFinish()
        {
            this.SetActive(false);
        }
    }
}
