/*
 * Shows a level-up panel with the attribute gains between the previous level and the new one, then
 * fades it out. OnOpen fades the panel in, reads the new level from the open parameter, starts a
 * three-second timer and fills the texts. The timer or a click on the black background runs
 * FadeClose, which fades out over one second and then closes the form. OnClose stops the timer if
 * it is still running.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameFramework.UI;
using UnityEngine;
using GarviRio;
using UnityEngine.UI;
using DalveTec.Common;
using Config;
using DalveTec.Language;

namespace DalveTec.UI
{
    public class UIUpTips : UGuiForm
    {
        [UIChild("group1")]
        public CanvasGroup group;
        [UIChild("txt_skill_up")]
        public Text skillUpNumber;
        [UIChild("txt_charm_up")]
        public Text charmUpNumber;
        [UIChild("txt_humor_up")]
        public Text humorUpNumber;
        [UIChild("txt_creative_up")]
        public Text creativeUpNumber;
        [UIChild("txt_hp")]
        public Text hpUpNumber;
        [UIChild("txt_hpadd")]
        public Text hpLimitUpNumber;
        [UIChild("txt_le1")]
        public Text levelOldNumber;
        [UIChild("txt_le2")]
        public Text levelUpNumber;
        [UIChild("img_black")]
        public Image closeBlackBg;

        /// <summary>
        /// Handle of the auto-close timer; the click handler acts only while it is set, and stops
        /// the timer so the timer doesn't start FadeClose as well.
        /// </summary>
        private Coroutine m_waitCloseCoro;

        private int curLevel;
        private int windowViewTime = 3;
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            closeBlackBg.AddClickListener(() =>
            {
                if (m_waitCloseCoro != null)
                {
                    StopCoroutine(m_waitCloseCoro);
                    m_waitCloseCoro = null;
                    FadeClose();
                }
            });
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            closeBlackBg.enabled = true;
            group.DOFade(1, 0.2f);
            // The open parameter must be a boxed int; anything else throws here.
            curLevel =(int)userData;
            m_waitCloseCoro = StartCoroutine(ViewWindowTime());
            SetLevelUpData();
        }

        private void SetLevelUpData()
        {
            // Level 1 compares with itself, so all gains read +0. Example: curLevel 5 compares
            // records 4 and 5; skill 10 and 12 shows "+2", and vit 100 and 110 shows "100 > 110".
            // Regenerate shows the new level's value as it is, not a difference.
            AttributeConfig.Record LevelOldRecord = AttributeConfig.FindConfigByid((curLevel > 1) ? (curLevel - 1) : curLevel);
            AttributeConfig.Record LevelUpRecord = AttributeConfig.FindConfigByid(curLevel);

            skillUpNumber.text = "+" +(LevelUpRecord.skill - LevelOldRecord.skill);
            charmUpNumber.text = "+" +(LevelUpRecord.charm - LevelOldRecord.charm);
            humorUpNumber.text = "+" + (LevelUpRecord.humor - LevelOldRecord.humor);
            creativeUpNumber.text = "+" + (LevelUpRecord.creative - LevelOldRecord.creative);
            hpLimitUpNumber.text = "+" + LevelUpRecord.regenerate;
            hpUpNumber.text = LevelOldRecord.vit + " > " + LevelUpRecord.vit;

            levelOldNumber.text = LanguageManager.GetLanguage("level",true,curLevel-1);
            levelUpNumber.text = LanguageManager.GetLanguage("level",true,curLevel);
        }

        private IEnumerator<WaitForSeconds> ViewWindowTime()
        {
            yield return new WaitForSeconds(windowViewTime);
            FadeClose();
        }

        private void FadeClose()
        {
            // Disabling the black background first stops it taking clicks while the panel fades
            // for one second before closing.
            closeBlackBg.enabled = false;
            group.DOFade(0.01f, 1f).OnComplete(() =>
              {
                  Close();
              });
        }

        /// <summary>
        /// Stops the timer if the form closes before it fires, so FadeClose doesn't run after
        /// closing.
        /// </summary>
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            if (m_waitCloseCoro != null)
            {
                StopCoroutine(m_waitCloseCoro);
            }
            m_waitCloseCoro = null;
        }

        protected internal override void OnDestroy()
        {
            base.OnDestroy();
        }
    }

}
