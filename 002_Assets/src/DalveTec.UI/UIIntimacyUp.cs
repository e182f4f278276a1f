/*
 * Shows a level-up panel for IntimacyUp notices while the form is open. For a matching notice that
 * carries a RoleInfoGroup, it reveals both groups, shows the portrait for the new role id, and
 * writes the new level and a localized label. It then starts effect 47 on group2 and plays that
 * group's animation. Tapping the dark background hides the groups and completes the notice, but
 * only while m_vfx is null.
 */
using GameFramework.Event;
using GameFramework.UI;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.UI.UIListener;
using Config;
using DalveTec.Data;
using DalveTec.Language;
using DalveTec.UI.Common.Public;

namespace DalveTec.UI
{
    public class UIIntimacyUp : UGuiForm
    {
        [UIChild("group1")] public Transform m_group1;
        [UIChild("group2")] public Transform m_group2;
        /// <summary>
        /// Bound to the same child as m_group2, reading its Animation component.
        /// </summary>
        [UIChild("group2")] public Animation m_animation;
        #region 部件
        [UIChild("img_black")] public Image m_imgBg;
        [UIChild("img_adam")] public Image m_imgAdam;
        [UIChild("img_charlie")] public Image m_imgCharlie;
        [UIChild("img_noah")] public Image m_imgNoah;
        [UIChild("img_ben")] public Image m_imgBen;
        [UIChild("txt_closeness")] public Text m_txtName;
        [UIChild("txt_number")] public Text m_txtLv;
        #endregion
        private UIVfxPlayer m_vfx;
        private string m_animationClipName = "UI_UIIntimacyUp_group2";

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Raycasting is forced on so the background receives the tap.
            m_imgBg.raycastTarget = true;
            m_imgBg.AddClickListener(() =>
            {
                if(m_vfx == null)
                {
                    m_group1.SetActive(false);
                    m_group2.SetActive(false);
                    GameNotice.Instance.NoticeDone();
                }
            });
        }
        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Subscribing here and unsubscribing in OnClose means notices are handled only while
            // the form is open.
            GameEntry.Event.Subscribe(NoticeAddArg.EventId, AddIntimacyTip);
            m_txtName.text = string.Empty;
            m_txtLv.text = string.Empty;
            m_group1.SetActive(false);
            m_group2.SetActive(false);
        }
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(NoticeAddArg.EventId, AddIntimacyTip);
            m_group1.SetActive(false);
            m_group2.SetActive(false);
            m_vfx = null;
        }
        private void AddIntimacyTip(object sender, GameEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            NoticeAddArg arg = e as NoticeAddArg;
            if (arg.noticeContent.m_NnoticeType == GameNotice.NoticeType.IntimacyUp)
            {
                var data = arg.noticeContent.m_param as RoleInfoGroup;
                if (data == null)
                {
                    return;
                }

                m_group1.SetActive(true);
                m_group2.SetActive(true);

                // Exactly one portrait is active for ids 1 to 4, and any other id hides all four.
                m_imgBen.SetActive(data.NewInfo.id == 1);
                m_imgCharlie.SetActive(data.NewInfo.id == 2);
                m_imgNoah.SetActive(data.NewInfo.id == 3);
                m_imgAdam.SetActive(data.NewInfo.id == 4);
                m_txtLv.text = data.NewInfo.favorData.grade + string.Empty;
                m_txtName.text = LanguageManager.GetLanguage("Closeness");

                // The effect is played through the form instance that the UI manager returns for
                // this type.
                m_vfx = GameEntry.UI.GetUIForm<UIIntimacyUp>().PlayVfx(47, m_group2);
                m_animation.Play(m_animationClipName);
            }
        }
    }
}
