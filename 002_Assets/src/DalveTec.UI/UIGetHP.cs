/*
 * Popup for claiming vit. It shows the amount and hour window from a ReceiveVit, plays an entry
 * animation once opened, and closes on a background click that arrives after the animation has
 * finished.
 */
using UnityEngine;
using UnityEngine.UI;
using DalveTec.UI;
using GarviRio;

namespace DalveTec.UI {
    /// <summary>
    /// 领取体力
    /// </summary>
    public class UIGetHP : UGuiForm
    {
        [UIChild("img_white")]
        public Image m_imgBg;
        [UIChild("txt_hp_number")]
        public Text m_txtHpNum;
        [UIChild("img_noon")]
        public Image m_imgNoon;
        [UIChild("txt_time1")]
        public Text m_txtStart;
        [UIChild("txt_time2")]
        public Text m_txtEnd;
        [UIChild("group2")]
        public Animation m_animation;
        string m_animationClipName = "UI_UIGetHP_group2";

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_imgBg.raycastTarget = true;
            m_txtEnd.horizontalOverflow = HorizontalWrapMode.Overflow;

            m_imgBg.AddClickListener(()=> {
                // Clicks during the entry animation are ignored, so it cannot be cut short.
                if (m_animation.isPlaying)
                {
                    return;
                }
                Close();
            });
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            ReceiveVit vit = userData as ReceiveVit;
            // Without a ReceiveVit, the texts and icon keep the values from the previous open.
            if(vit == null)
            {
                return;
            }
            m_txtHpNum.text = vit.Vit + string.Empty;
            // Only the hour is shown, so a window from 12 to 14 reads "12:00" and "- 14:00".
            // OnInit sets the end text to overflow rather than wrap.
            m_txtStart.text = vit.StartTime.Hour + ":00";
            m_txtEnd.text = "- " + vit.EndTime.Hour + ":00";
            m_imgNoon.ChangeSprite(vit.Icon);
        }

        protected internal override void OnOpened(object userData)
        {
            base.OnOpened(userData);
            m_animation.Play(m_animationClipName);
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
        }

    }

}
