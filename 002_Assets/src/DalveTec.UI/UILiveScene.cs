/*
 * Drives the backdrop form for a live session. It loads the scene sprite, then plays named clips
 * on its Animation as live events arrive over the global event system, and it opens the
 * description and NPC forms. The UILiveParam passed on open is kept and handed on to those forms,
 * and an AgainLiveEventArgs replaces it and restarts the session. Every handler is subscribed in
 * OnOpen and removed in OnClose, so events reach the form only while it is open. Both
 * LiveFailureEventArgs and CloseLiveEventArgs close it.
 */
using GameFramework.Event;
using GarviRio;
using UnityEngine;
using UnityEngine.UI;
using DalveTec.Components;
using DalveTec.Events;
using DalveTec.UI.Common.System;
using DalveTec.UI.Role;

namespace DalveTec.UI
{
    public class UILiveScene : UGuiForm
    {
        /// <summary>
        /// Bound to the img_white child; OnInit turns raycastTarget on so this image takes pointer
        /// hits.
        /// </summary>
        [UIChild("img_white")] private Image m_imgClose;
        [UIChild("img_scenes")] private Image m_imgScene;
        [UIChild("img_bubble")] public Image m_imgBubble;
        [UIChild("img_smallscenes")] public Image m_imgBubbleCard;
        /// <summary>
        /// Gets a Mask in OnInit and becomes the parent of m_imgBubbleCard, so the card sprite is
        /// clipped to this image's shape.
        /// </summary>
        [UIChild("img_black3")] public Image m_imgBubbleMask;
        [UIChild("bubble")] private Transform m_bubbleTrs;
        [UIChild("this")] private Animation m_anim;

        /// <summary>
        /// Set from userData in OnOpen and from AgainLiveEventArgs, then passed on to UILiveDesc
        /// and UILiveNpc.
        /// </summary>
        private UILiveParam m_curLiveType;

        protected internal override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Setting showMaskGraphic to false keeps the mask image itself from drawing while it
            // still clips its children.
            m_imgBubbleMask.gameObject.AddComponent<Mask>().showMaskGraphic = false;
            m_imgBubbleCard.transform.SetParent(m_imgBubbleMask.transform);
            // Starts hidden, and both card-play-end handlers hide it again.
            m_bubbleTrs.SetActive(false);
            m_imgClose.raycastTarget = true;
        }

        protected internal override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_curLiveType = (UILiveParam) userData;
            // OnCloseLive is registered for two events, failure and close, and each one has a
            // matching Unsubscribe in OnClose.
            GameEntry.Event.Subscribe(StartLiveEventArgs.EventID, OnStartLive);
            GameEntry.Event.Subscribe(LiveNpcEventArgs.EventID, OnLiveNpcOpen);
            GameEntry.Event.Subscribe(LiveEventArgs.EventID, OnLiveOpen);
            GameEntry.Event.Subscribe(LiveCardPlayArgs.EventID, OnCardPlay);
            GameEntry.Event.Subscribe(LiveFailureEventArgs.EventID, OnCloseLive);
            GameEntry.Event.Subscribe(LiveCardPlayEndEventArgs.EventID, OnCardPlayEndCallBack);
            GameEntry.Event.Subscribe(CardPlayEndEventArgs.EventID, CardPlayEndEventCallBack);
            GameEntry.Event.Subscribe(CloseLiveEventArgs.EventID, OnCloseLive);
            GameEntry.Event.Subscribe(LiveRewardEventArgs.EventID, OnLiveRewardCallBack);
            GameEntry.Event.Subscribe(AgainLiveEventArgs.EventID, OnAgainUILiveLike);
            OpenRefresh();
        }

        /// <summary>
        /// Runs on open and again on AgainLiveEventArgs, so it resets the blur mask before
        /// reloading the sprite. BeginLoadAsset is matched by EndLoadAsset in the sprite-load
        /// callback.
        /// </summary>
        private void OpenRefresh()
        {
            m_imgScene.SetBlurMask(false);
            BeginLoadAsset();
            m_imgScene.ChangeSprite("Texture/scenes1", () => { EndLoadAsset(); });
        }

        protected internal override void OnOpened(object userData)
        {
            base.OnOpened(userData);
            m_anim.Play("UILiveScene_Default");
        }

        protected internal override void OnClose(object userData)
        {
            base.OnClose(userData);
            GameEntry.Event.Unsubscribe(StartLiveEventArgs.EventID, OnStartLive);
            GameEntry.Event.Unsubscribe(LiveNpcEventArgs.EventID, OnLiveNpcOpen);
            GameEntry.Event.Unsubscribe(LiveEventArgs.EventID, OnLiveOpen);
            GameEntry.Event.Unsubscribe(LiveCardPlayArgs.EventID, OnCardPlay);
            GameEntry.Event.Unsubscribe(CardPlayEndEventArgs.EventID, CardPlayEndEventCallBack);
            GameEntry.Event.Unsubscribe(LiveFailureEventArgs.EventID, OnCloseLive);
            GameEntry.Event.Unsubscribe(CloseLiveEventArgs.EventID, OnCloseLive);
            GameEntry.Event.Unsubscribe(LiveCardPlayEndEventArgs.EventID, OnCardPlayEndCallBack);
            GameEntry.Event.Unsubscribe(LiveRewardEventArgs.EventID, OnLiveRewardCallBack);
            GameEntry.Event.Unsubscribe(AgainLiveEventArgs.EventID, OnAgainUILiveLike);
        }

        private void OnLiveRewardCallBack(object sender, GameEventArgs e)
        {
            m_anim.Play("UILiveScene_Reward");
        }

        private void CardPlayEndEventCallBack(object sender, GameEventArgs e)
        {
            m_bubbleTrs.SetActive(false);
        }
        
        private void OnCardPlayEndCallBack(object sender, GameEventArgs e)
        {
            m_bubbleTrs.SetActive(false);
            // Unlike CardPlayEndEventCallBack, this also blurs the scene with a value of 5.
            m_imgScene.SetBlur(5);
        }

        private void OnCloseLive(object sender, GameEventArgs e)
        {
            Close();
        }

        private void OnAgainUILiveLike(object sender, GameEventArgs e)
        {
            // Adopts the new param so forms opened later get it, then reruns the open refresh and
            // the default clip as if the form were freshly opened.
            var ne = e as AgainLiveEventArgs;
            m_curLiveType = ne.m_liveParam;
            OpenRefresh();
            m_anim.Play("UILiveScene_Default");
        }

        private void OnStartLive(object sender, GameEventArgs e)
        {
            // Fired when UILiveSelect's ready button passes its rush check. It plays the attribute
            // clip and opens UILiveDesc with the stored param.
            m_anim.Play("UILiveScene_ShowAttr");
            var ne = e as StartLiveEventArgs;
            GameEntry.UI.OpenUIForm<UILiveDesc>(UIGroup.Default, false, m_curLiveType);
        }

        private void OnLiveNpcOpen(object sender, GameEventArgs e)
        {
            m_anim.Play("UILiveScene_ShowNpc");
        }

        /// <summary>
        /// Public and separate from OnLiveNpcOpen, which only plays the NPC clip. This method opens
        /// UILiveNpc with the stored param.
        /// </summary>
        public void OnLiveNpcOpenAnimi()
        {
            GameEntry.UI.OpenUIForm<UILiveNpc>(UIGroup.Default, false, m_curLiveType);
        }

        private void OnLiveOpen(object sender, GameEventArgs e)
        {
        }

        private void OnCardPlay(object sender, GameEventArgs e)
        {
            LiveCardPlayArgs args = e as LiveCardPlayArgs;
            // Looks up the played card's config by id and puts its bg2 sprite on the masked bubble
            // card before the live clip starts.
            var cFg = Config.CardConfig.FindConfigByid(args.m_CardInfo.id);
            Debug.Log("播放动画");
            m_imgBubbleCard.ChangeSprite(cFg.bg.bg2);
            m_anim.Play("UILiveScene_Live");
        }
    }
}
