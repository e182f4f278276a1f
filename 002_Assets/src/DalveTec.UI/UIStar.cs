/*
 * Animates a role gaining stars. Opening only parks the tip group at its start position. The
 * animation runs each time a UIStarEventArgs arrives, carrying a UIStarParam. The tip slides in,
 * and then an effect flies from the param's transform to the star image. On arrival, a hit effect
 * plays, the star text counts up and the stars are added to RoleData. When the hit effect
 * finishes, the tip slides back out and GameNotice.NoticeDone is called.
 */
using System;
using DG.Tweening;
using GameFramework.Event;
using GarviRio;
using DalveTec.Data;
using DalveTec.Events;
using DalveTec.Language;
using DalveTec.UI.Common.Public;
using UnityEngine;
using UnityEngine.UI;

namespace DalveTec.UI
{
    public class UIStar : UGuiForm
    {
        [UIChild("img_head")] public Image m_headIcon;
        [UIChild("img_star")] public Image m_starBg;
        [UIChild("txt_number")] public Text m_StarNumber;
        [UIChild("txt_name")] public Text m_roleName;
        [UIChild("group1")] public RectTransform m_roleStarTipTr; 


        private Vector3 m_roleStarTipEndPos = Vector3.zero;
        private Vector3 m_roleStarTipStartPos = Vector3.zero;

     

        private UnityEngine.GameObject m_effectGo;

        private UIStarParam m_param;
        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The layout position in the prefab becomes the slide-in target. It is captured once,
            // before anything moves the group.
            m_roleStarTipEndPos = m_roleStarTipTr.localPosition;
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The effect carrier is created once and reused on later opens.
            if (m_effectGo == null)
            {
                m_effectGo = new UnityEngine.GameObject("effectGo");
                m_effectGo.transform.SetParent(this.transform);
                m_effectGo.transform.localPosition = UnityEngine.Vector3.zero;
                m_effectGo.transform.localScale = UnityEngine.Vector3.one;
            }

            GameEntry.Event.Subscribe(UIStarEventArgs.EventId, OnOpenRefresh);
           
            // The tip starts at local x 650, at the same height and depth as its target.
            m_roleStarTipStartPos = new Vector3(650, m_roleStarTipEndPos.y, m_roleStarTipEndPos.z);
            m_roleStarTipTr.transform.localPosition = m_roleStarTipStartPos;
        }

        protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        private void OnOpenRefresh(object userdata, GameFramework.Event.GameEventArgs e)
        {
          
            UIStarEventArgs ei = e as UIStarEventArgs;
            if (ei == null)
            {
                return;
            }

            m_param = ei.uIStarParam; 

            // World position, so the effect starts at the caller's transform regardless of
            // parenting.
            m_effectGo.transform.position = m_param.m_starStartPos.position;
            Config.RoleConfig.Record role = Config.RoleConfig.FindConfigByid(m_param.m_roleID);
            GarviRio.UIExt.ChangeSprite(m_headIcon, role.intimacy_icon);
            m_roleName.text = LanguageManager.GetLanguage(role.name);
            // Colour components are on a 0 to 255 scale, so with alpha 255 the whole colour is
            // divided by 255 to give full opacity.
            m_roleName.color = new UnityEngine.Color(role.name_colour.r, role.name_colour.g, role.name_colour.b, 255) / 255f;
            RoleData m_roleData = GameEntry.Data.GetData<RoleData>();
            RoleInfo roleInfo = m_roleData.FindRoleInfoByRoleId(m_param.m_roleID);
            // Shows the star count from before this gain. The increase is animated later in
            // PlayEffect.
            m_StarNumber.text = roleInfo.fileStar + string.Empty;

            // Resetting first makes a second event replay the slide from the start instead of from
            // wherever the group is.
            m_roleStarTipTr.transform.localPosition = m_roleStarTipStartPos;
            var m_roleStarTrTweenr = m_roleStarTipTr.DOLocalMove(m_roleStarTipEndPos, 0.5f);
            m_roleStarTrTweenr.OnComplete(() =>
            {
                // Drops the completion callback after it runs, so it fires only once per tween.
                m_roleStarTrTweenr.onComplete = null;
                PlayEffect();
            });
            m_roleStarTrTweenr.PlayForward();

        }

        void PlayEffect()
        {
             UIVfxPlayer starFlyEffect = PlayVfx(45, m_effectGo.transform);  
             // The flight target is the star image, offset 0.6 world units to the left.
             Tweener tween = m_effectGo.transform.DOMove(m_starBg.rectTransform.position - new Vector3(0.6f,0,0), 0.5f);
             tween.onComplete = (() =>
             {
                 UIVfxPlayer.Stop(starFlyEffect);
                 UIVfxPlayer starHitEffect = PlayVfx(46, m_starBg.rectTransform);
                 // The slide-out and NoticeDone wait for the hit effect to finish, not for the fly
                 // tween.
                 starHitEffect.OnFinished += (vfx) => {
                     var m_roleStarTrTweenr = m_roleStarTipTr.DOLocalMove(m_roleStarTipStartPos, 0.5f );
                     m_roleStarTrTweenr.OnComplete(() =>
                     {
                         DalveTec.UI.Common.Public.GameNotice.Instance.NoticeDone();
                     });
                     m_roleStarTrTweenr.PlayForward();
                 };

                 var m_roleData = GameEntry.Data.GetData<RoleData>();
                 RoleInfo roleInfo = m_roleData.FindRoleInfoByRoleId(m_param.m_roleID);
                 // The target text is computed from fileStar before AddRoleStar runs on the next
                 // line. For example, fileStar 5 and m_starNum 2 scramble the text to "7" over 0.5
                 // seconds.
                 m_StarNumber.DOText(roleInfo.fileStar + m_param.m_starNum + string.Empty, 0.5f, true, ScrambleMode.Numerals);
                 m_roleData.AddRoleStar(m_param.m_roleID, m_param.m_starNum);
             });

        }
        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(UIStarEventArgs.EventId, OnOpenRefresh);
           
        }

        protected internal override void OnDestroy()
        {
            base.OnDestroy();
          
        }
    }

    public class UIStarEventArgs: GameFramework.Event.GameEventArgs
    {
        public UIStarParam uIStarParam;
        /// <summary>
        /// The id is the hash of the type object, and Id returns the same value, so Subscribe and
        /// Fire match on it.
        /// </summary>
        public static int EventId => typeof(UIStarEventArgs).GetHashCode();
        public override int Id => EventId;


        /// <summary>
        /// Leaves uIStarParam as it was set.
        /// </summary>
        public override void Clear()
        {

        }
    }
    /// <summary>
    /// m_starNum is the number of stars added. m_starStartPos is the transform whose world position
    /// is the starting point of the flying effect.
    /// </summary>
    public class UIStarParam
    {
        public int m_starNum;
        public int m_roleID;
        public UnityEngine.Transform m_starStartPos;
    }
}
