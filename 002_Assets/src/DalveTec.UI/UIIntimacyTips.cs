/*
 * Shows a favor gain notice: when an Intimacy notice arrives, a head panel shows the role's old
 * favor state and a popup shows "+N". After the popup's wait, a heart effect flies from the popup
 * heart to the head panel heart. On arrival, RoleFavorInfo fills the favor bar over time, moving
 * through grade changes, then shows the role's new info. It then plays the panel animation in
 * reverse and raises its end event, which the form uses to tell GameNotice the notice is finished.
 * Subscriptions are made in OnOpen and removed in OnClose, and both panels are reset on close so
 * pending coroutines stop.
 */
using GameFramework.Event;
using GameFramework.UI;
using GarviRio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Config;
using DalveTec.Data;
using DalveTec.Language;
using DalveTec.UI.Common.Public;
namespace DalveTec.UI
{
    public class UIIntimacyTips : UGuiForm
    {
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Subscribed once here rather than in OnOpen, because PopUpInfo.OnReset stops its
            // coroutine but never clears this event.
            m_popUpInfo.OnPopUpShowEndCallBack += OnPopUpShowEndCallBack;
        }
        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Added on every open; RoleFavorInfo.OnReset sets this event to null on close, so
            // reopening leaves a single handler.
            m_roleFavorInfo.OnAnimationEndCallback += OnAnimationEndCallback;
            GameEntry.Event.Subscribe(NoticeAddArg.EventId, AddIntimacyTip);
            AddIntimacyTip(0, null);
        }

        #region 特效表现
        /// <summary>
        /// 播放爱心特效
        /// </summary>
        private void OnPopUpShowEndCallBack()
        {
            var vfx = PlayVfx(2, m_popUpInfo.m_imgHeart.transform);
            // The effect starts at the popup heart and moves to the head panel heart; only when
            // the move ends does the bar fill start.
            vfx.MoveTo(m_roleFavorInfo.m_imgHeard.transform.position, 5, () =>
             {
                 m_roleFavorInfo.OnVfxMoveEndCallBack();
             });
        }
        #endregion

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Unsubscribing stops a closed form from reacting to new notices; the resets stop any
            // wait or bar coroutine still running.
            GameEntry.Event.Unsubscribe(NoticeAddArg.EventId, AddIntimacyTip);
            m_popUpInfo.OnReset();
            m_roleFavorInfo.OnReset();
            m_roleInfoGroup = null;
        }

        #region 界面信息
        //头像部分
        [UIChild("group1", 0, false, typeof(RoleFavorInfo))] public RoleFavorInfo m_roleFavorInfo;
        //+X归属
        [UIChild("group2", 0, false, typeof(PopUpInfo))] public PopUpInfo m_popUpInfo;
        #endregion

        private RoleInfoGroup m_roleInfoGroup;
        /// <summary>
        /// Handles notice events; a null argument returns at once.
        /// </summary>
        private void AddIntimacyTip(object sender, GameEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            NoticeAddArg arg = e as NoticeAddArg;
            // Only Intimacy notices are handled; other notice types leave the panels unchanged.
            if (arg.noticeContent.m_NnoticeType == GameNotice.NoticeType.Intimacy)
            {
                // The notice parameter must be a RoleInfoGroup, otherwise the notice is ignored
                // and neither panel is shown.
                m_roleInfoGroup = arg.noticeContent.m_param as RoleInfoGroup;
                if (m_roleInfoGroup == null)
                {
                    return;
                }
                m_roleFavorInfo.SetActive(true);
                m_roleFavorInfo.SetData(m_roleInfoGroup);
                m_popUpInfo.SetActive(true);
                m_popUpInfo.SetData(m_roleInfoGroup.AddSorce);
            }
        }
        private void OnAnimationEndCallback()
        {
            // Marks the current notice as handled; this runs only after the whole bar animation
            // and the reverse panel animation finish.
            GameNotice.Instance.NoticeDone();
        }

        #region 类
        public class PopUpInfo : MonoBehaviour
        {
            [UIChild("img_heard2")] public Image m_imgHeart;
            [UIChild("txt_add")] public Text m_txtAdd;

            [UIChild("this")] public Animation m_animation;
            private Coroutine m_coroutine;

            private string m_animationClipNameShow = "UIIntimacyTips_Group2Show";
            private string m_animationClipNameHide = "UIIntimacyTips_Group2Hide";

            public event System.Action OnPopUpShowEndCallBack;

            private void Awake()
            {
                this.BindUIChildren();
            }

            internal void SetData(int addNum)
            {
                m_txtAdd.text = "+" + addNum;
                m_animation.Play(m_animationClipNameShow);
                // Waits a fixed 1 second, not the clip's length, before raising the show-end
                // event.
                m_coroutine = StartCoroutine(OnShowAnimationPlayEnd(1));//等待动画播放完毕
            }

            IEnumerator OnShowAnimationPlayEnd(float time)
            {
                yield return new WaitForSeconds(time);
                // The event fires before the hide clip starts, so the heart effect launches while
                // the popup is still visible.
                OnPopUpShowEndCallBack?.Invoke();
                m_animation.Play(m_animationClipNameHide);
            }

            internal void OnReset()
            {
                // Stopping the wait keeps a closed form from raising the show-end event or playing
                // the hide clip later.
                if (m_coroutine != null)
                {
                    StopCoroutine(m_coroutine);
                }
                m_coroutine = null;
            }
        }
        public class RoleFavorInfo : MonoBehaviour
        {
            [UIChild("this")] public Animation m_animation;
            [UIChild("img_head")] public Image m_imgIcon;
            [UIChild("img_pink")] public Image m_imgBar;
            [UIChild("img_heard")] public Image m_imgHeard;
            [UIChild("txt_name")] public Text m_txtName;
            [UIChild("txt_level")] public Text m_txtLv;

            /// <summary>
            /// Progress and span within the current grade, not total exp; both drive the bar fill.
            /// </summary>
            private int m_curFavorNum;
            private int m_maxFavorNum;
            private RoleInfoGroup m_roleInfoGroup;
            private Coroutine m_coroutine;

            private string m_animationClipName = "UIIntimacyTips_Group1";
            private float m_timeConfig = 1;

            public event System.Action OnAnimationEndCallback;
            private void Awake()
            {
                this.BindUIChildren();
            }

            internal void SetData(RoleInfoGroup roleInfoGroup)
            {
                if (roleInfoGroup == null)
                {
                    return;
                }
                m_roleInfoGroup = roleInfoGroup;
                SetFavorInfo(m_roleInfoGroup.OldInfo);
                // The panel's show animation starts 0.3 seconds after the old values are written.
                StartCoroutine(WaitTime(0.3f));
            }

            private void SetFavorInfo(RoleInfo roleInfo)
            {
                var roleConfig = RoleConfig.FindConfigByid(roleInfo.id);
                m_imgIcon.ChangeSprite(roleConfig.intimacy_icon);
                // name_colour channels are treated as 0–255 and divided by 255; alpha is fixed at
                // 255, so it becomes 1 (opaque).
                m_txtName.color = new Color(roleConfig.name_colour.r, roleConfig.name_colour.g, roleConfig.name_colour.b, 255) / 255;
                m_txtName.text = LanguageManager.GetLanguage(roleConfig.name);
                m_txtLv.text = "" + roleInfo.favorData.grade;

                var favorConfig = FavorConfig.FindConfigByid(roleInfo.favorData.grade);
                // With no config for the grade, icon, name and level are set but the bar and
                // progress values keep their earlier state.
                if (favorConfig == null)
                {
                    return;
                }
                if (roleInfo.favorData.grade == 1)
                {
                    m_curFavorNum = roleInfo.favorData.exp;
                    m_maxFavorNum = GetFavorExp(roleInfo.id, favorConfig);
                }
                else
                {
                    // Progress is measured from the previous grade's threshold. Example: grade 3,
                    // exp 250, thresholds 200 for grade 2 and 300 for grade 3 give cur 50, max
                    // 100, fill 0.5.
                    var favorOldConfig = FavorConfig.FindConfigByid(roleInfo.favorData.grade - 1);
                    m_curFavorNum = roleInfo.favorData.exp - GetFavorExp(roleInfo.id, favorOldConfig);
                    m_maxFavorNum = GetFavorExp(roleInfo.id, favorConfig) - GetFavorExp(roleInfo.id, favorOldConfig);
                }
                m_imgBar.fillAmount = (float)m_curFavorNum / (float)m_maxFavorNum;
            }

            IEnumerator WaitTime(float time)
            {
                yield return new WaitForSeconds(time);
                PlayAanimation(true);
            }
            #region VFX
            internal void OnVfxMoveEndCallBack()
            {
                m_coroutine = StartCoroutine(WaitTimePlayAnimation());
            }

            /// <summary>
            /// Over m_timeConfig seconds the added amount grows linearly from 0 to addNum on top of
            /// m_curFavorNum. Example: cur 50, max 100, add 30, at half time value is 15, curValue
            /// 65, fill 0.65.
            /// </summary>
            IEnumerator WaitTimePlayAnimation()
            {
                int lv = m_roleInfoGroup.OldInfo.favorData.grade;
                float curValue = 0;
                float time = 0;
                int addNum = m_roleInfoGroup.AddSorce;
                while (time < m_timeConfig)
                {
                    time += Time.deltaTime;
                    float value = time / m_timeConfig * addNum;
                    curValue = m_curFavorNum + (int)value;
                    m_imgBar.fillAmount = curValue / m_maxFavorNum;
                    // Reaching the span advances lv, switches to the next grade's span, resets
                    // progress and fill to 0, and shows the new level.
                    if (curValue >= m_maxFavorNum)
                    {
                        var old = FavorConfig.FindConfigByid(lv);
                        lv++;
                        var now = FavorConfig.FindConfigByid(lv);
                        m_maxFavorNum = GetFavorExp(m_roleInfoGroup.OldInfo.id, now) - GetFavorExp(m_roleInfoGroup.OldInfo.id, old);
                        addNum = m_curFavorNum + m_roleInfoGroup.AddSorce - GetFavorExp(m_roleInfoGroup.OldInfo.id, old);
                        m_curFavorNum = 0;
                        m_imgBar.fillAmount = 0;
                        m_txtLv.text = "" + lv;
                    }
                    yield return null;
                }
                // The final state is taken from NewInfo, so the bar ends at the exact stored
                // values whatever the per-frame interpolation reached.
                SetFavorInfo(m_roleInfoGroup.NewInfo);
                yield return new WaitForSeconds(0.5f);
                // After a 0.5 second pause the panel animation plays in reverse, then after 0.2
                // seconds the end event is raised.
                PlayAanimation(false);
                yield return new WaitForSeconds(0.2f);
                OnAnimationEndCallback?.Invoke();
            }
            #endregion

            /// <summary>
            /// 播放获得好感度增加动画
            /// </summary>
            /// <param name="play"></param>
            private void PlayAanimation(bool play)
            {
                // Forward play rewinds the clip if it sits at its end, since playing forward from
                // the end would finish at once.
                if (play == true)
                {
                    if (m_animation[m_animationClipName].time == m_animation[m_animationClipName].length)
                    {
                        m_animation[m_animationClipName].time = 0;
                    }
                    m_animation[m_animationClipName].speed = 1;
                    m_animation.Play(m_animationClipName);
                }
                else
                {
                    // Reverse play uses speed -1 and moves a clip at time 0 to its end, so it runs
                    // backward over its full length.
                    if (m_animation[m_animationClipName].time == 0)
                    {
                        m_animation[m_animationClipName].time = m_animation[m_animationClipName].length;
                    }
                    m_animation[m_animationClipName].speed = -1;
                    m_animation.Play(m_animationClipName);
                }
            }

            /// <summary>
            /// 获取对应角色的好感度的数值
            /// </summary>
            /// <param name="role"></param>
            /// <param name="favor"></param>
            /// <returns></returns>
            private int GetFavorExp(int role, FavorConfig.Record favor)
            {
                // Each role id 1 to 4 reads its own column of the grade record; any other id gives
                // a threshold of 0.
                switch (role)
                {
                    case 1:
                        return favor.Ben;
                    case 2:
                        return favor.Charlie;
                    case 3:
                        return favor.Noah;
                    case 4: return favor.Adam;
                    default:
                        return 0;
                }
            }

            internal void OnReset()
            {
                // Stops the bar fill so a closed form does not keep animating or raise the end
                // event.
                if (m_coroutine!=null)
                {
                    StopCoroutine(m_coroutine);
                }
                m_coroutine = null;
                m_roleInfoGroup = null;
                // Clearing all subscribers lets the next OnOpen add its handler without stacking
                // on the old one.
                OnAnimationEndCallback = null;
            }
        }
        #endregion
    }
}
